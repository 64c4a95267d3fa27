namespace MiviDex.Common.Style.Shared;

/// <summary>
/// The box of an element of the first style generation: spacing, border, size and alignment.
/// </summary>
public class LayoutStyle
{
    public string Padding { get; set; } = "";
    public string Margin { get; set; } = "";
    public BorderStyle Border { get; set; } = new();
    public string Width { get; set; } = "";
    public string Height { get; set; } = "";
    public string Align { get; set; } = "";
    public string Gap { get; set; } = "";

    public LayoutStyle()
    {
    }

    public LayoutStyle(string padding = "", string margin = "", BorderStyle? border = null, string height = "", string width = "",
        string align = "", string gap = "")
    {
        Padding = padding;
        Margin = margin;
        Border = border ?? new BorderStyle();
        Width = width;
        Height = height;
        Align = align;
        Gap = gap;
    }
}
