namespace MiviDex.Common.Style.Shared;

/// <summary>
/// The stroke drawn around text: its colour and width.
/// </summary>
public class TextOutlineV2
{
    public ColorStyleV2 Color { get; set; } = new();
    public string Width { get; set; } = "";

    public TextOutlineV2()
    {
    }

    public TextOutlineV2(ColorStyleV2 color, string width)
    {
        Color = color;
        Width = width;
    }
}
