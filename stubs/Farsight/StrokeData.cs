// Stand-in for the maker's Farsight library (not served): a whole stroke as a drawing sync state
// holds it.
using System.Drawing;
using NordeTecIPC.LeagueBroadcast.Common;

namespace Farsight;

public abstract class StrokeData
{
    public string StrokeId { get; init; } = string.Empty;
    public Color Color { get; init; }
    public bool IsArea { get; init; }
    public bool HasOutline { get; init; }
    public Color? FillColor { get; init; }
    public uint AnchorNetworkId { get; init; }
    public float Width { get; init; }
    public StrokeLayer Layer { get; init; }
    public StrokeTipStyle StartTip { get; init; }
    public StrokeTipStyle EndTip { get; init; }
    public StrokeLineStyle LineStyle { get; init; }
    public float VanishTime { get; init; }
    public StrokeTimeMode TimeMode { get; init; }
    public IReadOnlyList<float>? PointGameTimes { get; init; }
    public List<Vector3> Points { get; init; } = new();
    public IReadOnlyList<float>? Pressures { get; init; }
}
