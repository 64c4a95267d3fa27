namespace MiviDex.Common.Style.Shared;

/// <summary>
/// The CSS position of an element, its offsets and stacking order, and the horizontal and vertical translation applied to it.
/// </summary>
public class PositionTransformStyleV2
{
    public string? Position { get; set; }
    public string? Top { get; set; }
    public string? Right { get; set; }
    public string? Bottom { get; set; }
    public string? Left { get; set; }
    public string? ZIndex { get; set; }
    public string? TranslateX { get; set; }
    public string? TranslateY { get; set; }

    public PositionTransformStyleV2()
    {
    }

    public PositionTransformStyleV2(string? position = null, string? top = null, string? right = null, string? bottom = null,
        string? left = null, string? zIndex = null, string? translateX = null, string? translateY = null,
        // The other spellings the style files use for the same values.
        string? Position = null, string? Top = null, string? Right = null, string? Bottom = null, string? Left = null, string? ZIndex = null)
    {
        this.Position = position ?? Position;
        this.Top = top ?? Top;
        this.Right = right ?? Right;
        this.Bottom = bottom ?? Bottom;
        this.Left = left ?? Left;
        this.ZIndex = zIndex ?? ZIndex;
        TranslateX = translateX;
        TranslateY = translateY;
    }
}
