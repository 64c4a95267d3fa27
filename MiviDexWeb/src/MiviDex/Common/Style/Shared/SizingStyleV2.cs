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
        string minHeight = "", string maxHeight = "",
        // The other spellings the style files use for the same values.
        string? Width = null, string? MinWidth = null, string? Height = null, string? MinHeight = null)
    {
        this.Width = Width ?? width;
        this.MinWidth = MinWidth ?? minWidth;
        MaxWidth = maxWidth;
        this.Height = Height ?? height;
        this.MinHeight = MinHeight ?? minHeight;
        MaxHeight = maxHeight;
    }
}
