using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using MiviDex.Common.JsonConverters;

namespace MiviDex.Common.Database.Model.Team;

/// <summary>
/// One row of the Teams table. Colours are packed RGBA integers; a null colour means "not set".
/// A removed team stays in the table with IsDeleted set, so matches and games that name it keep
/// their history.
/// </summary>
public class TeamData
{
    [Key]
    public uint TeamId { get; set; }

    public string Name { get; set; } = "";

    public string Tag { get; set; } = "";

    public string? Description { get; set; }

    public string? IconUri { get; set; }

    public bool IsActive { get; set; } = true;

    [JsonConverter(typeof(RGBAColorToColorStringJsonConverter))]
    public int? PrimaryColor { get; set; }

    [JsonConverter(typeof(RGBAColorToColorStringJsonConverter))]
    public int? SecondaryColor { get; set; }

    [JsonConverter(typeof(RGBAColorToColorStringJsonConverter))]
    public int? TertiaryColor { get; set; }

    [JsonConverter(typeof(RGBAColorToColorStringJsonConverter))]
    public int? BackgroundColor { get; set; }

    [JsonIgnore]
    public bool IsDeleted { get; set; }

    public void CopyTeamFrom(TeamData other)
    {
        Name = other.Name;
        Tag = other.Tag;
        Description = other.Description;
        IconUri = other.IconUri;
        IsActive = other.IsActive;
        PrimaryColor = other.PrimaryColor;
        SecondaryColor = other.SecondaryColor;
        TertiaryColor = other.TertiaryColor;
        BackgroundColor = other.BackgroundColor;
    }
}
