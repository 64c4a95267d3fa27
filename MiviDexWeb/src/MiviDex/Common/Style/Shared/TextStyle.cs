namespace MiviDex.Common.Style.Shared;

/// <summary>
/// The text look of the first style generation: font, alignment, colour and outline.
/// </summary>
public class TextStyle
{
    public string FontFamily { get; set; } = "";
    public string FontWeight { get; set; } = "";
    public string FontSize { get; set; } = "";
    public string Align { get; set; } = "";
    public ColorStyle Color { get; set; } = new();
    public TextOutline? TextOutline { get; set; }
    public bool Italic { get; set; }
    /// <summary>
    /// The parameterless constructor leaves both enums at their zero values. These need not be the
    /// Mixed and HorizontalTb defaults of the other constructor.
    /// </summary>
    public TextOrientation TextOrientation { get; set; }
    public WritingMode WritingMode { get; set; }

    public TextStyle()
    {
    }

    /// <summary>
    /// Color falls back to a new ColorStyle and is never null. TextOutline may stay null.
    /// </summary>
    public TextStyle(string fontFamily, string fontWeight, string fontSize, string align = "", ColorStyle? color = null,
        TextOutline? textOutline = null, bool italic = false, TextOrientation textOrientation = TextOrientation.Mixed,
        WritingMode writingMode = WritingMode.HorizontalTb)
    {
        FontFamily = fontFamily;
        FontWeight = fontWeight;
        FontSize = fontSize;
        Align = align;
        Color = color ?? new ColorStyle();
        TextOutline = textOutline;
        Italic = italic;
        TextOrientation = textOrientation;
        WritingMode = writingMode;
    }
}
