namespace MiviDex.Common.Style.Shared;

/// <summary>
/// How a container lays out its children (CSS display, flex and grid values) and its spacing. A null
/// value is not set on the element.
/// </summary>
public class LayoutStyleV2
{
    public string? Display { get; set; }
    public string? FlexDirection { get; set; }
    public string? GridColumns { get; set; }
    public string? GridTemplateRows { get; set; }
    public string? Gap { get; set; }
    public string? AspectRatio { get; set; }
    public string? ColumnGap { get; set; }
    public string? JustifyContent { get; set; }
    public string? AlignItems { get; set; }
    public string? Padding { get; set; }
    public string? Margin { get; set; }

    public LayoutStyleV2()
    {
    }

    public LayoutStyleV2(string? display = null, string? flexDirection = null, string? gridTemplateColumns = null,
        string? gridTemplateRows = null, string? gap = null, string? aspectRatio = null, string? columnGap = null,
        string? justifyContent = null, string? alignItems = null, string? padding = null, string? margin = null)
    {
        Display = display;
        FlexDirection = flexDirection;
        GridColumns = gridTemplateColumns;
        GridTemplateRows = gridTemplateRows;
        Gap = gap;
        AspectRatio = aspectRatio;
        ColumnGap = columnGap;
        JustifyContent = justifyContent;
        AlignItems = alignItems;
        Padding = padding;
        Margin = margin;
    }
}
