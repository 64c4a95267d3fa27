// Stand-in for the maker's NordeTecIPC library (not served): an entity's editor state.
namespace NordeTecIPC.LeagueBroadcast.Entity;

public sealed class ComponentEditState
{
    public bool EditMode { get; set; }
    public bool LinkedToCursor { get; set; }
}
