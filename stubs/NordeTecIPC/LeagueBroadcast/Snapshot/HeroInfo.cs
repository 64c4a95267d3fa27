// Stand-in for the maker's NordeTecIPC library (not served): who a hero is: its network id, its team
// (1 blue, 2 red) and its player's name.
namespace NordeTecIPC.LeagueBroadcast.Snapshot;

public sealed class HeroInfo
{
    public uint NetworkId { get; set; }
    public byte Team { get; set; }
    public string Name { get; set; } = string.Empty;
}
