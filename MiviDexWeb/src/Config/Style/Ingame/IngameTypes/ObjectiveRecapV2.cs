/*
 * Defines the default style tree for an objective recap panel: a header with portrait, name and
 * total damage, a timeline of damage event cards, and a smite summary. The private Box, Text and
 * Image helpers build each property per instance and prefix its id with "objectiveRecap.", so
 * dotted ids such as "timeline.card.source" read as children of the card and of the root Node.
 * Unlike ObjectiveRecapStyle, it uses the V2 element types and carries a node tree and an optional
 * CustomCss string.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "ObjectiveRecapV2", Category = "Objective")]
[StyleEditorV2("Objective Recap", "ObjectiveRecap")]
[ConfigFileVersion("1.0")]
public class ObjectiveRecapV2 : IStyleVariant
{
    /// <summary>
    /// Serialized as "_node"; "objectiveRecap" is the prefix every helper adds to child ids.
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("objectiveRecap", "Objective Recap", "container");

    public string? CustomCss { get; set; }

    /// <summary>
    /// The "50%" and "-50%" values follow the common pattern for centering an absolute box on one
    /// axis: offset by half the parent, then translate back by half of the box's own 46rem width.
    /// </summary>
    public ContainerStyleV2 Container { get; set; } = StyleElementDefaultsV2.Container(
        layout: new LayoutStyleV2("flex", "column", null, null, "0.5rem", null, null, null, null, "0.75rem"),
        sizing: new SizingStyleV2("46rem", "", "", "auto"),
        positionTransform: new PositionTransformStyleV2("absolute", "", "", "0px", "50%", "", "-50%"),
        colors: new ColorStyleV2("#07101AF2"),
        border: new BorderStyleV2(new ColorStyleV2("#FFFFFF24"), "1px", "solid", "0.25rem"));

    /// <summary>
    /// The 3rem first track matches the 3rem ObjectivePortrait, which leaves 1fr for the name and
    /// total damage.
    /// </summary>
    public ContainerElementStyleV2 Header { get; set; } = Box("header", "Objective Header", "grid", "3rem 1fr", "0.75rem");

    public ImageElementStyleV2 ObjectivePortrait { get; set; } = Image("header.portrait", "Objective Portrait", "3rem");

    public TextElementStyleV2 ObjectiveName { get; set; } = Text("header.name", "Objective Name", "#FFFFFF", "800", "1rem");

    public TextElementStyleV2 TotalDamage { get; set; } = Text("header.totalDamage", "Total Damage", "#AEBBCD", "600", "0.75rem");

    /// <summary>
    /// Five equal columns; minmax(0, 1fr) lets each track shrink below its content's width, so wide
    /// card content does not make one column larger than the rest.
    /// </summary>
    public ContainerElementStyleV2 Timeline { get; set; } = Box("timeline", "Damage Timeline", "grid", "repeat(5, minmax(0, 1fr))", "0.5rem");

    /// <summary>
    /// The only Box call that passes "column", so the card's contents stack vertically while every
    /// other box uses the default "row".
    /// </summary>
    public ContainerElementStyleV2 DamageCard { get; set; } = Box("timeline.card", "Damage Event Card", "flex", "", "0.25rem", "column");

    public ContainerElementStyleV2 CardIcons { get; set; } = Box("timeline.card.icons", "Source and Spell Icons", "flex", "", "0.25rem");

    public ImageElementStyleV2 SourceIcon { get; set; } = Image("timeline.card.source", "Damage Source", "2rem");

    public ImageElementStyleV2 SpellIcon { get; set; } = Image("timeline.card.spell", "Spell Icon", "2rem");

    public TextElementStyleV2 DamageValue { get; set; } = Text("timeline.card.damage", "Damage Value", "#FFFFFF", "800", "1.25rem", "center");

    public TextElementStyleV2 DamageType { get; set; } = Text("timeline.card.type", "Damage Type", "#AEBBCD", "700", "0.625rem", "center");

    public TextElementStyleV2 EventTime { get; set; } = Text("timeline.card.time", "Time Before Objective", "#D9E1EA", "600", "0.6875rem", "center");

    /// <summary>
    /// The same 2.5rem/1fr/auto tracks as in ObjectiveDamagePerTeamV2, with the 2.5rem matching
    /// JunglerPortrait.
    /// </summary>
    public ContainerElementStyleV2 SmiteSummary { get; set; } = Box("smite", "Smite Summary", "grid", "2.5rem 1fr auto", "0.75rem");

    public ImageElementStyleV2 JunglerPortrait { get; set; } = Image("smite.jungler", "Jungler Portrait", "2.5rem");

    public TextElementStyleV2 SmiteResult { get; set; } = Text("smite.result", "Smite Result", "#FFFFFF", "800", "0.75rem");

    public TextElementStyleV2 ReactionTime { get; set; } = Text("smite.reaction", "Reaction Time", "#F6C85F", "800", "1.125rem", "right");

    public Version FileVersion { get; set; } = new(1, 0);

    public void UpdateFileVersion(Version previous) { }

    /// <summary>
    /// Like the Box in ObjectiveDamagePerTeamV2 but with a direction parameter that defaults to
    /// "row"; "timeline.card.icons" becomes the node id "objectiveRecap.timeline.card.icons".
    /// </summary>
    private static ContainerElementStyleV2 Box(string id, string label, string layout, string? columns, string? gap, string direction = "row")
        => StyleElementDefaultsV2.ContainerElement(
            StyleElementDefaultsV2.Node($"objectiveRecap.{id}", label),
            StyleElementDefaultsV2.Container(
                new LayoutStyleV2(layout, direction, columns, null, gap, null, null, null, "center", "0.5rem"),
                colors: new ColorStyleV2("#FFFFFF0A"),
                border: new BorderStyleV2(new ColorStyleV2("#FFFFFF18"), "1px", "solid", "0.1875rem")));

    /// <summary>
    /// Adds a child text node, e.g. "smite.reaction" gives "objectiveRecap.smite.reaction.text"
    /// labeled "Reaction Time Text"; line height is fixed at "1".
    /// </summary>
    private static TextElementStyleV2 Text(string id, string label, string color, string weight, string size, string alignment = "left")
        => StyleElementDefaultsV2.TextElement(
            StyleElementDefaultsV2.Node($"objectiveRecap.{id}", label),
            StyleElementDefaultsV2.Text(
                StyleElementDefaultsV2.Node($"objectiveRecap.{id}.text", $"{label} Text", "text"),
                color: new ColorStyleV2(color),
                fontWeight: weight,
                fontSize: size,
                textAlign: alignment,
                lineHeight: "1"));

    /// <summary>
    /// Unlike the Image helper in ObjectiveDamagePerTeamV2, this passes a third container with a
    /// 1px "#FFFFFF30" border, which gives every portrait and icon here a frame; the size fills
    /// both the first and last sizing slots, e.g. "2rem" for each icon.
    /// </summary>
    private static ImageElementStyleV2 Image(string id, string label, string size)
        => StyleElementDefaultsV2.ImageElement(
            StyleElementDefaultsV2.Node($"objectiveRecap.{id}", label),
            StyleElementDefaultsV2.Image(
                StyleElementDefaultsV2.Node($"objectiveRecap.{id}.image", $"{label} Image", "image"),
                sizing: new SizingStyleV2(size, "", "", size),
                fit: "cover",
                position: "center"),
            StyleElementDefaultsV2.Container(border: new BorderStyleV2(new ColorStyleV2("#FFFFFF30"), "1px", "solid", "0.1875rem")));
}
