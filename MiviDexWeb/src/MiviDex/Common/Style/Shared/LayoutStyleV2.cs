namespace MiviDex.Common.Style.Shared;

/// <summary>
/// How a container lays out its children (CSS display, flex and grid values) and its spacing. A null
/// value is not set on the element.
/// </summary>
public class LayoutStyleV2
{
    public string? Display { get; set; }
    public string? FlexDirection { get; set; }
    /// <summary>
    /// This property holds the CSS grid-template-columns value. The constructor fills it from
    /// several spellings.
    /// </summary>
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

    /// <summary>
    /// Here the camel-case parameter wins first, then the alternates in order, for example
    /// justifyContent, JustifyContent, justify, justification. GridTemplateRows, AspectRatio,
    /// ColumnGap and Margin take one spelling only.
    /// </summary>
    public LayoutStyleV2(string? display = null, string? flexDirection = null, string? gridTemplateColumns = null,
        string? gridTemplateRows = null, string? gap = null, string? aspectRatio = null, string? columnGap = null,
        string? justifyContent = null, string? alignItems = null, string? padding = null, string? margin = null,
        // The other spellings the style files use for the same values.
        string? Display = null, string? FlexDirection = null, string? direction = null, string? GridTemplateColumns = null,
        string? columns = null, string? Gap = null, string? ContainerGap = null, string? JustifyContent = null,
        string? justify = null, string? justification = null, string? AlignItems = null, string? align = null,
        string? Padding = null, string? Direction = null, string? ColumnsTracks = null, string? alignment = null)
    {
        this.Display = display ?? Display;
        // Both "direction" spellings end up as the flex direction.
        this.FlexDirection = flexDirection ?? FlexDirection ?? direction ?? Direction;
        GridColumns = gridTemplateColumns ?? GridTemplateColumns ?? columns ?? ColumnsTracks;
        GridTemplateRows = gridTemplateRows;
        this.Gap = gap ?? Gap ?? ContainerGap;
        AspectRatio = aspectRatio;
        ColumnGap = columnGap;
        this.JustifyContent = justifyContent ?? JustifyContent ?? justify ?? justification;
        this.AlignItems = alignItems ?? AlignItems ?? align ?? alignment;
        this.Padding = padding ?? Padding;
        Margin = margin;
    }
}
