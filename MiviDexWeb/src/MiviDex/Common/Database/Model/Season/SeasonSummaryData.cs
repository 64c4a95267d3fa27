namespace MiviDex.Common.Database.Model.Season;

/// <summary>
/// One line of the season list, with how many teams, matches and finished matches it holds.
/// </summary>
public class SeasonSummaryData
{
    public uint SeasonId { get; set; }

    public string SeasonName { get; set; } = "";

    public bool IsActive { get; set; }

    public DateTime? StartDate { get; set; }

    public DateTime? EndDate { get; set; }

    public string? IconUri { get; set; }

    public int TeamCount { get; set; }

    public int MatchCount { get; set; }

    public int CompletedMatchCount { get; set; }
}
