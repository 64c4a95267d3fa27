namespace MiviDex.Common.Database.Model.Season;

/// <summary>
/// Champion availability and draft rates of a season.
/// </summary>
public class SeasonAvailabilityView
{
    public uint SeasonId { get; set; }

    public List<string> SeasonPatches { get; set; } = new();

    public string? OldestObservedPatch { get; set; }

    public uint CompletedGames { get; set; }

    public List<ChampionAvailabilityEntry> Champions { get; set; } = new();
}
