namespace MiviDex.Common.Style.Shared;

/// <summary>
/// A CSS border: width, line style, colour and corner radius.
/// </summary>
public class BorderStyle
{
    public string Width { get; set; } = "";
    public string Style { get; set; } = "";
    public ColorStyle Color { get; set; } = new();
    public string Radius { get; set; } = "";

    public BorderStyle()
    {
    }

    public BorderStyle(string width, string style, ColorStyle color, string radius = "")
    {
        Width = width;
        Style = style;
        Color = color;
        Radius = radius;
    }
}
