/*
 * Builds the default look of a damage-composition overlay. DamageBreakdownBarStyleV2 holds the
 * node metadata, four colors and two size strings of one bar. DamageBreakdownDefaultsV2 is a set
 * of static factories that each return one element's style, built on StyleElementDefaultsV2
 * helpers. Most text elements go through Text, so they share the same node-id scheme, global font
 * and child text node. Side-specific factories take an alignment: "left" gives one layout, and any
 * other value gives the mirrored one.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

/// <summary>
/// Plain settable holder for a bar's node metadata, track color, three damage-type colors and two
/// CSS size strings. The constructor assigns every argument as given without checks, so a null
/// argument is stored as is.
/// </summary>
public class DamageBreakdownBarStyleV2
{
    public DamageBreakdownBarStyleV2(
        StyleNodeMeta node,
        ColorStyleV2 trackColor,
        ColorStyleV2 physicalColor,
        ColorStyleV2 magicColor,
        ColorStyleV2 trueColor,
        string height,
        string borderRadius)
    {
        Node = node;
        TrackColor = trackColor;
        PhysicalColor = physicalColor;
        MagicColor = magicColor;
        TrueColor = trueColor;
        Height = height;
        BorderRadius = borderRadius;
    }

    /// <summary>
    /// System.Text.Json reads and writes this property under the key "_node"; the other properties
    /// keep their own names.
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; }

    public ColorStyleV2 TrackColor { get; set; }
    public ColorStyleV2 PhysicalColor { get; set; }
    public ColorStyleV2 MagicColor { get; set; }
    public ColorStyleV2 TrueColor { get; set; }
    public string Height { get; set; }
    public string BorderRadius { get; set; }
}

/// <summary>
/// Static factories for the default style of each part of the damage-composition overlay. Each
/// method assembles its values from CSS strings, CSS variables and hex colors, and keeps no state
/// between calls.
/// </summary>
internal static class DamageBreakdownDefaultsV2
{
    /// <summary>
    /// Padded flex-column panel with fixed hex colors and a drop shadow. Width and height are
    /// required. Left, right, bottom and translateX stay null unless passed, so the caller picks
    /// which edges anchor the absolutely positioned panel. Unlike the parameterless overload, it
    /// passes no animation.
    /// </summary>
    public static ContainerStyleV2 Root(
        string width,
        string height,
        string? left = null,
        string? right = null,
        string? bottom = null,
        string? translateX = null)
    {
        return StyleElementDefaultsV2.Container(
            new LayoutStyleV2(
                display: "flex",
                flexDirection: "column",
                gap: "0.7rem",
                padding: "0.85rem"),
            new SizingStyleV2(width: width, height: height),
            new PositionTransformStyleV2(
                position: "absolute",
                left: left,
                right: right,
                bottom: bottom,
                translateX: translateX),
            new ColorStyleV2("#07101AF2"),
            new BorderStyleV2(
                color: new ColorStyleV2("#FFFFFF24"),
                width: "1px",
                style: "solid",
                radius: "0.2rem"),
            new ShadowStyleV2(
                enabled: true,
                color: new ColorStyleV2("#00000080"),
                offsetX: "0px",
                offsetY: "10px",
                blur: "28px",
                spread: "0px"));
    }

    /// <summary>
    /// Default root: a flex column 43vw wide and 23.2vh tall, with bottom 0px pinning it to the
    /// bottom edge. Left 50% puts its left edge at the midpoint, and translateX -50% shifts it back
    /// by half its own width, which centres it. Border widths "1px 1px 0px" leave the bottom side
    /// without a border. These are the same values as DamageFlowV2's default container.
    /// </summary>
    public static ContainerStyleV2 Root()
    {
        // Both directions slide down. The first uses the slow duration, the enter easing and 2rem.
        // The second uses the normal duration, the exit easing and 1.25rem.
        var animation = new AnimationStyleV2(
            new AnimationDirectionStyleV2(true, "slide", "down", "var(--lb-duration-slow)", "0s", "var(--lb-easing-enter)", "2rem", "", "", "0.001", "", ""),
            new AnimationDirectionStyleV2(true, "slide", "down", "var(--lb-duration-normal)", "0s", "var(--lb-easing-exit)", "1.25rem", "", "", "0.001", "", ""));

        return StyleElementDefaultsV2.Container(
            new LayoutStyleV2(
                display: "flex",
                flexDirection: "column"),
            new SizingStyleV2(width: "43vw", height: "23.2vh"),
            new PositionTransformStyleV2(
                position: "absolute",
                bottom: "0px",
                left: "50%",
                translateX: "-50%"),
            new ColorStyleV2("var(--lb-overlay-surface-opaque)"),
            new BorderStyleV2(
                color: new ColorStyleV2("var(--lb-overlay-border-strong)"),
                width: "1px 1px 0px",
                style: "solid",
                radius: "var(--lb-overlay-radius-top)"),
            new ShadowStyleV2(
                enabled: true,
                color: new ColorStyleV2("#000000A3"),
                offsetX: "0",
                offsetY: "-0.25rem",
                blur: "1.5rem",
                spread: "0"),
            animation);
    }

    public static TextElementStyleV2 Title()
    {
        // Centred label in a full-width, 2.35rem-high strip; border width "0 0 1px" draws only the
        // bottom edge.
        var title = Text(
            "damageComposition.title",
            "Title",
            "var(--lb-overlay-text-primary)",
            "700",
            "0.75rem",
            alignment: "center",
            container: StyleElementDefaultsV2.Container(
                new LayoutStyleV2(
                    display: "flex",
                    justifyContent: "center",
                    alignItems: "center",
                    padding: "0 0.75rem"),
                new SizingStyleV2(width: "100%", height: "2.35rem"),
                background: new ColorStyleV2("var(--lb-overlay-surface-strong)"),
                border: new BorderStyleV2(
                    color: new ColorStyleV2("var(--lb-overlay-border-subtle)"),
                    width: "0 0 1px",
                    style: "solid")));

        // Text takes no letter-spacing or case arguments, so both are set on the built style
        // afterwards. This needs the returned element's Text property to be non-null.
        title.Text.LetterSpacing = "var(--lb-letter-spacing-label)";
        title.Text.TextTransform = "uppercase";
        return title;
    }

    public static ContainerElementStyleV2 Content()
    {
        // Three-column grid: two equal flexible columns around a fixed 7rem middle. Using
        // minmax(0, 1fr) lets the side columns shrink below their content's minimum width instead
        // of pushing the grid wider.
        return StyleElementDefaultsV2.ContainerElement(
            StyleElementDefaultsV2.Node("damageComposition.content", "Team Comparison", "container"),
            StyleElementDefaultsV2.Container(
                new LayoutStyleV2(
                    display: "grid",
                    gridTemplateColumns: "minmax(0, 1fr) 7rem minmax(0, 1fr)",
                    alignItems: "stretch"),
                new SizingStyleV2(width: "100%", height: "100%")));
    }

    public static ContainerElementStyleV2 Legend()
    {
        // Border width "0 1px" draws only the left and right sides, and the centred flex column
        // spaces its children 0.65rem apart.
        return StyleElementDefaultsV2.ContainerElement(
            StyleElementDefaultsV2.Node("damageComposition.legend", "Damage Type Legend", "container", 1),
            StyleElementDefaultsV2.Container(
                new LayoutStyleV2(
                    display: "flex",
                    flexDirection: "column",
                    gap: "0.65rem",
                    justifyContent: "center",
                    alignItems: "stretch",
                    padding: "0.75rem"),
                new SizingStyleV2(width: "100%", height: "100%"),
                background: new ColorStyleV2("var(--lb-overlay-surface-strong)"),
                border: new BorderStyleV2(
                    color: new ColorStyleV2("var(--lb-overlay-border-subtle)"),
                    width: "0 1px",
                    style: "solid")));
    }

    /// <summary>
    /// Stacks children in a column with a 2px gap; only the width is given a size.
    /// </summary>
    public static ContainerElementStyleV2 Players(string id, string label)
    {
        return StyleElementDefaultsV2.ContainerElement(
            StyleElementDefaultsV2.Node(id, label),
            StyleElementDefaultsV2.Container(
                new LayoutStyleV2(
                    display: "flex",
                    flexDirection: "column",
                    gap: "2px"),
                new SizingStyleV2(width: "100%")));
    }

    /// <summary>
    /// Generic box: layout becomes the CSS display, and flexDirection and gridTemplateColumns are
    /// always both set. In CSS only the one matching that display has an effect. Direction defaults
    /// to "row".
    /// </summary>
    public static ContainerElementStyleV2 Box(
        string id,
        string label,
        string layout,
        string columns,
        string gap,
        string direction = "row")
    {
        return StyleElementDefaultsV2.ContainerElement(
            StyleElementDefaultsV2.Node(id, label),
            StyleElementDefaultsV2.Container(
                new LayoutStyleV2(
                    display: layout,
                    flexDirection: direction,
                    gridTemplateColumns: columns,
                    gap: gap,
                    alignItems: "center"),
                new SizingStyleV2(width: "100%", height: "100%")));
    }

    /// <summary>
    /// Shared text builder. The element node uses id and label, and the inner text node gets id +
    /// ".text" and label + " Text". For example, id "a.b" with label "Name" gives the text node
    /// "a.b.text" named "Name Text". The font is always the global font variable, and container
    /// stays null unless one is passed.
    /// </summary>
    public static TextElementStyleV2 Text(
        string id,
        string label,
        string color,
        string weight,
        string size,
        string alignment = "left",
        ContainerStyleV2? container = null)
    {
        return StyleElementDefaultsV2.TextElement(
            StyleElementDefaultsV2.Node(id, label),
            StyleElementDefaultsV2.Text(
                StyleElementDefaultsV2.Node(id + ".text", label + " Text", "text"),
                new ColorStyleV2(color),
                "var(--lb-global-font)",
                weight,
                size,
                alignment,
                "1"),
            container);
    }

    /// <summary>
    /// Bold 1rem team total in the accent color, in a two-column grid. Alignment "left" puts the
    /// fixed 4.25rem column first; "right", "center" or any other value puts it last, which mirrors
    /// the row for the other team.
    /// </summary>
    public static TextElementStyleV2 TeamTotal(string id, string label, string accent, string alignment)
    {
        return Text(
            id,
            label,
            accent,
            "800",
            "1rem",
            alignment,
            StyleElementDefaultsV2.Container(
                new LayoutStyleV2(
                    display: "grid",
                    gridTemplateColumns: alignment == "left" ? "4.25rem minmax(0, 1fr)" : "minmax(0, 1fr) 4.25rem",
                    gap: "0.5rem",
                    alignItems: "center",
                    padding: "0 0.4rem"),
                new SizingStyleV2(width: "100%", height: "1.75rem"),
                background: new ColorStyleV2("var(--lb-overlay-surface-raised)"),
                border: new BorderStyleV2(
                    color: new ColorStyleV2("var(--lb-overlay-border-subtle)"),
                    width: "0 0 1px",
                    style: "solid")));
    }

    /// <summary>
    /// Builds one player row from a grid container, an accent-bordered 1.7rem portrait, a name text
    /// and a total text. Every node id hangs off prefix: prefix "p" yields "p.player",
    /// "p.player.portrait", "p.player.portrait.image", "p.player.name" and "p.player.total". With
    /// alignment "left" the columns run 2rem, minmax(0, 4.75rem), minmax(0, 1fr), 3rem; with any
    /// other value they run in reverse. The total is aligned opposite to the name: "left" gives
    /// "right", and anything else gives "left".
    /// </summary>
    public static DamageBreakdownPlayerStyleV2 Player(string prefix, string accent, string alignment)
    {
        return new DamageBreakdownPlayerStyleV2(
            StyleElementDefaultsV2.Node(prefix + ".player", "Player Row"),
            StyleElementDefaultsV2.Container(
                new LayoutStyleV2(
                    display: "grid",
                    gridTemplateColumns: alignment == "left" ? "2rem minmax(0, 4.75rem) minmax(0, 1fr) 3rem" : "3rem minmax(0, 1fr) minmax(0, 4.75rem) 2rem",
                    gap: "0.35rem",
                    alignItems: "center",
                    padding: "0.15rem 0.35rem"),
                new SizingStyleV2(width: "100%", height: "100%"),
                background: new ColorStyleV2("var(--lb-overlay-surface-raised)"),
                border: new BorderStyleV2(
                    color: new ColorStyleV2("var(--lb-overlay-border-subtle)"),
                    width: "0 0 1px",
                    style: "solid")),
            StyleElementDefaultsV2.ImageElement(
                StyleElementDefaultsV2.Node(prefix + ".player.portrait", "Champion Portrait"),
                StyleElementDefaultsV2.Image(
                    StyleElementDefaultsV2.Node(prefix + ".player.portrait.image", "Champion Image", "image"),
                    new SizingStyleV2(width: "1.7rem", height: "1.7rem"),
                    objectFit: "cover",
                    objectPosition: "center 20%"),
                StyleElementDefaultsV2.Container(
                    null,
                    new SizingStyleV2(width: "1.7rem", height: "1.7rem"),
                    border: new BorderStyleV2(
                        color: new ColorStyleV2(accent),
                        width: "1px",
                        style: "solid",
                        radius: "var(--lb-radius-xs)"))),
            Text(prefix + ".player.name", "Player Name", "var(--lb-overlay-text-primary)", "700", "0.75rem", alignment),
            Text(prefix + ".player.total", "Player Total", "var(--lb-overlay-text-secondary)", "700", "0.75rem", alignment == "left" ? "right" : "left"));
    }

    /// <summary>
    /// Uses the overlay's strong surface variable as the track and a radius variable; the three
    /// damage colors are the same as in Bar.
    /// </summary>
    public static DamageBreakdownBarStyleV2 CompositionBar(string id, string label, string height)
    {
        return new DamageBreakdownBarStyleV2(
            StyleElementDefaultsV2.Node(id, label),
            new ColorStyleV2("var(--lb-overlay-surface-strong)"),
            new ColorStyleV2("#E84057"),
            new ColorStyleV2("#5383E8"),
            new ColorStyleV2("#F0E6D3"),
            height,
            "var(--lb-radius-xs)");
    }

    /// <summary>
    /// Same three damage colors as CompositionBar, but with a fixed hex track color and a fixed
    /// 0.15rem radius.
    /// </summary>
    public static DamageBreakdownBarStyleV2 Bar(string id, string label, string height)
    {
        return new DamageBreakdownBarStyleV2(
            StyleElementDefaultsV2.Node(id, label),
            new ColorStyleV2("#FFFFFF12"),
            new ColorStyleV2("#E84057"),
            new ColorStyleV2("#5383E8"),
            new ColorStyleV2("#F0E6D3"),
            height,
            "0.15rem");
    }
}
