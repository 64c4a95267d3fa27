namespace MiviDex.GameLib.PostGame;

/// <summary>
/// The overview of a finished game: its match, length, winner and both teams with their players.
/// </summary>
public class PostGameOverview
{
    public uint GameId { get; set; }
    public uint MatchId { get; set; }
    public int GameNumber { get; set; }
    public float GameTime { get; set; }
    public uint? WinnerTeamId { get; set; }
    public List<PostGameTeamOverview> Teams { get; set; } = new();
}
