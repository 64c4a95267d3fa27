/*
 * Version 1.0 style for the damage-flow overlay, tagged with the same output folder, category and
 * format as DamageFlow. Its editor attribute gives it the name "Damage Flow" and lists
 * "DamageFlow". Every property is filled by an initializer, so a new instance already holds the
 * whole default tree: a header with three labels over a canvas, plus player and ribbon styles.
 * Property initializers cannot reference the instance, so the builders they call, DefaultContainer
 * and Text, are static.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(
    OutDir = "ingame",
    TypeIdentifier = "DamageFlowV2",
    Category = "Damage",
    Format = StyleVariantFormat.OVERLAY)]
[StyleEditorV2("Damage Flow", [ "DamageFlow" ])]
[ConfigFileVersion("1.0")]
public class DamageFlowV2 : IStyleVariant
{
    /// <summary>
    /// System.Text.Json writes this metadata under the key "_node" instead of "Node".
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } =
        StyleElementDefaultsV2.Node("damageFlow", "Damage Flow");

    public ContainerStyleV2 Container { get; set; } = DefaultContainer();

    /// <summary>
    /// The header is a "1fr auto 1fr" grid: the middle column fits its content, and the two outer
    /// columns stay equal in width whatever that content is. The bottom border is 2px in the brand
    /// color variable.
    /// </summary>
    public ContainerElementStyleV2 Header { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("damageFlow.header", "Flow Direction Header"),
        StyleElementDefaultsV2.Container(
            new LayoutStyleV2(
                display: "grid",
                gridTemplateColumns: "1fr auto 1fr",
                gap: "0.75rem",
                alignItems: "center",
                padding: "0.45rem 0.7rem"),
            new SizingStyleV2(width: "100%", height: "2.35rem"),
            background: new ColorStyleV2("var(--lb-overlay-surface-base)"),
            border: new BorderStyleV2(
                color: new ColorStyleV2("var(--lb-overlay-brand-primary)"),
                width: "0 0 2px",
                style: "solid")));

    /// <summary>
    /// The nested var() is a CSS fallback: the side-specific blue variable is used when it is
    /// defined, and the overlay's team-blue variable otherwise.
    /// </summary>
    public TextStyleV2 BlueTeamLabel { get; set; } = Text(
        "damageFlow.blueTeamLabel",
        "Blue Team Label",
        "var(--lb-side-blue, var(--lb-overlay-team-blue))",
        "700",
        "0.75rem",
        "left");

    public TextStyleV2 DirectionLabel { get; set; } = Text(
        "damageFlow.directionLabel",
        "Attack Direction",
        "var(--lb-overlay-highlight)",
        "800",
        "0.78rem",
        "center");

    /// <summary>
    /// Same fallback pattern as the blue label, using the red variables, and aligned right.
    /// </summary>
    public TextStyleV2 RedTeamLabel { get; set; } = Text(
        "damageFlow.redTeamLabel",
        "Red Team Label",
        "var(--lb-side-red, var(--lb-overlay-team-red))",
        "700",
        "0.75rem",
        "right");

    /// <summary>
    /// The height subtracts the header's 2.35rem, so the header and canvas together fill the
    /// container's height.
    /// </summary>
    public ContainerElementStyleV2 Canvas { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("damageFlow.canvas", "Relationship Canvas"),
        StyleElementDefaultsV2.Container(
            new LayoutStyleV2(display: "block"),
            new SizingStyleV2(width: "100%", height: "calc(100% - 2.35rem)"),
            background: new ColorStyleV2("var(--lb-overlay-surface-opaque)")));

    public DamageFlowPlayerStyleV2 Player { get; set; } = new();

    public DamageFlowRibbonStyleV2 Ribbon { get; set; } = new();

    /// <summary>
    /// 7000 ms per cycle, the same default as DamageFlow.
    /// </summary>
    public int CycleDurationMs { get; set; } = 7000;

    public int MaximumPlayersPerSide { get; set; } = 5;

    /// <summary>
    /// Null unless set.
    /// </summary>
    public string? CustomCss { get; set; }

    public Version FileVersion { get; set; } = new(1, 0);

    public void UpdateFileVersion(Version previous)
    {
        // 1.0 — initial
    }

    /// <summary>
    /// Same values as DamageBreakdownDefaultsV2.Root(): a bottom-centred panel, 43vw by 23.2vh,
    /// with no bottom border, and a slide-down animation for both enter and exit.
    /// </summary>
    private static ContainerStyleV2 DefaultContainer()
    {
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

    /// <summary>
    /// Every label gets the display font, uppercase text and the label letter-spacing variable. The
    /// remaining arguments are fixed to empty strings, "1" and nulls, so only color, weight, size
    /// and alignment differ between callers.
    /// </summary>
    private static TextStyleV2 Text(string id, string label, string color, string weight, string size, string alignment)
    {
        return new TextStyleV2(
            StyleElementDefaultsV2.Node(id, label, "text"),
            new ColorStyleV2(color),
            "var(--lb-font-display)",
            weight,
            size,
            alignment,
            "uppercase",
            "",
            "1",
            "var(--lb-letter-spacing-label)",
            "",
            null,
            null);
    }
}
