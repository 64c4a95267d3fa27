// Stand-in for the maker's NordeTecIPC library (not served): one snapshot of a running game as the
// game's injected module sends it: the game's version, the game clock and the ten heroes.
namespace NordeTecIPC.LeagueBroadcast.Snapshot;

public sealed class GameInfo
{
    /// <summary>The game's full version, for example "14.3.567.1234".</summary>
    public string? GameVersion { get; set; }

    public float GameTime { get; set; }
    public IList<AIHeroClient> Heroes { get; set; } = new List<AIHeroClient>();
}
