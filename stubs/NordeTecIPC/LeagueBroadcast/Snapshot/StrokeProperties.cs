// Stand-in for the maker's NordeTecIPC library (not served): the game's current drawing settings as
// its injected module reports them.
using NordeTecIPC.LeagueBroadcast.Common;

namespace NordeTecIPC.LeagueBroadcast.Snapshot;

public sealed class StrokeProperties
{
    public bool Enabled { get; set; }
    public ColorRGBA? Color { get; set; }
    public StrokeLayer Layer { get; set; }
    public float Width { get; set; }
    public StrokeTipStyle StartStyle { get; set; }
    public StrokeTipStyle EndStyle { get; set; }
    public float VanishTime { get; set; }
    public StrokeTimeMode TimeMode { get; set; }
    public bool AnchorMode { get; set; }
    public uint SelectedAnchorNetworkId { get; set; }
    public IList<uint>? AnchorTargets { get; set; }
    public uint CameraLockNetworkId { get; set; }
}
