namespace MiviDex.Common.Database.Model.Match;

/// <summary>
/// One game of a series overview; TeamSummaries (by team id) stays empty until the game is
/// complete. GameTime is the game's length in seconds.
/// </summary>
public class MatchOverviewGameSummary
{
    public uint GameId { get; set; }

    public int GameNumber { get; set; }

    public float GameTime { get; set; }

    public DateTime? GameDate { get; set; }

    public uint? GameWinnerId { get; set; }

    public bool IsComplete { get; set; }

    public Dictionary<uint, MatchOverviewTeamSummary> TeamSummaries { get; set; } = new();
}
