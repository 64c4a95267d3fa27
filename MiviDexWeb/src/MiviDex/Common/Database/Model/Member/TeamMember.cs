using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace MiviDex.Common.Database.Model.Member;

/// <summary>
/// One row of the TeamMembers table. Alias and Tag together form the player's in-game name
/// ("Alias#Tag").
/// </summary>
public class TeamMember
{
    [Key]
    public uint MemberId { get; set; }

    public uint TeamId { get; set; }

    public string Alias { get; set; } = "";

    [JsonPropertyName("puuid")]
    public Guid PUUID { get; set; }

    public bool IsActive { get; set; } = true;

    public string Tag { get; set; } = "";

    public string? IconUri { get; set; }

    public TeamMemberRole Role { get; set; }

    public string FamilyName { get; set; } = "";

    public string GivenName { get; set; } = "";

    public string? DisplayName { get; set; }

    public string? VideoStreamUrl { get; set; }

    [NotMapped]
    [JsonIgnore]
    public bool IsPlayer => Role == TeamMemberRole.Player;

    /// <summary>
    /// Takes every field but the ids from another member; an empty PUUID keeps the stored one.
    /// </summary>
    public void CopyFrom(TeamMember other)
    {
        Alias = other.Alias;
        if (other.PUUID != Guid.Empty)
            PUUID = other.PUUID;
        IsActive = other.IsActive;
        Tag = other.Tag;
        IconUri = other.IconUri;
        Role = other.Role;
        FamilyName = other.FamilyName;
        GivenName = other.GivenName;
        DisplayName = other.DisplayName;
        VideoStreamUrl = other.VideoStreamUrl;
    }
}
