namespace MiviDex.Common.Style.Shared;

/// <summary>
/// Builders for the nodes of V2 style trees, so that the style defaults name only the values they
/// set. Every call builds new objects; no two defaults share one.
/// </summary>
public static class StyleElementDefaultsV2
{
    // id, displayOrder and fieldOffset are the other spellings the style files use for the id and the order.
    public static StyleNodeMeta Node(string? nodeId = null, string? label = null, string type = StyleNodeMeta.KindValues.Container, int order = 0,
        string? id = null, string? name = null, string? role = null, int? displayOrder = null, int? fieldOffset = null)
    {
        return new StyleNodeMeta(nodeId ?? id ?? "", label ?? name ?? "", role ?? type, displayOrder ?? fieldOffset ?? order);
    }

    /// <summary>
    /// A part left out gets an empty style; the background colour is the container's only background.
    /// </summary>
    public static ContainerStyleV2 Container(LayoutStyleV2? layout = null, SizingStyleV2? sizing = null,
        PositionTransformStyleV2? positionTransform = null, ColorStyleV2? background = null, BorderStyleV2? border = null,
        ShadowStyleV2? shadow = null, AnimationStyleV2? animation = null,
        // The other spellings the style files use for the same values.
        SizingStyleV2? size = null, PositionTransformStyleV2? position = null, ColorStyleV2? color = null,
        ColorStyleV2? Color = null, ColorStyleV2? colors = null, ColorStyleV2? Background = null, BorderStyleV2? Border = null)
    {
        return new ContainerStyleV2(
            layout ?? new LayoutStyleV2(),
            sizing ?? size ?? new SizingStyleV2(),
            positionTransform ?? position ?? new PositionTransformStyleV2(),
            new BackgroundStyleV2(background ?? Background ?? color ?? Color ?? colors ?? new ColorStyleV2()),
            border ?? Border ?? new BorderStyleV2(),
            shadow,
            animation);
    }

    public static ContainerElementStyleV2 ContainerElement(StyleNodeMeta node, ContainerStyleV2? container = null,
        ContainerStyleV2? style = null)
    {
        return new ContainerElementStyleV2(node, container ?? style ?? Container());
    }

    public static ImageStyleV2 Image(StyleNodeMeta node, SizingStyleV2 sizing, string objectFit = "cover",
        string objectPosition = "center", IEnumerable<ImageContentStyleV2>? content = null, string? championAsset = null,
        string? fit = null, string? position = null)
    {
        return new ImageStyleV2(node, sizing, new ShadowStyleV2(), fit ?? objectFit, position ?? objectPosition, content?.ToList() ?? [])
        {
            ChampionAsset = championAsset
        };
    }

    /// <summary>
    /// Without a container the image sits in an empty one.
    /// </summary>
    public static ImageElementStyleV2 ImageElement(StyleNodeMeta node, ImageStyleV2 image, ContainerStyleV2? container = null)
    {
        return new ImageElementStyleV2(node, container ?? Container(), image);
    }

    public static TextStyleV2 Text(StyleNodeMeta node, ColorStyleV2? color = null, string fontFamily = "", string fontWeight = "",
        string fontSize = "", string textAlign = "", string lineHeight = "")
    {
        return new TextStyleV2(node, color ?? new ColorStyleV2(), fontFamily, fontWeight, fontSize, textAlign, lineHeight: lineHeight);
    }

    /// <summary>
    /// Without a container the text sits in an empty one.
    /// </summary>
    public static TextElementStyleV2 TextElement(StyleNodeMeta node, TextStyleV2 text, ContainerStyleV2? container = null)
    {
        return new TextElementStyleV2(node, container ?? Container(), text);
    }
}
