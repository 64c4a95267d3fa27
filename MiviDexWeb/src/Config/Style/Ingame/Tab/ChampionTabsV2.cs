/*
 * Defines the default in-game champion tab style: a root object holding one side configuration per
 * team, each built by a shared factory that mirrors layout, borders, corners and slide direction
 * for the left or right screen edge. CreateSide assembles node metadata and element styles through
 * StyleElementDefaultsV2, with small helpers for text elements, the name label container and
 * absolutely positioned text over the portrait. ChampionTabSideStyleV2 and
 * ChampionTabLevelUpStyleV2 are plain property holders filled through their constructors.
 * UpdateFileVersion has an empty body, so no migration runs from a previous version.
 */
using System;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.Tab;

[StyleEditorV2("Champion Tabs", new[] { "ChampionTabs" }, ReleaseReady = true)]
[StyleVariant(OutDir = "ingame", TypeIdentifier = "ChampionTabsV2", Category = "Global", Format = default)]
[ConfigFileVersion("1.0")]
public class ChampionTabsV2 : IStyleVariant
{
    // Serialized under the JSON key "_node" instead of "Node"; the side and level-up classes use
    // the same key for their metadata.
    [System.Text.Json.Serialization.JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("championTabs", "Champion Tabs");
    // Blue team is built for the left edge and red team for the right; the accent CSS variable
    // colors both the card border and the level-up background.
    public ChampionTabSideStyleV2 BlueTeam { get; set; } = CreateSide("blueTeam", "Blue Team", "left", "var(--lb-side-blue)");
    public ChampionTabSideStyleV2 RedTeam { get; set; } = CreateSide("redTeam", "Red Team", "right", "var(--lb-side-red)");
    public string? CustomCss { get; set; }

    // Defaults to 1.0, the same value given in the ConfigFileVersion attribute.
    public Version FileVersion { get; set; } = new(1, 0);

    public void UpdateFileVersion(Version previous) { }

    // Only the exact string "left" selects the left layout; any other edge value, including a
    // typo, yields the right-side layout. The id prefixes every node id, e.g. "blueTeam" gives
    // "championTabs.blueTeam.player.portrait".
    private static ChampionTabSideStyleV2 CreateSide(string id, string label, string edge, string accent)
    {
        var point = edge == "left" ? "left:0" : "right:0";
        // The 1fr column sits at the screen edge in both cases: left gives "1fr 2fr", right gives
        // "2fr 1fr".
        var columns = edge == "left" ? "1fr 2fr" : "2fr 1fr";
        // Border widths use CSS top-right-bottom-left order, so only the border on the screen-edge
        // side gets the team edge width.
        var border = edge == "left" ? "0 0 0 var(--lb-overlay-team-edge-width)" : "0 var(--lb-overlay-team-edge-width) 0 0";
        // Corner order is top-left, top-right, bottom-right, bottom-left, so the rounded corners
        // are those facing away from the screen edge.
        var radius = edge == "left" ? "0 var(--lb-radius-xs) var(--lb-radius-xs) 0" : "var(--lb-radius-xs) 0 0 var(--lb-radius-xs)";
        var direction = edge == "left" ? "left" : "right";
        // Entry and exit both slide in the edge direction; entry uses the slow duration, enter
        // easing and 1.5rem, exit the normal duration, exit easing and 1rem.
        var entry = new AnimationStyleV2(new AnimationDirectionStyleV2(true, "slide", direction, "var(--lb-duration-slow)", "0s", "var(--lb-easing-enter)", "1.5rem", "", "", "0.001"), new AnimationDirectionStyleV2(true, "slide", direction, "var(--lb-duration-normal)", "0s", "var(--lb-easing-exit)", "1rem", "", "", "0.001"));
        var stackId = $"championTabs.{id}.stack";
        var cardId = $"championTabs.{id}.player";
        // Arguments follow the ChampionTabSideStyleV2 constructor order: the seven trailing colors
        // become Health, Mana, Experience, Energy, Rage, ObjectiveGlow and RespawnColor, and point
        // fills Edge. The player stack gets a 0px offset only on its own edge and aligns items to
        // that edge.
        return new ChampionTabSideStyleV2(
            StyleElementDefaultsV2.Node($"championTabs.{id}", label),
            StyleElementDefaultsV2.ContainerElement(StyleElementDefaultsV2.Node(stackId, "Player Stack"), StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", "column", null, null, "var(--lb-space-4)", null, null, null, edge == "left" ? "flex-start" : "flex-end"), position: new PositionTransformStyleV2("absolute", "8rem", edge == "right" ? "0px" : null, left: edge == "left" ? "0px" : null), animation: entry)),
            new ScoreboardPlayerCardStyleV2(
                StyleElementDefaultsV2.Node(cardId, "Player Card"),
                StyleElementDefaultsV2.Container(new LayoutStyleV2("grid", gridTemplateColumns: columns, gridTemplateRows: "repeat(3, minmax(0, 1fr))"), new SizingStyleV2("4.5rem", height: "4.5rem"), color: new ColorStyleV2("var(--lb-overlay-surface-base)"), border: new BorderStyleV2(new ColorStyleV2(accent), border, "solid", radius), shadow: new ShadowStyleV2(true, new ColorStyleV2("#0000008C"), "0", "0.125rem", "0.5rem", "0", false)),
                StyleElementDefaultsV2.ImageElement(StyleElementDefaultsV2.Node($"{cardId}.portrait", "Champion Portrait", type: "image"), StyleElementDefaultsV2.Image(StyleElementDefaultsV2.Node($"{cardId}.portrait.image", "Portrait Image", type: "image"), new SizingStyleV2("100%", height: "100%"), "cover", "center")),
                Text($"{cardId}.name", "Player Name", "var(--lb-overlay-text-primary)", "700", "var(--lb-font-size-xs)", edge, LabelContainer(edge)),
                Text($"{cardId}.level", "Level / Respawn", "var(--lb-overlay-text-primary)", "700", "var(--lb-font-size-sm)", edge, PortraitTextContainer(edge, false))),
            StyleElementDefaultsV2.ContainerElement(StyleElementDefaultsV2.Node($"championTabs.{id}.abilities", "Abilities"), StyleElementDefaultsV2.Container(new LayoutStyleV2("grid", null, null, "repeat(3, minmax(0, 1fr))", "1px", null, null, null, null, "1px"), new SizingStyleV2("100%", height: "100%"), color: new ColorStyleV2("var(--lb-overlay-surface-strong)"), border: new BorderStyleV2(new ColorStyleV2("transparent"), "0px", "solid", "var(--lb-radius-xs)"))),
            StyleElementDefaultsV2.ContainerElement(StyleElementDefaultsV2.Node($"championTabs.{id}.status", "Health, Resource and XP"), StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", "column", null, null, "1px"), new SizingStyleV2("100%", height: "100%"))),
            Text($"championTabs.{id}.stacks", "Champion Stacks", "var(--lb-overlay-text-primary)", "700", "var(--lb-font-size-xs)", edge, PortraitTextContainer(edge, true)),
            new ChampionTabLevelUpStyleV2(StyleElementDefaultsV2.Node($"championTabs.{id}.levelUp", "Level-up Notification"), true, 2200, new ColorStyleV2(accent), StyleElementDefaultsV2.Text(StyleElementDefaultsV2.Node($"championTabs.{id}.levelUp.text", "Level-up Text", type: "text"), new ColorStyleV2("var(--lb-overlay-text-primary)"), fontWeight: "700", fontSize: "var(--lb-font-size-xl)")),
            new ColorStyleV2("var(--lb-overlay-positive)"), new ColorStyleV2("#1D4ED8"), new ColorStyleV2("var(--lb-overlay-brand-primary)"), new ColorStyleV2("#D6DB29"), new ColorStyleV2("var(--lb-overlay-negative)"), new ColorStyleV2("var(--lb-overlay-info)"), new ColorStyleV2("var(--lb-overlay-negative)"), point);
    }

    // Aligns the name to the team's edge (flex-start for left, flex-end otherwise), centers it on
    // the cross axis and gives it z-index 2 inside a relative container.
    private static ContainerStyleV2 LabelContainer(string edge) => StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", null, null, null, null, null, null, edge == "left" ? "flex-start" : "flex-end", "center"), new SizingStyleV2("", "", "12rem"), new PositionTransformStyleV2("relative", zIndex: "2"));
    // Offsets text by calc(33.333% + var(--lb-space-1)) from the edge side, which clears the 1fr
    // column, a third of the card. With top true it is pinned at 0px (champion stacks); with false
    // it gets a 33.333% offset instead (level/respawn).
    private static ContainerStyleV2 PortraitTextContainer(string edge, bool top) => StyleElementDefaultsV2.Container(positionTransform: new PositionTransformStyleV2("absolute", top ? "0px" : null, edge == "right" ? "calc(33.333% + var(--lb-space-1))" : null, top ? null : "33.333%", edge == "left" ? "calc(33.333% + var(--lb-space-1))" : null, "2"));

    // The text node id is the element id plus ".text", e.g.
    // "championTabs.redTeam.player.name.text". CreateSide passes the raw edge string as alignment,
    // so text aligns "left" or "right".
    private static TextElementStyleV2 Text(string id, string label, string color, string weight, string size, string alignment, ContainerStyleV2? container = null) => StyleElementDefaultsV2.TextElement(
        StyleElementDefaultsV2.Node(id, label),
        StyleElementDefaultsV2.Text(StyleElementDefaultsV2.Node($"{id}.text", $"{label} Text", type: "text"), new ColorStyleV2(color), fontWeight: weight, fontSize: size, textAlign: alignment),
        container);
}

/// <summary>
/// Per-team tab configuration.
/// </summary>
public class ChampionTabSideStyleV2
{
    /// <summary>
    /// Assigns every argument as given, with no null checks.
    /// </summary>
    public ChampionTabSideStyleV2(StyleNodeMeta node, ContainerElementStyleV2 stack, ScoreboardPlayerCardStyleV2 player, ContainerElementStyleV2 abilities, ContainerElementStyleV2 statusBars, TextElementStyleV2 stacks, ChampionTabLevelUpStyleV2 levelUp, ColorStyleV2 health, ColorStyleV2 mana, ColorStyleV2 experience, ColorStyleV2 energy, ColorStyleV2 rage, ColorStyleV2 objectiveGlow, ColorStyleV2 respawnColor, string edge) {
        Node = node; Stack = stack; Player = player; Abilities = abilities; StatusBars = statusBars; Stacks = stacks; LevelUp = levelUp; Health = health; Mana = mana; Experience = experience; Energy = energy; Rage = rage; ObjectiveGlow = objectiveGlow; RespawnColor = respawnColor; Edge = edge;
    }
    [System.Text.Json.Serialization.JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; }
    public ContainerElementStyleV2 Stack { get; set; }
    public ScoreboardPlayerCardStyleV2 Player { get; set; }
    public ContainerElementStyleV2 Abilities { get; set; }
    public ContainerElementStyleV2 StatusBars { get; set; }
    public TextElementStyleV2 Stacks { get; set; }
    public ChampionTabLevelUpStyleV2 LevelUp { get; set; }
    public ColorStyleV2 Health { get; set; }
    public ColorStyleV2 Mana { get; set; }
    public ColorStyleV2 Experience { get; set; }
    public ColorStyleV2 Energy { get; set; }
    public ColorStyleV2 Rage { get; set; }
    public ColorStyleV2 ObjectiveGlow { get; set; }
    public ColorStyleV2 RespawnColor { get; set; }
    /// <summary>
    /// CreateSide stores the CSS fragment "left:0" or "right:0" here, not the bare edge name.
    /// </summary>
    public string Edge { get; set; }
}

public class ChampionTabLevelUpStyleV2
{
    /// <summary>
    /// Values are stored unchecked; CreateSide passes true and a duration of 2200.
    /// </summary>
    public ChampionTabLevelUpStyleV2(StyleNodeMeta node, bool showOnlyMajorLevelUps, int animationDuration, ColorStyleV2 background, TextStyleV2 text) { Node = node; ShowOnlyMajorLevelUps = showOnlyMajorLevelUps; AnimationDuration = animationDuration; Background = background; Text = text; }
    [System.Text.Json.Serialization.JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; }
    public bool ShowOnlyMajorLevelUps { get; set; }
    /// <summary>
    /// An int here, whereas the older TabLevelUpStyle keeps its duration as a float.
    /// </summary>
    public int AnimationDuration { get; set; }
    public ColorStyleV2 Background { get; set; }
    public TextStyleV2 Text { get; set; }
}
