namespace MiviDex.Common.Style.Shared;

/// <summary>
/// A container that shows a text with an icon beside it.
/// </summary>
public class TextWidthIconStyleV2 : ContainerElementStyleV2
{
    public TextStyleV2 Text { get; set; } = new();
    public ImageStyleV2 Image { get; set; } = new();

    public TextWidthIconStyleV2()
    {
    }

    public TextWidthIconStyleV2(StyleNodeMeta node, ContainerStyleV2 container, TextStyleV2 text, ImageStyleV2 image)
        : base(node, container)
    {
        Text = text;
        Image = image;
    }
}
