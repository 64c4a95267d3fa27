using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace MiviDex.Common.Database.Model.Season;

/// <summary>
/// One row of the Seasons table. At most one season is active (the one being broadcast).
/// TeamIds lists the season's teams when they were asked for (or, in a request body, the teams
/// to set); null leaves them out.
/// </summary>
public class SeasonData
{
    [Key]
    public uint SeasonId { get; set; }

    public string SeasonName { get; set; } = "";

    public bool IsActive { get; set; }

    public DateTime? StartDate { get; set; }

    public DateTime? EndDate { get; set; }

    public string? IconUri { get; set; }

    [NotMapped]
    public List<uint>? TeamIds { get; set; }

    public void CopySeasonFrom(SeasonData other)
    {
        SeasonName = other.SeasonName;
        StartDate = other.StartDate;
        EndDate = other.EndDate;
        IconUri = other.IconUri;
    }
}
