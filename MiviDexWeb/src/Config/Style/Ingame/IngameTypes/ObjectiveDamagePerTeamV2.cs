/*
 * Defines the default style tree for an in-game panel that compares the damage each team dealt to
 * an objective and sums up the smite. Each public property holds one styled element. The private
 * Box, Text and Image helpers build these elements when an instance is constructed, so each
 * instance gets its own element objects. The helpers prefix every id with
 * "objectiveDamagePerTeam.", which ties each element to the root node declared on Node, and dotted
 * ids such as "totals.blue" nest further. FileVersion and the ConfigFileVersion attribute both
 * give 1.0.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "ObjectiveDamagePerTeamV2", Category = "Objective")]
[StyleEditorV2("Objective Damage Per Team", "ObjectiveDamagePerTeam")]
[ConfigFileVersion("1.0")]
public class ObjectiveDamagePerTeamV2 : IStyleVariant
{
    /// <summary>
    /// Serialized under "_node" instead of the property name; its id is the prefix every helper
    /// below adds to child ids.
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("objectiveDamagePerTeam", "Objective Damage Per Team", "container");

    public string? CustomCss { get; set; }

    /// <summary>
    /// The root container is a flex column, 20rem wide and absolutely positioned; the eight-digit
    /// hex "#07101AF2" carries alpha in its last two digits.
    /// </summary>
    public ContainerStyleV2 Container { get; set; } = StyleElementDefaultsV2.Container(
        layout: new LayoutStyleV2("flex", "column", null, null, "0.75rem", null, null, null, null, "1rem"),
        sizing: new SizingStyleV2("20rem", "", "", "auto"),
        positionTransform: new PositionTransformStyleV2("absolute", "", "0px", "16rem"),
        colors: new ColorStyleV2("#07101AF2"),
        border: new BorderStyleV2(new ColorStyleV2("#FFFFFF24"), "1px", "solid", "0.25rem"));

    public ContainerElementStyleV2 Header { get; set; } = Box("header", "Objective Header", "flex", "", "0.5rem");

    public TextElementStyleV2 Eyebrow { get; set; } = Text("header.eyebrow", "Metric Label", "#AEBBCD", "700", "0.625rem");

    public TextElementStyleV2 ObjectiveName { get; set; } = Text("header.name", "Objective Name", "#FFFFFF", "800", "1rem");

    public TextElementStyleV2 ResultBadge { get; set; } = Text("header.result", "Smite Result", "#FFFFFF", "800", "0.625rem", "right");

    /// <summary>
    /// The tracks "1fr auto 1fr" give the blue and red totals equal shares of the spare width,
    /// while the versus label in the middle takes only its content width.
    /// </summary>
    public ContainerElementStyleV2 TeamTotals { get; set; } = Box("totals", "Team Totals", "grid", "1fr auto 1fr", "0.5rem");

    /// <summary>
    /// The color is a CSS custom property, so the page that renders the panel supplies the actual
    /// side color.
    /// </summary>
    public TextElementStyleV2 BlueDamage { get; set; } = Text("totals.blue", "Blue Team Damage", "var(--lb-side-blue)", "800", "1.75rem");

    public TextElementStyleV2 Versus { get; set; } = Text("totals.versus", "Versus Label", "#7F8DA1", "700", "0.6875rem", "center");

    public TextElementStyleV2 RedDamage { get; set; } = Text("totals.red", "Red Team Damage", "var(--lb-side-red)", "800", "1.75rem", "right");

    public ContainerElementStyleV2 ContributionBar { get; set; } = Box("bar", "Damage Contribution Bar", "flex", "", "0px");

    public TextElementStyleV2 Percentages { get; set; } = Text("bar.percentages", "Team Percentages", "#D9E1EA", "700", "0.625rem");

    /// <summary>
    /// The 2.5rem first track matches the size JunglerPortrait passes to Image, so the portrait
    /// fills that column; the name takes 1fr and the reaction time sizes to its content.
    /// </summary>
    public ContainerElementStyleV2 SmiteSummary { get; set; } = Box("smite", "Smite Summary", "grid", "2.5rem 1fr auto", "0.75rem");

    public ImageElementStyleV2 JunglerPortrait { get; set; } = Image("smite.jungler", "Jungler Portrait", "2.5rem");

    public TextElementStyleV2 JunglerName { get; set; } = Text("smite.name", "Jungler Name", "#FFFFFF", "700", "0.75rem");

    public TextElementStyleV2 ReactionTime { get; set; } = Text("smite.reaction", "Reaction Time", "#F6C85F", "800", "1.125rem", "right");

    public Version FileVersion { get; set; } = new(1, 0);

    public void UpdateFileVersion(Version previous) { }

    /// <summary>
    /// The node id is "objectiveDamagePerTeam." plus id, e.g. "bar" gives
    /// "objectiveDamagePerTeam.bar"; direction is always "column", and every box shares one faint
    /// fill and a 1px border.
    /// </summary>
    private static ContainerElementStyleV2 Box(
        string id,
        string label,
        string layout,
        string? columns,
        string? gap)
        => StyleElementDefaultsV2.ContainerElement(
            StyleElementDefaultsV2.Node($"objectiveDamagePerTeam.{id}", label),
            StyleElementDefaultsV2.Container(
                new LayoutStyleV2(layout, "column", columns, null, gap, null, null, null, "center", "0.5rem"),
                colors: new ColorStyleV2("#FFFFFF0A"),
                border: new BorderStyleV2(new ColorStyleV2("#FFFFFF18"), "1px", "solid", "0.1875rem")));

    /// <summary>
    /// Adds a child text node, e.g. "header.name" gives "objectiveDamagePerTeam.header.name.text"
    /// labeled "Objective Name Text"; alignment defaults to "left" and line height is fixed at "1".
    /// </summary>
    private static TextElementStyleV2 Text(
        string id,
        string label,
        string color,
        string weight,
        string size,
        string alignment = "left")
        => StyleElementDefaultsV2.TextElement(
            StyleElementDefaultsV2.Node($"objectiveDamagePerTeam.{id}", label),
            StyleElementDefaultsV2.Text(
                StyleElementDefaultsV2.Node($"objectiveDamagePerTeam.{id}.text", $"{label} Text", "text"),
                color: new ColorStyleV2(color),
                fontWeight: weight,
                fontSize: size,
                textAlign: alignment,
                lineHeight: "1"));

    /// <summary>
    /// The same size fills the first and last sizing slots, so "2.5rem" sets both; "cover" fit
    /// crops the picture instead of stretching it.
    /// </summary>
    private static ImageElementStyleV2 Image(string id, string label, string size)
        => StyleElementDefaultsV2.ImageElement(
            StyleElementDefaultsV2.Node($"objectiveDamagePerTeam.{id}", label),
            StyleElementDefaultsV2.Image(
                StyleElementDefaultsV2.Node($"objectiveDamagePerTeam.{id}.image", $"{label} Image", "image"),
                sizing: new SizingStyleV2(size, "", "", size),
                fit: "cover",
                position: "center"));
}
