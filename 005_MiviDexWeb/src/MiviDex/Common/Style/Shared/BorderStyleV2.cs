namespace MiviDex.Common.Style.Shared;

/// <summary>
/// A CSS border: colour, width (one to four sides), line style and corner radius.
/// </summary>
public class BorderStyleV2
{
    public ColorStyleV2 Color { get; set; } = new();
    public string Width { get; set; } = "";
    public string Style { get; set; } = "";
    public string Radius { get; set; } = "";

    public BorderStyleV2()
    {
    }

    public BorderStyleV2(ColorStyleV2 color, string width = "", string style = "", string radius = "")
    {
        Color = color;
        Width = width;
        Style = style;
        Radius = radius;
    }
}
