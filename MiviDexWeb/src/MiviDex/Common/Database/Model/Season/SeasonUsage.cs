namespace MiviDex.Common.Database.Model.Season;

/// <summary>
/// What a season holds: its teams, matches and games, and how many games are finished.
/// </summary>
public class SeasonUsage
{
    public uint SeasonId { get; set; }

    public int TeamCount { get; set; }

    public int MatchCount { get; set; }

    public int GameCount { get; set; }

    public int CompletedGameCount { get; set; }
}
