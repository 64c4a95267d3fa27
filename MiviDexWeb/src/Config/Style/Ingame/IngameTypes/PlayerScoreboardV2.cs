/*
 * Declares the default look of the in-game player scoreboard as a raw style variant for the
 * editor. Each property starts from a private static factory, so a fresh instance already holds a
 * full style tree. Node ids are built as dotted paths under "playerScoreboard", such as
 * "playerScoreboard.bluePlayer.portrait.image". Blue and red player cards come from the same
 * factory and differ only in id, label and alignment. The gold comparison and item types are
 * declared at the end of the file.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "PlayerScoreboardV2", Category = "Global", Format = StyleVariantFormat.Raw)]
[StyleEditorV2("Player Scoreboard", new[] { "PlayerScoreboard" }, ReleaseReady = true)]
[ConfigFileVersion("1.0")]
public class PlayerScoreboardV2 : IStyleVariant
{
    // CSS var() fallback: the side variable is used when it is defined, otherwise the team colour
    // variable. These two accents become the leading colours of the gold comparison.
    private const string BlueAccent = "var(--lb-side-blue, var(--lb-overlay-team-blue))";
    private const string RedAccent = "var(--lb-side-red, var(--lb-overlay-team-red))";

    public string CustomCss { get; set; }

    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("playerScoreboard", "Player Scoreboard", "container");
    public ContainerStyleV2 Container { get; set; } = DefaultContainer();
    // Blue is laid out with "right" alignment and red with "left", so the two cards mirror each
    // other around the gold comparison that sits between them in property order.
    public ScoreboardPlayerCardStyleV2 BluePlayer { get; set; } = Player("bluePlayer", "Blue Player", "right");
    public PlayerScoreboardGoldStyleV2 GoldComparison { get; set; } = GoldComparisonDefaults();
    public ScoreboardPlayerCardStyleV2 RedPlayer { get; set; } = Player("redPlayer", "Red Player", "left");
    public PlayerScoreboardItemStyleV2 Item { get; set; } = ItemDefaults();
    public TextElementStyleV2 Kda { get; set; } = Text("playerScoreboard.kda", "KDA", "var(--lb-overlay-text-primary)", "500", "1rem", "center", lineHeight: "1", letterSpacing: "-0.03em");
    public TextElementStyleV2 CreepScore { get; set; } = Text("playerScoreboard.cs", "Creep Score", "var(--lb-overlay-text-secondary)", "700", "0.74rem", "center", lineHeight: "1", letterSpacing: "-0.01em");
    public TextElementStyleV2 Respawn { get; set; } = Text("playerScoreboard.respawn", "Respawn Timer", "var(--lb-overlay-negative)", "800", "1.05rem", "center", lineHeight: "1", letterSpacing: "-0.03em");
    public Version FileVersion { get; set; } = new(1, 0);

    // Leaves every property unchanged whatever the previous version was.
    public void UpdateFileVersion(Version previous)
    {
    }

    private static ContainerStyleV2 DefaultContainer()
    {
        // The first direction uses the enter easing and the slow duration, and the second uses the
        // exit easing and the normal duration. Both slide downward.
        var animation = new AnimationStyleV2(
            new AnimationDirectionStyleV2(enabled: true, type: "slide", direction: "down", duration: "var(--lb-duration-slow)", delay: "0s", easing: "var(--lb-easing-enter)", distance: "2rem", opacity: "0.001"),
            new AnimationDirectionStyleV2(enabled: true, type: "slide", direction: "down", duration: "var(--lb-duration-normal)", delay: "0s", easing: "var(--lb-easing-exit)", distance: "1.25rem", opacity: "0.001"));
        return StyleElementDefaultsV2.Container(
            layout: new LayoutStyleV2(display: "flex", direction: "column", gap: "2px"),
            sizing: new SizingStyleV2(width: "43vw", height: "23.2vh"),
            positionTransform: new PositionTransformStyleV2(position: "absolute", bottom: "0px", left: "50%", translateX: "-50%"),
            background: new ColorStyleV2("var(--lb-overlay-surface-strong)"),
            border: new BorderStyleV2(new ColorStyleV2("var(--lb-overlay-border-strong)"), "1px 1px 0px", "solid", "var(--lb-overlay-radius-top)"),
            shadow: new ShadowStyleV2(enabled: true, color: new ColorStyleV2("#000000A3"), horizontal: "0", vertical: "-0.25rem", blur: "1.5rem"),
            animation: animation);
    }

    private static ScoreboardPlayerCardStyleV2 Player(string id, string label, string alignment)
    {
        // For "right" the grid is flexible name column, 3.2rem, then the 3.1rem portrait. Any
        // other value mirrors it with the portrait first. The 3.1rem and 3.2rem widths match the
        // portrait container and the gold comparison width.
        string columns = alignment == "right" ? "minmax(0, 1fr) 3.2rem 3.1rem" : "3.1rem 3.2rem minmax(0, 1fr)";
        return new ScoreboardPlayerCardStyleV2(
            StyleElementDefaultsV2.Node($"playerScoreboard.{id}", label),
            StyleElementDefaultsV2.Container(
                new LayoutStyleV2(display: "grid", gridTemplateColumns: columns, columnGap: "2px", align: "stretch"),
                background: new ColorStyleV2("var(--lb-overlay-surface-base)"),
                border: new BorderStyleV2(new ColorStyleV2("transparent"), "0px")),
            StyleElementDefaultsV2.ImageElement(
                StyleElementDefaultsV2.Node($"playerScoreboard.{id}.portrait", "Champion Portrait"),
                StyleElementDefaultsV2.Image(StyleElementDefaultsV2.Node($"playerScoreboard.{id}.portrait.image", "Portrait Image", "image"), new SizingStyleV2(width: "100%", height: "100%"), objectFit: "cover", objectPosition: "center"),
                StyleElementDefaultsV2.Container(sizing: new SizingStyleV2(width: "3.1rem", height: "100%"), background: new ColorStyleV2("var(--lb-overlay-surface-raised)"))),
            Text($"playerScoreboard.{id}.name", "Player Name", "var(--lb-overlay-text-primary)", "700", "0.76rem", alignment),
            Text($"playerScoreboard.{id}.stats", "Shutdown Gold", "var(--lb-overlay-highlight)", "750", "0.6rem", alignment, lineHeight: "1", letterSpacing: "-0.01em", backdrop: ShutdownBackdrop()));
    }

    private static ContainerStyleV2 ShutdownBackdrop()
    {
        // All four offsets set, plus left 50% and translateX -50%, centre the backdrop over the
        // stats text. zIndex 2 places it above siblings that have a lower stacking order.
        return StyleElementDefaultsV2.Container(
            new LayoutStyleV2(display: "flex", justify: "center", align: "center", margin: "0px 0.15rem"),
            new SizingStyleV2(width: "100%"),
            new PositionTransformStyleV2(position: "absolute", top: "0px", right: "0px", bottom: "0px", left: "50%", zIndex: "2", translateX: "-50%"));
    }

    private static PlayerScoreboardGoldStyleV2 GoldComparisonDefaults() => new(
        StyleElementDefaultsV2.Node("playerScoreboard.gold", "Lane Gold Difference"),
        StyleElementDefaultsV2.Container(
            new LayoutStyleV2(display: "flex", justify: "center", align: "center"),
            new SizingStyleV2(width: "3.2rem", height: "100%"),
            background: new ColorStyleV2("var(--lb-overlay-surface-base)"),
            border: new BorderStyleV2(new ColorStyleV2("var(--lb-overlay-team-neutral)"), "0 0 2px")),
        Text("playerScoreboard.gold.value", "Gold Difference", "var(--lb-overlay-text-primary)", "800", "0.82rem", "center", lineHeight: "1", letterSpacing: "-0.03em"),
        new ColorStyleV2(BlueAccent), new ColorStyleV2(RedAccent), new ColorStyleV2("var(--lb-overlay-team-neutral)"), 400);

    private static PlayerScoreboardItemStyleV2 ItemDefaults() => new(
        StyleElementDefaultsV2.Node("playerScoreboard.item", "Item Slot"),
        StyleElementDefaultsV2.Container(sizing: new SizingStyleV2(width: "1.9rem", height: "1.9rem"), background: new ColorStyleV2("var(--lb-overlay-surface-raised)"), border: new BorderStyleV2(new ColorStyleV2("var(--lb-overlay-border-subtle)"), "1px", "solid", "var(--lb-radius-xs)"), shadow: new ShadowStyleV2(true, new ColorStyleV2("#00000059"), blur: "0", spread: "1px", inset: true)),
        StyleElementDefaultsV2.Image(StyleElementDefaultsV2.Node("playerScoreboard.item.image", "Item Image", "image"), new SizingStyleV2(width: "1.9rem", height: "1.9rem"), "cover", "center"));

    // Builds a labelled text element that wraps an inner text style. For id "playerScoreboard.kda"
    // and label "KDA", the inner node becomes "playerScoreboard.kda.text" labelled "KDA Text". The
    // font is always the global font variable. The optional backdrop is passed through and is null
    // unless supplied.
    private static TextElementStyleV2 Text(string id, string label, string color, string weight, string size, string alignment, string lineHeight = "normal", string letterSpacing = "", ContainerStyleV2 backdrop = null)
    {
        var text = StyleElementDefaultsV2.Text(StyleElementDefaultsV2.Node($"{id}.text", $"{label} Text", "text"), new ColorStyleV2(color), "var(--lb-global-font)", weight, size, alignment, lineHeight);
        // Letter spacing is assigned after construction and defaults to an empty string when the
        // caller gives none.
        text.LetterSpacing = letterSpacing;
        return StyleElementDefaultsV2.TextElement(StyleElementDefaultsV2.Node(id, label), text, backdrop);
    }
}

/// <summary>
/// Holds the gold difference display: its container and value text, one colour for each leading
/// side, a neutral colour, and an integer threshold that is stored as given.
/// </summary>
public class PlayerScoreboardGoldStyleV2(StyleNodeMeta node, ContainerStyleV2 container, TextElementStyleV2 value, ColorStyleV2 blueLeading, ColorStyleV2 redLeading, ColorStyleV2 neutral, int neutralThreshold)
{
    [JsonPropertyName("_node")] public StyleNodeMeta Node { get; set; } = node;
    public ContainerStyleV2 Container { get; set; } = container;
    public TextElementStyleV2 Value { get; set; } = value;
    public ColorStyleV2 BlueLeading { get; set; } = blueLeading;
    public ColorStyleV2 RedLeading { get; set; } = redLeading;
    public ColorStyleV2 Neutral { get; set; } = neutral;
    public int NeutralThreshold { get; set; } = neutralThreshold;
}

public class PlayerScoreboardItemStyleV2(StyleNodeMeta node, ContainerStyleV2 container, ImageStyleV2 image) : ImageElementStyleV2(node, container, image)
{
    /// <summary>
    /// Every instance gets the same default value text with fixed ids, whatever node was passed to
    /// the constructor.
    /// </summary>
    public TextElementStyleV2 Value { get; set; } = DefaultValue();

    private static TextElementStyleV2 DefaultValue()
    {
        return StyleElementDefaultsV2.TextElement(
            StyleElementDefaultsV2.Node("playerScoreboard.item.value", "Item Value"),
            StyleElementDefaultsV2.Text(StyleElementDefaultsV2.Node("playerScoreboard.item.value.text", "Item Value Text", "text"), new ColorStyleV2("var(--lb-overlay-text-secondary)"), "var(--lb-global-font)", "700", "0.72rem", "center", "1"));
    }
}
