// Stand-in for the maker's NordeTecIPC library (not served): the scripts attached to an entity.
namespace NordeTecIPC.LeagueBroadcast.Entity;

public sealed class ComponentScript
{
    public IList<ScriptEntry> Scripts { get; set; } = new List<ScriptEntry>();
}
