// Stand-in for the maker's Farsight library (not served): one step of a stroke (begin, more points,
// end, cancel) as the game's drawing module reports it or is given it from a remote drawer.
using NordeTecIPC.LeagueBroadcast.Common;

namespace Farsight;

public sealed class StrokeSyncEventArgs : EventArgs
{
    public StrokeSyncEventType EventType { get; init; }
    public string StrokeId { get; init; } = string.Empty;
    public ColorRGBA? Color { get; init; }
    public bool IsArea { get; init; }
    public bool HasOutline { get; init; }
    public ColorRGBA? FillColor { get; init; }
    public uint AnchorNetworkId { get; init; }
    public float? Width { get; init; }
    public StrokeLayer? Layer { get; init; }
    public StrokeTipStyle? StartTip { get; init; }
    public StrokeTipStyle? EndTip { get; init; }
    public StrokeLineStyle? LineStyle { get; init; }
    public float? VanishTime { get; init; }
    public StrokeTimeMode? TimeMode { get; init; }
    public IReadOnlyList<float>? PointGameTimes { get; init; }
    public IReadOnlyList<Vector3>? Points { get; init; }
    public IReadOnlyList<float>? Pressures { get; init; }
}
