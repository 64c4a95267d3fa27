namespace MiviDex.Common.Style.Shared;

/// <summary>
/// A container that holds one text.
/// </summary>
public class TextElementStyleV2 : ContainerElementStyleV2
{
    public TextStyleV2 Text { get; set; } = new();

    public TextElementStyleV2()
    {
    }

    public TextElementStyleV2(StyleNodeMeta node, ContainerStyleV2 container, TextStyleV2 text)
        : base(node, container)
    {
        Text = text;
    }
}
