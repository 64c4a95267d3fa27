/*
 * Shared factory helpers that turn short argument lists into the V2 style objects used by the
 * season leaderboard and spotlight variants. Each helper calls into StyleElementDefaultsV2 and
 * derives child node ids and labels by appending suffixes to the ones given.
 */
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Postgame.PostgameTypes;
internal static class SeasonStatsDefaultsV2
{
    /// <summary>
    /// Maps the arguments onto layout, sizing, background and border. Position and the sixth
    /// Container argument are passed as null, and border color, width and radius combine into one
    /// BorderStyleV2.
    /// </summary>
    internal static ContainerStyleV2 Box(string width, string height, string layout, string? direction = null, string? gap = null, string? padding = "", string? background = "transparent", string? border = "transparent", string? align = null, string? justify = null, AnimationStyleV2? animation = null, string? borderWidth = "1px", string? radius = ".35rem")
        => StyleElementDefaultsV2.Container(new LayoutStyleV2(layout, direction, gap: gap, alignItems: align, justifyContent: justify, padding: padding), new SizingStyleV2(width, height: height), null, new ColorStyleV2(background), new BorderStyleV2(new ColorStyleV2(border), borderWidth, radius: radius), null, animation);
    internal static AnimationStyleV2 Animation()
        => new(new AnimationDirectionStyleV2(true, "fade", Duration: "600ms", Easing: "ease-in-out"), new AnimationDirectionStyleV2(true, "fade", Duration: "400ms", Easing: "ease-in-out"));
    /// <summary>
    /// The entrance slides up 1.5vh over 420ms after a 70ms delay, and the exit fades over 200ms
    /// after a 30ms delay.
    /// </summary>
    internal static AnimationStyleV2 StaggeredAnimation()
    => new(
        new AnimationDirectionStyleV2(true, "slide", "up", Duration: "420ms", Easing: "ease-out", Distance: "1.5vh", Delay: "70ms"),
        new AnimationDirectionStyleV2(true, "fade", Duration: "200ms", Easing: "ease-in", Delay: "30ms")
    );

    internal static ContainerElementStyleV2 Element(string id, string label, ContainerStyleV2 container)
        => StyleElementDefaultsV2.ContainerElement(StyleElementDefaultsV2.Node(id, label, "container"), container);
    /// <summary>
    /// The with expression copies the node and sets IsList, leaving the other values from
    /// StyleElementDefaultsV2.Node as produced.
    /// </summary>
    internal static StyleNodeMeta ListNode(string id, string label)
        => StyleElementDefaultsV2.Node(id, label, "container") with { IsList = true };
    internal static ContainerElementStyleV2 ListElement(string id, string label, ContainerStyleV2 container)
        => StyleElementDefaultsV2.ContainerElement(ListNode(id, label), container);
    /// <summary>
    /// Creates two nodes: the outer one and a text node with ".text" and " Text" appended. For
    /// example, "seasonLeaderboard.title" and "Title" yield "seasonLeaderboard.title.text" and
    /// "Title Text". The font is always var(--lb-global-font).
    /// </summary>
    internal static TextElementStyleV2 Text(string id, string label, string color, string weight, string size, string align = "left", string letterSpacing = "")
        => StyleElementDefaultsV2.TextElement(StyleElementDefaultsV2.Node(id, label, "container"),
            new TextStyleV2(StyleElementDefaultsV2.Node(id + ".text", label + " Text", "text"), new(color), "var(--lb-global-font)", weight, size, align, LetterSpacing: letterSpacing));
    /// <summary>
    /// One size sets width and height of both the image and its frame, so "9vh" gives a 9vh square.
    /// The image node gets ".image" and " Image" appended to the id and label.
    /// </summary>
    internal static ImageElementStyleV2 Image(string id, string label, string size, string? border = "var(--lb-overlay-border-subtle)", string? borderWidth = "1px", string radius = "var(--lb-radius-sm)", string championAsset = "square")
        => StyleElementDefaultsV2.ImageElement(StyleElementDefaultsV2.Node(id, label, "container"),
            StyleElementDefaultsV2.Image(StyleElementDefaultsV2.Node(id + ".image", label + " Image", "image"), new(size, height: size), championAsset: championAsset),
            StyleElementDefaultsV2.Container(null, new(size, height: size), border: new(new(border), borderWidth, radius: radius)));
}
