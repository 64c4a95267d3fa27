namespace MiviDex.Common.Style.Shared;

/// <summary>
/// The background of a container: a colour, an optional image with its CSS size, and the colour
/// variants the overlay may pick instead of the colour.
/// </summary>
public class BackgroundStyleV2
{
    public ColorStyleV2 Color { get; set; } = new();
    public string? ImageSrc { get; set; }
    public string? Size { get; set; }
    public List<BackgroundColorVariantV2> Colors { get; set; } = [];

    public BackgroundStyleV2()
    {
    }

    public BackgroundStyleV2(ColorStyleV2 color, string? imageSrc = null, string? size = null)
    {
        Color = color;
        ImageSrc = imageSrc;
        Size = size;
    }
}
