namespace MiviDex.Common.Style.Shared;

/// <summary>
/// A container that holds one image.
/// </summary>
public class ImageElementStyleV2 : ContainerElementStyleV2
{
    public ImageStyleV2 Image { get; set; } = new();

    public ImageElementStyleV2()
    {
    }

    public ImageElementStyleV2(StyleNodeMeta node, ContainerStyleV2 container, ImageStyleV2 image)
        : base(node, container)
    {
        Image = image;
    }
}
