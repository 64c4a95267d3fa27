// Stand-in for the maker's NordeTecIPC library (not served): one rune (perk) a hero took, by its id.
namespace NordeTecIPC.LeagueBroadcast.Snapshot;

public sealed class PerkData
{
    public uint Id { get; set; }
}
