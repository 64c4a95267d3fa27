/*
 * Sets the default look of an in-game skin display card as a tree of style nodes. The tree holds a
 * root box, a card panel with full-bleed artwork and a darkening gradient, a round role badge, a
 * text block with the player and skin names, and an optional powered-by strip with a logo. Each
 * element pairs a node (dotted id, editor label, kind and order number) with its CSS-like
 * settings, built through the StyleElementDefaultsV2 helpers and the two private factories at the
 * end. Every property except CustomCss has a default, so a new instance is a complete style
 * without loading anything.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "SkinDisplayV2", Category = "Graphs")]
[StyleEditorV2("Skin Display", "SkinDisplay")]
[ConfigFileVersion("2.0")]
public class SkinDisplayStyleV2 : IStyleVariant
{
    /// <summary>
    /// The only nullable property and the only one without a default value.
    /// </summary>
    public string? CustomCss { get; set; }

    /// <summary>
    /// Makes no changes for any earlier version, so older files keep their values as loaded.
    /// </summary>
    public void UpdateFileVersion(Version previous) { }

    /// <summary>
    /// Serialized under the JSON key "_node" instead of "Node". This is the root node
    /// "skinDisplay", and every element id below extends it with dotted suffixes.
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("skinDisplay", "Skin Display", "container", 0);

    /// <summary>
    /// Its 20rem width matches the Panel and the Sponsor strip, so all three line up.
    /// </summary>
    public ContainerStyleV2 Container { get; set; } = CreateRoot();

    /// <summary>
    /// Card body is 20rem by 18rem with a 0.375rem corner radius. The eight-digit hex colors carry
    /// an alpha byte, so F5 on the fill is about 96% opaque.
    /// </summary>
    public ContainerElementStyleV2 Panel { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("skinDisplay.panel", "Skin Card", "container", 0),
        StyleElementDefaultsV2.Container(
            sizing: new SizingStyleV2("20rem", "", "", "18rem", "", ""),
            color: new ColorStyleV2("#07101AF5"),
            border: new BorderStyleV2(new ColorStyleV2("#FFFFFF24"), "1px", "solid", "0.375rem"),
            shadow: new ShadowStyleV2(true, new ColorStyleV2("#00000099"), "0", "0.75rem", "2rem", null, false)
        )
    );

    /// <summary>
    /// Both the outer box and the image are 100% by 100%, with the box absolutely placed at two
    /// zero offsets, so the artwork fills the card. Cover cropping anchored at "center 20%" keeps
    /// the upper part of the picture in view when it is cropped.
    /// </summary>
    public ImageElementStyleV2 Splash { get; set; } = StyleElementDefaultsV2.ImageElement(
        StyleElementDefaultsV2.Node("skinDisplay.splash", "Champion Skin Artwork", "image", 0),
        StyleElementDefaultsV2.Image(
            StyleElementDefaultsV2.Node("skinDisplay.splash.image", "Champion Skin Image", "image", 0),
            new SizingStyleV2("100%", "", "", "100%", "", ""),
            "cover",
            "center 20%"
        ),
        StyleElementDefaultsV2.Container(
            sizing: new SizingStyleV2("100%", "", "", "100%", "", ""),
            position: new PositionTransformStyleV2("absolute", "0", "", "", "0", "", "", "")
        )
    );

    /// <summary>
    /// Order 1 follows the artwork's order 0. The 0deg gradient runs from bottom to top:
    /// near-opaque at the bottom edge, about 60% alpha (99) at 38%, and transparent from 72% up.
    /// </summary>
    public ContainerElementStyleV2 Scrim { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("skinDisplay.scrim", "Readability Scrim", "container", 1),
        StyleElementDefaultsV2.Container(
            sizing: new SizingStyleV2("100%", "", "", "100%", "", ""),
            position: new PositionTransformStyleV2("absolute", "0", "", "", "0", "", "", ""),
            color: new ColorStyleV2("linear-gradient(0deg, #05080DF2 0%, #05080D99 38%, transparent 72%)")
        )
    );

    /// <summary>
    /// A 3.75rem box holds a 3.25rem icon, centered on both flex axes, which leaves 0.25rem on each
    /// side. The 50% radius makes the box round, and order 2 follows the scrim.
    /// </summary>
    public ImageElementStyleV2 Role { get; set; } = StyleElementDefaultsV2.ImageElement(
        StyleElementDefaultsV2.Node("skinDisplay.role", "Player Role", "image", 2),
        StyleElementDefaultsV2.Image(
            StyleElementDefaultsV2.Node("skinDisplay.role.image", "Role Icon", "image", 0),
            new SizingStyleV2("3.25rem", "", "", "3.25rem", "", ""),
            "contain",
            "center"
        ),
        StyleElementDefaultsV2.Container(
            layout: new LayoutStyleV2("flex", null, null, null, null, null, null, "center", "center", "", ""),
            sizing: new SizingStyleV2("3.75rem", "", "", "3.75rem", "", ""),
            position: new PositionTransformStyleV2("absolute", "0.75rem", "", "", "0.75rem", "", "", ""),
            color: new ColorStyleV2("#07101ACC"),
            border: new BorderStyleV2(new ColorStyleV2("#FFFFFF33"), "1px", "solid", "50%")
        )
    );

    /// <summary>
    /// Full width, absolutely placed by two zero offsets, and stacks its children in a flex column.
    /// Order 3 follows the role badge.
    /// </summary>
    public ContainerElementStyleV2 Info { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("skinDisplay.info", "Player and Skin", "container", 3),
        StyleElementDefaultsV2.Container(
            layout: new LayoutStyleV2("flex", "column", null, null, "0.25rem", null, null, null, null, "1rem", ""),
            sizing: new SizingStyleV2("100%", "", "", "", "", ""),
            position: new PositionTransformStyleV2("absolute", "", "", "0", "0", "", "", "")
        )
    );

    /// <summary>
    /// Small muted label with wide 0.08em tracking, at order 0 against SkinName's 1.
    /// </summary>
    public TextElementStyleV2 PlayerName { get; set; } = CreateText(
        "skinDisplay.player",
        "Player Name",
        "#B7C2D0",
        "700",
        "0.75rem",
        "0.08em",
        0
    );

    /// <summary>
    /// White, heavier (800) and larger (1.25rem) than PlayerName, with slightly tightened tracking.
    /// </summary>
    public TextElementStyleV2 SkinName { get; set; } = CreateText(
        "skinDisplay.skin",
        "Skin Name",
        "#FFFFFF",
        "800",
        "1.25rem",
        "-0.01em",
        1
    );

    /// <summary>
    /// Same 20rem width as the card and 2.5rem tall. The border is drawn on the top edge only ("1px
    /// 0 0"), and only the bottom corners are rounded, with the Panel's 0.375rem radius.
    /// </summary>
    public ContainerElementStyleV2 Sponsor { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("skinDisplay.sponsor", "Powered By Strip", "container", 4),
        StyleElementDefaultsV2.Container(
            layout: new LayoutStyleV2("flex", null, null, null, "0.5rem", null, null, "center", "center", "0.5rem 0.75rem", ""),
            sizing: new SizingStyleV2("20rem", "", "", "2.5rem", "", ""),
            color: new ColorStyleV2("#05080DF5"),
            border: new BorderStyleV2(new ColorStyleV2("#FFFFFF1A"), "1px 0 0", "solid", "0 0 0.375rem 0.375rem")
        )
    );

    public ImageElementStyleV2 SponsorLogo { get; set; } = StyleElementDefaultsV2.ImageElement(
        StyleElementDefaultsV2.Node("skinDisplay.sponsor.logo", "Powered By Logo", "image", 0),
        StyleElementDefaultsV2.Image(
            StyleElementDefaultsV2.Node("skinDisplay.sponsor.logo.image", "Powered By Logo Image", "image", 0),
            new SizingStyleV2("7.5rem", "", "", "1rem", "", ""),
            "contain",
            "center"
        )
    );

    public bool ShowSponsor { get; set; } = true;

    /// <summary>
    /// 3500 ms is 3.5 seconds.
    /// </summary>
    public int RotationIntervalMs { get; set; } = 3500;

    /// <summary>
    /// Matches the 2.0 in the ConfigFileVersion attribute.
    /// </summary>
    public Version FileVersion { get; set; } = new(2, 0);

    private static ContainerStyleV2 CreateRoot() => StyleElementDefaultsV2.Container(
        layout: new LayoutStyleV2("flex", "column", null, null, null, null, null, null, null, "", ""),
        sizing: new SizingStyleV2("20rem", "", "", "", "", ""),
        position: new PositionTransformStyleV2("absolute", "7rem", "", "", "0", "100", "", "")
    );

    /// <summary>
    /// Wraps a text style in an element. The outer node takes the given id, label and order, and
    /// the inner text node appends ".text" and " Text" with order 0, so "skinDisplay.player" gives
    /// "skinDisplay.player.text" labelled "Player Name Text". The font comes from the CSS variable
    /// --lb-global-font, and the line height is fixed at 1.1.
    /// </summary>
    private static TextElementStyleV2 CreateText(string id, string label, string color, string weight, string size, string letterSpacing, int order = 0) => StyleElementDefaultsV2.TextElement(
        StyleElementDefaultsV2.Node(id, label, "text", order),
        new TextStyleV2(
            StyleElementDefaultsV2.Node(id + ".text", label + " Text", "text", 0),
            new ColorStyleV2(color),
            "var(--lb-global-font)",
            weight,
            size,
            "",
            lineHeight: "1.1",
            letterSpacing: letterSpacing
        )
    );
}
