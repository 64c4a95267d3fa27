/*
 * Carries one completed drawing stroke as a plain property bag marked with RpcTable. It has no
 * behavior of its own, and its string and array members start empty rather than null.
 */
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>Wire shape of a completed drawing stroke.</summary>
[RpcTable]
public partial class DrawingStrokeDto
{
    public string   StrokeId       { get; set; } = "";
    public bool     IsArea         { get; set; }
    public bool     HasOutline     { get; set; }
    public string   FillColor      { get; set; } = "";
    public string   Color          { get; set; } = "";
    public float    Width          { get; set; }
    public int      Layer          { get; set; }
    public float    VanishTime     { get; set; }
    public int      TimeMode       { get; set; }
    public int      StartTip       { get; set; }
    public int      EndTip         { get; set; }
    public int      LineStyle      { get; set; }
    /// <summary>
    /// Points, PointGameTimes and Pressures are separate arrays, and nothing here ties their
    /// lengths together.
    /// </summary>
    public Vector3Dto[] Points          { get; set; } = [];
    public float[]      PointGameTimes  { get; set; } = [];
    public uint         AnchorNetworkId { get; set; }
    public float[]      Pressures       { get; set; } = [];
}
