namespace MiviDex.Common.Database.Model.Team;

/// <summary>
/// One line of the team list: the team with its roster size and, when a season is asked for,
/// whether it plays in that season and its record there.
/// </summary>
public class TeamSummaryData
{
    public uint TeamId { get; set; }

    public string Name { get; set; } = "";

    public string Tag { get; set; } = "";

    public string? IconUri { get; set; }

    public bool IsActive { get; set; }

    public int? PrimaryColor { get; set; }

    public int MemberCount { get; set; }

    public bool InSeason { get; set; }

    public TeamScore? Score { get; set; }
}
