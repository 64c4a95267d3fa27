using System.Text.Json.Serialization;

namespace MiviDex.Common.Style.Shared;

/// <summary>
/// A text node of a V2 style tree: colour, font and the CSS text properties. An empty value leaves the
/// overlay's own.
/// </summary>
public class TextStyleV2
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = new();
    public ColorStyleV2 TextColor { get; set; } = new();
    public string FontFamily { get; set; } = "";
    public string FontWeight { get; set; } = "";
    public string FontSize { get; set; } = "";
    public string TextAlign { get; set; } = "";
    public string TextTransform { get; set; } = "";
    public string TextDecoration { get; set; } = "";
    public string LineHeight { get; set; } = "";
    public string LetterSpacing { get; set; } = "";
    public string WordSpacing { get; set; } = "";
    public TextOutlineV2? TextBorder { get; set; }
    public string? CustomCss { get; set; }

    public TextStyleV2()
    {
    }

    public TextStyleV2(StyleNodeMeta node, ColorStyleV2 color, string fontFamily = "", string fontWeight = "", string fontSize = "",
        string textAlign = "", string textTransform = "", string textDecoration = "", string lineHeight = "",
        string letterSpacing = "", string wordSpacing = "", TextOutlineV2? textBorder = null, string? customCss = null,
        // The other spellings the style files use for the same values.
        string? textAlignment = null, string? LetterSpacing = null)
    {
        Node = node;
        TextColor = color;
        FontFamily = fontFamily;
        FontWeight = fontWeight;
        FontSize = fontSize;
        TextAlign = textAlignment ?? textAlign;
        TextTransform = textTransform;
        TextDecoration = textDecoration;
        LineHeight = lineHeight;
        this.LetterSpacing = LetterSpacing ?? letterSpacing;
        WordSpacing = wordSpacing;
        TextBorder = textBorder;
        CustomCss = customCss;
    }
}
