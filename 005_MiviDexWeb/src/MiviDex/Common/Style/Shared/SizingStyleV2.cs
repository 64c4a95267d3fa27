namespace MiviDex.Common.Style.Shared;

/// <summary>
/// The CSS size of an element and its bounds; an empty value leaves it to the overlay.
/// </summary>
public class SizingStyleV2
{
    public string Width { get; set; } = "";
    public string MinWidth { get; set; } = "";
    public string MaxWidth { get; set; } = "";
    public string Height { get; set; } = "";
    public string MinHeight { get; set; } = "";
    public string MaxHeight { get; set; } = "";

    public SizingStyleV2()
    {
    }

    public SizingStyleV2(string width = "", string minWidth = "", string maxWidth = "", string height = "",
        string minHeight = "", string maxHeight = "")
    {
        Width = width;
        MinWidth = minWidth;
        MaxWidth = maxWidth;
        Height = height;
        MinHeight = minHeight;
        MaxHeight = maxHeight;
    }
}
