// Stand-in for the maker's NordeTecIPC library (not served): the selected entities of a scene changed.
namespace NordeTecIPC.LeagueBroadcast.Scene;

public sealed class SceneSelectionChanged
{
    public uint SceneId { get; set; }
    public IList<ulong>? SelectedEntityIds { get; set; }
}
