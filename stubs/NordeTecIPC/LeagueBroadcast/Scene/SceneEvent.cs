// Stand-in for the maker's NordeTecIPC library (not served): a union of the scene events; the one set is
// read with TryGet.
namespace NordeTecIPC.LeagueBroadcast.Scene;

public sealed class SceneEvent
{
    public SceneEvent() { }
    public SceneEvent(SceneEntityTransformUpdates value) => TransformUpdates = value;
    public SceneEvent(SceneEntityChanged value) => EntityChanged = value;
    public SceneEvent(SceneSelectionChanged value) => SelectionChanged = value;

    public SceneEntityTransformUpdates? TransformUpdates { get; set; }
    public SceneEntityChanged? EntityChanged { get; set; }
    public SceneSelectionChanged? SelectionChanged { get; set; }

    public bool TryGet<T>(out T value) where T : class
    {
        value = (TransformUpdates as T ?? EntityChanged as T ?? SelectionChanged as T)!;
        return value is not null;
    }
}
