// Stand-in for the maker's NordeTecIPC library (not served): a hero's state: its champion identifier
// and whether it is alive.
namespace NordeTecIPC.LeagueBroadcast.Snapshot;

public sealed class HeroCommon
{
    public string? Identifier { get; set; }
    public bool IsAlive { get; set; }
    public float Health { get; set; }
    public float MaxHealth { get; set; }
    public int Level { get; set; }
}
