namespace MiviDex.Common.Style.Shared;

/// <summary>
/// The box of an image with how the picture fits it and its opacity.
/// </summary>
public class ImageStyle : LayoutStyle
{
    public ObjectFit ObjectFit { get; set; } = ObjectFit.Cover;
    public float Opacity { get; set; } = 1f;

    public ImageStyle()
    {
    }

    public ImageStyle(string padding = "", string margin = "", BorderStyle? border = null, string height = "", string width = "", string align = "",
        ObjectFit objectFit = ObjectFit.Cover, float opacity = 1f)
        : base(padding, margin, border, height, width, align)
    {
        ObjectFit = objectFit;
        Opacity = opacity;
    }
}
