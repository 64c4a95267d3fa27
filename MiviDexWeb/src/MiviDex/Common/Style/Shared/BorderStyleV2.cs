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

    public BorderStyleV2(ColorStyleV2? color = null, string width = "", string style = "", string radius = "",
        // The other spellings the style files use for the same values.
        ColorStyleV2? Color = null, ColorStyleV2? borderColor = null, string? border = null, string? thickness = null,
        string? borderStyle = null, string? Radius = null, string? borderRadius = null, string? Width = null, string? Style = null)
    {
        this.Color = color ?? Color ?? borderColor ?? new ColorStyleV2();
        this.Width = Width ?? border ?? thickness ?? width;
        this.Style = Style ?? borderStyle ?? style;
        this.Radius = Radius ?? borderRadius ?? radius;
    }
}
