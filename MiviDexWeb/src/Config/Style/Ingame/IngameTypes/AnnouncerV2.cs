/*
 * Defines the default style for an in-game announcer overlay, with one public property per styled
 * element. Each property is built through StyleElementDefaultsV2 helpers or one of the private
 * factories below, so a new instance already holds a complete default. The factories give repeated
 * elements the same shape and vary only the node id ("announcer.<id>"), label, order and color.
 * Plain integer properties carry display timings in milliseconds. UpdateFileVersion is empty, so a
 * file with an older version is taken as it is.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame", Category = "Announcer", TypeIdentifier = "AnnouncerV2",
    MinimumFeature = Feature.StyleLibraryV2, Format = StyleVariantFormat.Directory)]
[StyleEditorV2("Announcer", ["Announcer Styles"], ReleaseReady = true)]
[ConfigFileVersion("2.0")]
public class AnnouncerV2 : IStyleVariant
{
    /// <summary>
    /// Serialized under the key "_node" rather than "Node"; the nested element styles use the same
    /// key for their own node metadata.
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("announcer", "Announcer", "container");

    /// <summary>
    /// The root is a fixed-position flex box sized "100%" that centers its children on both axes.
    /// </summary>
    public ContainerStyleV2 Container { get; set; } = StyleElementDefaultsV2.Container(
        new LayoutStyleV2("flex", null, null, null, null, null, null, "center", "center"),
        new SizingStyleV2("100%"),
        new PositionTransformStyleV2("fixed", "12.5rem", "", "", "0", "100"));

    /// <summary>
    /// The frame's background comes from FadeGradient, so the dark band fades out at both ends. Its
    /// shadow is switched off. Enter and exit are both scale animations: enter takes 460ms and exit
    /// takes 380ms, each with its own cubic-bezier curve.
    /// </summary>
    public ContainerElementStyleV2 Frame { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("announcer.frame", "Announcement Frame", "container"),
        StyleElementDefaultsV2.Container(
            new LayoutStyleV2("flex", null, null, null, "0.75rem", null, null, "center", "center", "0.375rem 4rem"),
            new SizingStyleV2("", "28.75rem", "", "", "3rem"),
            new PositionTransformStyleV2("relative"),
            FadeGradient("#080A12E0"),
            null,
            new ShadowStyleV2(false, null, null, null, null, null, false),
            animation: new AnimationStyleV2(
                enter: new AnimationDirectionStyleV2(true, "scale", scaleStart: "0.86", scaleEnd: "0", duration: "460ms",
                    timingFunction: "cubic-bezier(0.16, 1, 0.3, 1)"),
                exit: new AnimationDirectionStyleV2(true, "scale", scaleStart: "0.88", scaleEnd: "0", duration: "380ms",
                    timingFunction: "cubic-bezier(0.7, 0, 0.84, 0)"))));

    /// <summary>
    /// The two rules differ only in which offset is set: the top rule gets top "0" and the bottom
    /// rule gets bottom "0", and the other offset stays null in each.
    /// </summary>
    public ContainerElementStyleV2 TopRule { get; set; } = CreateRule("topRule", "Top Rule", top: "0");
    public ContainerElementStyleV2 BottomRule { get; set; } = CreateRule("bottomRule", "Bottom Rule", bottom: "0");
    /// <summary>
    /// The source portrait keeps CreateIcon's default order of 1. The copy block uses order 2 and
    /// the target portrait uses order 3, so the copy sits between the two portraits.
    /// </summary>
    public ImageElementStyleV2 SourceIcon { get; set; } = CreateIcon("source", "Source Portrait");

    /// <summary>
    /// A column flex box that holds Title (order 0) and Detail (order 1).
    /// </summary>
    public ContainerElementStyleV2 Copy { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("announcer.copy", "Announcement Copy", "container", 2),
        StyleElementDefaultsV2.Container(
            new LayoutStyleV2("flex", "column", null, null, "0.125rem", null, null, null, "center", "0.125rem 0.25rem"),
            new SizingStyleV2("", "12rem")));

    /// <summary>
    /// Title and Detail share a base color. Detail adds "D9" as an alpha byte, which makes it
    /// partly transparent, and it also uses a lighter weight, a smaller size and tighter letter
    /// spacing.
    /// </summary>
    public TextElementStyleV2 Title { get; set; } = CreateText("title", "Headline", 0, "#E2E8F0", "700", "1.625rem", "3px");
    public TextElementStyleV2 Detail { get; set; } = CreateText("detail", "Detail", 1, "#E2E8F0D9", "400", "1.0625rem", "1.5px");
    public ImageElementStyleV2 TargetIcon { get; set; } = CreateIcon("target", "Target Portrait", 3);

    /// <summary>
    /// The border width "0 1px 0 0" follows CSS top-right-bottom-left order, so the chip has a
    /// divider only on its right side. The right padding of 0.75rem keeps the logo clear of that
    /// line.
    /// </summary>
    public ContainerElementStyleV2 BrandChip { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("announcer.brand", "Sponsor Chip", "container"),
        StyleElementDefaultsV2.Container(
            new LayoutStyleV2("flex", alignItems: "center", padding: "0 0.75rem 0 0"),
            border: new BorderStyleV2(new ColorStyleV2("#E2E8F040"), "0 1px 0 0")));

    /// <summary>
    /// Unlike the portraits, the default image here is a fixed sponsor file, shown with "contain"
    /// so the whole logo stays visible inside a 2rem box.
    /// </summary>
    public ImageElementStyleV2 BrandLogo { get; set; } = StyleElementDefaultsV2.ImageElement(
        StyleElementDefaultsV2.Node("announcer.brand.logo", "Sponsor Logo", "image"),
        StyleElementDefaultsV2.Image(
            StyleElementDefaultsV2.Node("announcer.brand.logo.image", "Sponsor Logo Image", "image"),
            new SizingStyleV2("2rem", "", "", "2rem"),
            "contain",
            "center",
            [new ImageContentStyleV2("/style/ingame/announcer/sponsor/sponsor.png", "Sponsor Logo")]),
        StyleElementDefaultsV2.Container());

    /// <summary>
    /// The three accent palettes use orders 10, 11 and 12 and set only a color, with no layout or
    /// sizing.
    /// </summary>
    public ContainerElementStyleV2 BlueTeamAccent { get; set; } =
        CreatePalette("blueAccent", "Blue Team Accent", "#00A2E8", 10);

    public ContainerElementStyleV2 RedTeamAccent { get; set; } =
        CreatePalette("redAccent", "Red Team Accent", "#D13837", 11);

    public ContainerElementStyleV2 NeutralAccent { get; set; } =
        CreatePalette("neutralAccent", "Neutral Accent", "#E2E8F0", 12);

    /// <summary>
    /// The major display lasts 3800 ms and the minor one 2800 ms; QueueGapInMs is 300 ms and
    /// SponsorCooldownInMs is 90_000 ms, which is 90 seconds.
    /// </summary>
    public int MajorDisplayDurationInMs { get; set; } = 3800;
    public int MinorDisplayDurationInMs { get; set; } = 2800;
    public int QueueGapInMs { get; set; } = 300;
    public int SponsorCooldownInMs { get; set; } = 90_000;
    /// <summary>
    /// Has no initializer, so it is null until it is set.
    /// </summary>
    public string CustomCss { get; set; }
    public Version FileVersion { get; set; } = new(2, 0);

    public void UpdateFileVersion(Version previous) { }

    private static ContainerElementStyleV2 CreateRule(string id, string label, string top = null, string bottom = null)
    {
        return StyleElementDefaultsV2.ContainerElement(
            StyleElementDefaultsV2.Node($"announcer.{id}", label, "container", 1),
            StyleElementDefaultsV2.Container(
                sizing: new SizingStyleV2("70%", "", "", "1px"),
                positionTransform: new PositionTransformStyleV2("absolute", top, "", bottom, "15%"),
                color: new ColorStyleV2("#E2E8F0E6")));
    }

    /// <summary>
    /// The outer node uses "announcer.&lt;id&gt;" and the inner image node uses
    /// "announcer.&lt;id&gt;.image" with " Image" added to the label. The image fills its box with
    /// "cover". The container is a 3.5rem square with a 1px border and a 50% radius, which makes it
    /// a circle.
    /// </summary>
    private static ImageElementStyleV2 CreateIcon(string id, string label, int order = 1)
    {
        var path = $"announcer.{id}";
        return StyleElementDefaultsV2.ImageElement(
            StyleElementDefaultsV2.Node(path, label, "image", order),
            StyleElementDefaultsV2.Image(
                StyleElementDefaultsV2.Node($"{path}.image", $"{label} Image", "image"),
                new SizingStyleV2("100%", "", "", "100%"),
                "cover",
                "center"),
            container: StyleElementDefaultsV2.Container(
                sizing: new SizingStyleV2("3.5rem", "", "", "3.5rem"),
                border: new BorderStyleV2(new ColorStyleV2("#E2E8F040"), "1px", "solid", "50%")));
    }

    /// <summary>
    /// Builds the inner text node "&lt;path&gt;.text" inside an outer element node "&lt;path&gt;"
    /// that carries the given order. The call passes no letter spacing, transform or outline, so
    /// those are set on the returned text object afterwards: uppercase, and a 1px near-black
    /// outline.
    /// </summary>
    private static TextElementStyleV2 CreateText(string id, string label, int order, string color, string weight,
        string size, string letterSpacing)
    {
        var path = $"announcer.{id}";
        var text = StyleElementDefaultsV2.Text(
            StyleElementDefaultsV2.Node($"{path}.text", $"{label} Text", "text"),
            new ColorStyleV2(color),
            "Bebas Neue", weight, size, "center", "1.05");
        text.LetterSpacing = letterSpacing;
        text.TextTransform = "uppercase";
        text.TextBorder = new TextOutlineV2(new ColorStyleV2("#000000E6"), "1px");
        return StyleElementDefaultsV2.TextElement(StyleElementDefaultsV2.Node(path, label, "text", order), text);
    }

    /// <summary>
    /// Each palette is a container node whose only styling is its color.
    /// </summary>
    private static ContainerElementStyleV2 CreatePalette(string id, string label, string color, int order)
    {
        return StyleElementDefaultsV2.ContainerElement(
            StyleElementDefaultsV2.Node($"announcer.{id}", label, "container", order),
            StyleElementDefaultsV2.Container(color: new ColorStyleV2(color)));
    }

    /// <summary>
    /// A 90deg linear gradient that is fully transparent at 0% and 100%. It holds the given color
    /// solid from 12% to 88%, so each edge fades over 12% of the width. The transparent stops use
    /// the frame's base color with a "00" alpha, so the fade does not shift hue.
    /// </summary>
    private static ColorStyleV2 FadeGradient(string color)
    {
        return new ColorStyleV2(new ColorGradientDataV2(
            "90deg",
            "srgb",
            "linear",
            [
                new ColorStopV2("#080A1200", "0%"),
                new ColorStopV2(color, "12%"),
                new ColorStopV2(color, "88%"),
                new ColorStopV2("#080A1200", "100%")
            ]));
    }
}
