using System.Text.Json.Serialization;

namespace MiviDex.Common.Style.Shared;

/// <summary>
/// An image node of a V2 style tree: its size, shadow, CSS object-fit and object-position, and the
/// pictures it shows where the overlay does not supply them.
/// </summary>
public class ImageStyleV2
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = new();
    public SizingStyleV2 Sizing { get; set; } = new();
    public ShadowStyleV2 Shadow { get; set; } = new();
    public string ObjectFit { get; set; } = "";
    public string ObjectPosition { get; set; } = "";
    public List<ImageContentStyleV2> Content { get; set; } = [];
    /// <summary>
    /// Which picture of the champion the overlay shows (for example "square"), where it shows one.
    /// </summary>
    public string? ChampionAsset { get; set; }

    public ImageStyleV2()
    {
    }

    public ImageStyleV2(StyleNodeMeta node, SizingStyleV2 sizing, ShadowStyleV2 shadow, string objectFit, string objectPosition,
        params List<ImageContentStyleV2> content)
    {
        Node = node;
        Sizing = sizing;
        Shadow = shadow;
        ObjectFit = objectFit;
        ObjectPosition = objectPosition;
        Content = content;
    }
}
