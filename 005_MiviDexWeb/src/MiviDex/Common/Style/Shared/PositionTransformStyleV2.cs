namespace MiviDex.Common.Style.Shared;

/// <summary>
/// The CSS position of an element, its offsets and stacking order, and the scale applied to it.
/// </summary>
public class PositionTransformStyleV2
{
    public string? Position { get; set; }
    public string? Top { get; set; }
    public string? Right { get; set; }
    public string? Bottom { get; set; }
    public string? Left { get; set; }
    public string? ZIndex { get; set; }
    public string? ScaleWidth { get; set; }
    public string? ScaleHeight { get; set; }

    public PositionTransformStyleV2()
    {
    }

    public PositionTransformStyleV2(string? position = null, string? top = null, string? right = null, string? bottom = null,
        string? left = null, string? zIndex = null, string? scaleWidth = null, string? scaleHeight = null)
    {
        Position = position;
        Top = top;
        Right = right;
        Bottom = bottom;
        Left = left;
        ZIndex = zIndex;
        ScaleWidth = scaleWidth;
        ScaleHeight = scaleHeight;
    }
}
