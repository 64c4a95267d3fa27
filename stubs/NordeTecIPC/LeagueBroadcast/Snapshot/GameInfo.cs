// Stand-in for the maker's NordeTecIPC library (not served): one snapshot of a running game as the
// game's injected module sends it: the game clock and the ten heroes.
namespace NordeTecIPC.LeagueBroadcast.Snapshot;

public sealed class GameInfo
{
    public float GameTime { get; set; }
    public IList<AIHeroClient> Heroes { get; set; } = new List<AIHeroClient>();
}
