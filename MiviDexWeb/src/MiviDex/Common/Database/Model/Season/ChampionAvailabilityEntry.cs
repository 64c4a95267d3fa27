namespace MiviDex.Common.Database.Model.Season;

/// <summary>
/// One champion's line in a season's availability view.
/// </summary>
public class ChampionAvailabilityEntry
{
    public int ChampionId { get; set; }

    /// <summary>
    /// Alias and Name default to empty strings rather than null.
    /// </summary>
    public string Alias { get; set; } = "";

    public string Name { get; set; } = "";

    public string? SquareImg { get; set; }

    public AvailabilitySource Source { get; set; }

    /// <summary>
    /// Starts as an empty list, not null.
    /// </summary>
    public List<ChampionAvailabilityWindow> Windows { get; set; } = new();

    public string? LedgerFirstSeenPatch { get; set; }

    public int EligibleGames { get; set; }

    public int PickCount { get; set; }

    public int BanCount { get; set; }

    public int ConflictGames { get; set; }
}
