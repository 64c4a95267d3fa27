// Stand-in for the maker's NordeTecIPC library (not served): one buff on a hero in a game snapshot:
// its name in the game files, its stack count and the game time it ends at.
namespace NordeTecIPC.LeagueBroadcast.Snapshot;

public sealed class BuffData
{
    public string Name { get; set; } = string.Empty;
    public int Count { get; set; }
    public float EndTime { get; set; }
}
