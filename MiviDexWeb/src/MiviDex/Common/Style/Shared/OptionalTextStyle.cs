namespace MiviDex.Common.Style.Shared;

/// <summary>
/// A text that the overlay shows only while Show is set, optionally with its own font family instead
/// of the overlay's common one.
/// </summary>
public class OptionalTextStyle
{
    public bool Show { get; set; }
    public bool OverrideCommonFontFamily { get; set; }
    public string FontFamily { get; set; } = "";
    public string FontWeight { get; set; } = "";
    public string FontSize { get; set; } = "";
    public string TextAlignment { get; set; } = "";
    public string TextColor { get; set; } = "";

    public OptionalTextStyle()
    {
    }

    public OptionalTextStyle(bool show)
    {
        Show = show;
    }

    public OptionalTextStyle(bool show, string fontFamily, string fontWeight, string fontSize, string textAlignment, string textColor)
    {
        Show = show;
        FontFamily = fontFamily;
        FontWeight = fontWeight;
        FontSize = fontSize;
        TextAlignment = textAlignment;
        TextColor = textColor;
    }
}
