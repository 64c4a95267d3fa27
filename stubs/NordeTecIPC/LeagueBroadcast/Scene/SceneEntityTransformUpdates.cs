// Stand-in for the maker's NordeTecIPC library (not served): transforms that changed in a scene.
namespace NordeTecIPC.LeagueBroadcast.Scene;

public sealed class SceneEntityTransformUpdates
{
    public uint SceneId { get; set; }
    public IList<EntityTransformUpdate>? Updates { get; set; }
}
