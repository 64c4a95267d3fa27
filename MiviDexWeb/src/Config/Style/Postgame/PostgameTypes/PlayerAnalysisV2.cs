/*
 * Builds the default style tree for a full-screen player analysis graphic and registers it as a
 * style variant through the class attributes. Each top-level property initializer calls a static
 * factory, and each factory calls the factories below it: identity leads to portrait and text, and
 * content leads to loadout (runes, items) and statistics (title, row). The Box, Text and Icon
 * helpers wrap StyleElementDefaultsV2 calls, so every leaf gets a node id, a label and its styling
 * in one line. The classes after PlayerAnalysisV2 hold those children as settable properties.
 * Their primary constructors pass the node and container on to ContainerElementStyleV2.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using NordeTecIPC.LeagueBroadcast.Commands;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Config.Style.Postgame.PostgameTypes;

/// <summary>
/// Default style for the full-screen player analysis graphic, with a left identity column and a
/// right loadout and statistics column. Every default is built fresh per instance, so edits to one
/// loaded style never leak into another.
/// </summary>
[StyleVariant(
    OutDir = "postgame",
    MinimumFeature = Feature.NONE,
    TypeIdentifier = "PlayerAnalysisV2",
    Category = "Fullscreen",
    Format = StyleVariantFormat.Widget,
    Uri = "/analysis/player/items_and_runes/")]
[StyleEditorV2("Player Analysis", new[] { "ChampionStats" }, ReleaseReady = true)]
[ConfigFileVersion("1.1")]
public class PlayerAnalysisV2 : IStyleVariant
{
    // Shared by the rune path, keystone, rune and item icons, so changing it resizes all four
    // together and keeps the rune and item rows aligned.
    const string IconSize = "3.5rem";

    // The serialized key is "_node", not "Node". Renaming it would leave this metadata unread in
    // existing settings files.
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("playerAnalysis", "Player Analysis");

    // The two grid columns add up to 100% of the viewport width. The identity panel gets 42% and
    // the analysis content gets the remaining 58%.
    public ContainerStyleV2 Container { get; set; } = StyleElementDefaultsV2.Container(
        new LayoutStyleV2("grid", GridTemplateColumns: "42% 58%"),
        new SizingStyleV2("100vw", Height: "100vh"),
        new PositionTransformStyleV2("relative"),
        new ColorStyleV2("#05090FF7"));
    // Built by CreateIdentity, which itself calls CreatePortrait and CreateIdentityText, so the
    // whole identity subtree comes from this one call.
    public PlayerAnalysisIdentityStyleV2 Identity { get; set; } = CreateIdentity();
    // Built by CreateContent, which in turn calls CreateLoadout (runes and items) and
    // CreateStatistics (title and row).
    public PlayerAnalysisContentStyleV2 Content { get; set; } = CreateContent();
    // No initializer, so this stays null until a settings file or editor sets it, unlike the
    // template strings below.
    public string CustomCss { get; set; }
    // Each default template is only its placeholder, so the raw name is shown until an operator
    // adds text around it.
    public string PlayerNameTemplate { get; set; } = "{{playerName}}";
    public string ChampionNameTemplate { get; set; } = "{{championName}}";
    public string TeamNameTemplate { get; set; } = "{{teamName}}";
    public bool UseTeamColors { get; set; } = true;
    // The statistics style defines a single Row template rather than a row per statistic, so this
    // count is the only place the default of five appears.
    public int DefaultMaximumStatistics { get; set; } = 5;
    // Keep this in step with the ConfigFileVersion attribute above. Both currently say 1.1.
    public Version FileVersion { get; set; } = new(1, 1);

    public void UpdateFileVersion(Version? previous)
    {
    }

    // Node ids are dotted paths that mirror the nesting, for example
    // "playerAnalysis.identity.portrait". A child's id must keep its parent's prefix and stay
    // unique.
    static PlayerAnalysisIdentityStyleV2 CreateIdentity() => new(
        StyleElementDefaultsV2.Node("playerAnalysis.identity", "Player Identity"),
        StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", "column"), new SizingStyleV2("100%", Height: "100%"), new PositionTransformStyleV2("relative"), new ColorStyleV2("#07101A")),
        CreatePortrait(),
        CreateIdentityText());

    // The container's flex-end justification and 3rem padding push any portrait content to the
    // bottom edge. The scrim gradient runs top to bottom from alpha 0x05 (about 2%) at 20% to
    // alpha 0xF5 (about 96%) at 88%, darkening the lower part of the image. The image uses
    // "cover", unlike the icons' "contain", so it fills the whole box and may be cropped.
    static PlayerAnalysisPortraitStyleV2 CreatePortrait() => new(
        StyleElementDefaultsV2.Node("playerAnalysis.identity.portrait", "Champion Portrait"),
        StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", "column", JustifyContent: "flex-end", Padding: "3rem"), new SizingStyleV2("100%", Height: "100%"), new PositionTransformStyleV2("relative")),
        Box("playerAnalysis.identity.portrait.scrim", "Portrait Scrim", new LayoutStyleV2(""), new ColorStyleV2("linear-gradient(180deg, #05090F05 20%, #05090FF5 88%)"), new SizingStyleV2("100%", Height: "100%"), new PositionTransformStyleV2("absolute", "0", "", "", "0", "1")),
        StyleElementDefaultsV2.Image(StyleElementDefaultsV2.Node("playerAnalysis.identity.portrait.image", "Image", "image"), new SizingStyleV2("100%", Height: "100%"), "cover"));

    // Font sizes step down from 4.5rem to 1.4rem to 0.9rem, so the player name dominates. The
    // champion name uses the same gold #D5B35B that tints the item timeline divider.
    static PlayerAnalysisIdentityTextStyleV2 CreateIdentityText() => new(
        StyleElementDefaultsV2.Node("playerAnalysis.identity.text", "Text"),
        StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", "column", gap: "1rem"), positionTransform: new PositionTransformStyleV2("relative", "", "", "", "", "2")),
        Text("playerAnalysis.identity.text.player", "Player Name", "#FFFFFF", "900", "4.5rem"),
        Text("playerAnalysis.identity.text.champion", "Champion Name", "#D5B35B", "700", "1.4rem"),
        Text("playerAnalysis.identity.text.team", "Team Name", "#AEBBCB", "700", "0.9rem"));

    // MinHeight "0" lets this flex column shrink below its content's natural height instead of
    // overflowing the 100vh container. Its 3rem padding matches the portrait's padding.
    static PlayerAnalysisContentStyleV2 CreateContent() => new(
        StyleElementDefaultsV2.Node("playerAnalysis.content", "Analysis Content"),
        StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", "column", Gap: "1.25rem", Padding: "3rem"), new SizingStyleV2(Height: "100%", MinHeight: "0"), Color: new ColorStyleV2("#0B111AEF")),
        CreateLoadout(),
        CreateStatistics());

    // The two fractions total 2fr, so after the 1.25rem gap the first column gets 1.2 / 2.0 = 60%
    // of the remaining width and the second gets 40%.
    static PlayerAnalysisLoadoutStyleV2 CreateLoadout() => new(
        StyleElementDefaultsV2.Node("playerAnalysis.content.loadout", "Loadout"),
        StyleElementDefaultsV2.Container(new LayoutStyleV2("grid", GridTemplateColumns: "1.2fr 0.8fr", Gap: "1.25rem"), new SizingStyleV2(MinHeight: "0")),
        CreateRunes(),
        CreateItems());

    // This container and title match the items panel exactly: 1.25rem padding, #111A25 background,
    // #FFFFFF18 border and 0.85rem centered title. Change both together to keep the two cards
    // alike.
    static PlayerAnalysisRunesStyleV2 CreateRunes() => new(
        StyleElementDefaultsV2.Node("playerAnalysis.content.loadout.runes", "Runes"),
        StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", "column", Gap: "1rem", Padding: "1.25rem"), new SizingStyleV2(MinHeight: "0"), Color: new ColorStyleV2("#111A25"), Border: new BorderStyleV2(new ColorStyleV2("#FFFFFF18"))),
        Text("playerAnalysis.content.loadout.runes.title", "Runes Title", "#FFFFFF", "900", "0.85rem", "center"),
        CreateRunePaths());

    // Two equal columns. The path, keystone and rune icons share IconSize, and the divider is a
    // 1px by 1rem line between them in a faint white.
    static PlayerAnalysisRunePathsStyleV2 CreateRunePaths() => new(
        StyleElementDefaultsV2.Node("playerAnalysis.content.loadout.runes.paths", "Rune Paths"),
        StyleElementDefaultsV2.Container(new LayoutStyleV2("grid", GridTemplateColumns: "1fr 1fr", Gap: "1.5rem"), new SizingStyleV2(MinHeight: "0")),
        Icon("playerAnalysis.content.loadout.runes.paths.path", "Path", IconSize),
        Icon("playerAnalysis.content.loadout.runes.paths.keystone", "Keystone", IconSize),
        Icon("playerAnalysis.content.loadout.runes.paths.rune", "Rune", IconSize),
        Text("playerAnalysis.content.loadout.runes.paths.name", "Rune Name", "#DCE4ED", "600", "0.62rem", "center"),
        Box("playerAnalysis.content.loadout.runes.paths.divider", "Rune Divider", new LayoutStyleV2(""), new ColorStyleV2("#FFFFFF22"), new SizingStyleV2("1px", Height: "1rem")));

    // A twin of the runes card built by CreateRunes. Only the ids, labels and the child subtree
    // differ.
    static PlayerAnalysisItemsStyleV2 CreateItems() => new(
        StyleElementDefaultsV2.Node("playerAnalysis.content.loadout.items", "Items"),
        StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", "column", Gap: "1rem", Padding: "1.25rem"), new SizingStyleV2(MinHeight: "0"), Color: new ColorStyleV2("#111A25"), Border: new BorderStyleV2(new ColorStyleV2("#FFFFFF18"))),
        Text("playerAnalysis.content.loadout.items.title", "Items Title", "#FFFFFF", "900", "0.85rem", "center"),
        CreateItemTimeline());

    // Children are centered in a column. The item name reuses the rune name's 0.62rem size, and
    // the purchase time is smaller (0.56rem) and muted (#8F9BAD). The divider is the champion-name
    // gold at alpha 0x55.
    static PlayerAnalysisItemTimelineStyleV2 CreateItemTimeline() => new(
        StyleElementDefaultsV2.Node("playerAnalysis.content.loadout.items.timeline", "Items Timeline"),
        StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", "column", Gap: "0.5rem", AlignItems: "center"), new SizingStyleV2(MinHeight: "0")),
        Icon("playerAnalysis.content.loadout.items.timeline.item", "Item", IconSize),
        Text("playerAnalysis.content.loadout.items.timeline.name", "Item Name", "#FFFFFF", "700", "0.62rem", "center"),
        Text("playerAnalysis.content.loadout.items.timeline.time", "Purchase Time", "#8F9BAD", "600", "0.56rem", "center"),
        Box("playerAnalysis.content.loadout.items.timeline.divider", "Item Divider", new LayoutStyleV2(""), new ColorStyleV2("#D5B35B55"), new SizingStyleV2("1px", Height: "1rem")));

    // A gap of "0px" stacks the title and rows with no spacing, so rows are separated only by
    // their own borders. The card has no padding of its own: the title and rows each carry "1rem
    // 1.25rem".
    static PlayerAnalysisStatisticsStyleV2 CreateStatistics() => new(
        StyleElementDefaultsV2.Node("playerAnalysis.content.statistics", "Player Statistics"),
        StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", "column", Gap: "0px"), Color: new ColorStyleV2("#111A25"), Border: new BorderStyleV2(new ColorStyleV2("#FFFFFF18"))),
        CreateStatisticsTitle(),
        CreateStatisticsRow());

    // A faint white tint (#FFFFFF08) on the title strip sets it apart from the #111A25 card behind
    // it. The title text keeps the default left alignment.
    static PlayerAnalysisStatisticsTitleStyleV2 CreateStatisticsTitle() => new(
        StyleElementDefaultsV2.Node("playerAnalysis.content.statistics.title", "Statistics Title"),
        StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", Padding: "1rem 1.25rem"), Color: new ColorStyleV2("#FFFFFF08")),
        Text("playerAnalysis.content.statistics.title.text", "Title", "#FFFFFF", "900", "0.85rem"));

    // "1fr auto" gives the label all the width the value does not need, and the value is
    // right-aligned at the edge. Read in CSS top, right, bottom, left order, "1px 0 0 0" draws
    // only a top line on each row, which serves as the divider between rows.
    static PlayerAnalysisStatisticsRowStyleV2 CreateStatisticsRow() => new(
        StyleElementDefaultsV2.Node("playerAnalysis.content.statistics.row", "Statistic Row"),
        StyleElementDefaultsV2.Container(new LayoutStyleV2("grid", gridTemplateColumns: "1fr auto", gap: "1rem", alignItems: "center", padding: "1rem 1.25rem"), border: new BorderStyleV2(new ColorStyleV2("#FFFFFF16"), style: "1px 0 0 0")),
        Text("playerAnalysis.content.statistics.row.label", "Statistic Label", "#AEBBCB", "700", "0.8rem"),
        Text("playerAnalysis.content.statistics.row.value", "Statistic Value", "#FFFFFF", "900", "1.65rem", "right"));

    // Wraps a plain container as a named element. The optional parts default to null and are
    // passed through unchanged.
    static ContainerElementStyleV2 Box(string id, string label, LayoutStyleV2 layout, ColorStyleV2? background = null, SizingStyleV2? sizing = null, PositionTransformStyleV2? position = null, BorderStyleV2? border = null) =>
        StyleElementDefaultsV2.ContainerElement(StyleElementDefaultsV2.Node(id, label), StyleElementDefaultsV2.Container(layout, sizing, position, background, border));

    // Text is left-aligned unless an alignment is given. Titles and icon captions pass "center",
    // and statistic values pass "right".
    static TextStyleV2 Text(string id, string label, string color, string weight, string size, string alignment = "left") =>
        new(StyleElementDefaultsV2.Node(id, label, "text"), new ColorStyleV2(color), fontWeight: weight, fontSize: size, textAlign: alignment);

    // Square icon of the given size. "contain" keeps the whole icon visible inside the box.
    static ImageStyleV2 Icon(string id, string label, string size) =>
        StyleElementDefaultsV2.Image(StyleElementDefaultsV2.Node(id, label, "image"), new SizingStyleV2(size, Height: size), "contain");
}

/// <summary>
/// This and the following types add named child styles to a container element. Each one mirrors one
/// level of the dotted node ids built above.
/// </summary>
public class PlayerAnalysisIdentityStyleV2(StyleNodeMeta node, ContainerStyleV2 container, PlayerAnalysisPortraitStyleV2 portrait, PlayerAnalysisIdentityTextStyleV2 text) : ContainerElementStyleV2(node, container)
{
    /// <summary>
    /// These primary constructor parameters are read only by the property initializers, so after
    /// construction the property is the sole holder of the child and assigning it replaces that
    /// subtree.
    /// </summary>
    public PlayerAnalysisPortraitStyleV2 Portrait { get; set; } = portrait;
    public PlayerAnalysisIdentityTextStyleV2 Text { get; set; } = text;
}

/// <summary>
/// The scrim and the image are the portrait's only children besides its own container.
/// </summary>
public class PlayerAnalysisPortraitStyleV2(StyleNodeMeta node, ContainerStyleV2 container, ContainerElementStyleV2 scrim, ImageStyleV2 image) : ContainerElementStyleV2(node, container)
{
    /// <summary>
    /// Built by the Box helper as a plain container element rather than a dedicated type, since it
    /// only carries a background.
    /// </summary>
    public ContainerElementStyleV2 Scrim { get; set; } = scrim;
    public ImageStyleV2 Image { get; set; } = image;
}

/// <summary>
/// Holds the three lines of identity text. The property names are longer than the id suffixes
/// ("player", "champion", "team") they are built with.
/// </summary>
public class PlayerAnalysisIdentityTextStyleV2(StyleNodeMeta node, ContainerStyleV2 container, TextStyleV2 playerName, TextStyleV2 championName, TextStyleV2 teamName) : ContainerElementStyleV2(node, container)
{
    public TextStyleV2 PlayerName { get; set; } = playerName;
    public TextStyleV2 ChampionName { get; set; } = championName;
    public TextStyleV2 TeamName { get; set; } = teamName;
}

/// <summary>
/// Splits the analysis column into the loadout cards and the statistics card, built by
/// CreateLoadout and CreateStatistics.
/// </summary>
public class PlayerAnalysisContentStyleV2(StyleNodeMeta node, ContainerStyleV2 container, PlayerAnalysisLoadoutStyleV2 loadout, PlayerAnalysisStatisticsStyleV2 statistics) : ContainerElementStyleV2(node, container)
{
    public PlayerAnalysisLoadoutStyleV2 Loadout { get; set; } = loadout;
    public PlayerAnalysisStatisticsStyleV2 Statistics { get; set; } = statistics;
}

/// <summary>
/// Runes and Items fill the first and second slots of the loadout's 1.2fr / 0.8fr grid as created
/// by CreateLoadout.
/// </summary>
public class PlayerAnalysisLoadoutStyleV2(StyleNodeMeta node, ContainerStyleV2 container, PlayerAnalysisRunesStyleV2 runes, PlayerAnalysisItemsStyleV2 items) : ContainerElementStyleV2(node, container)
{
    public PlayerAnalysisRunesStyleV2 Runes { get; set; } = runes;
    public PlayerAnalysisItemsStyleV2 Items { get; set; } = items;
}

/// <summary>
/// Same shape as the items style: a title plus one nested child style.
/// </summary>
public class PlayerAnalysisRunesStyleV2(StyleNodeMeta node, ContainerStyleV2 container, TextStyleV2 title, PlayerAnalysisRunePathsStyleV2 paths) : ContainerElementStyleV2(node, container)
{
    public TextStyleV2 Title { get; set; } = title;
    public PlayerAnalysisRunePathsStyleV2 Paths { get; set; } = paths;
}

/// <summary>
/// One template per kind of rune visual. Path, Keystone and Rune are all icons built at IconSize,
/// and Divider is a Box.
/// </summary>
public class PlayerAnalysisRunePathsStyleV2(StyleNodeMeta node, ContainerStyleV2 container, ImageStyleV2 path, ImageStyleV2 keystone, ImageStyleV2 rune, TextStyleV2 name, ContainerElementStyleV2 divider) : ContainerElementStyleV2(node, container)
{
    public ImageStyleV2 Path { get; set; } = path;
    public ImageStyleV2 Keystone { get; set; } = keystone;
    public ImageStyleV2 Rune { get; set; } = rune;
    public TextStyleV2 Name { get; set; } = name;
    public ContainerElementStyleV2 Divider { get; set; } = divider;
}

/// <summary>
/// Mirrors the runes style so both cards can be edited the same way.
/// </summary>
public class PlayerAnalysisItemsStyleV2(StyleNodeMeta node, ContainerStyleV2 container, TextStyleV2 title, PlayerAnalysisItemTimelineStyleV2 timeline) : ContainerElementStyleV2(node, container)
{
    public TextStyleV2 Title { get; set; } = title;
    public PlayerAnalysisItemTimelineStyleV2 Timeline { get; set; } = timeline;
}

/// <summary>
/// Holds one template each for the item icon, its name, its purchase time and the divider. It does
/// not hold a style per purchased item.
/// </summary>
public class PlayerAnalysisItemTimelineStyleV2(StyleNodeMeta node, ContainerStyleV2 container, ImageStyleV2 item, TextStyleV2 name, TextStyleV2 time, ContainerElementStyleV2 divider) : ContainerElementStyleV2(node, container)
{
    public ImageStyleV2 Item { get; set; } = item;
    public TextStyleV2 Name { get; set; } = name;
    public TextStyleV2 Time { get; set; } = time;
    public ContainerElementStyleV2 Divider { get; set; } = divider;
}

/// <summary>
/// Row is a single template shared by every statistic line, and DefaultMaximumStatistics holds the
/// default count.
/// </summary>
public class PlayerAnalysisStatisticsStyleV2(StyleNodeMeta node, ContainerStyleV2 container, PlayerAnalysisStatisticsTitleStyleV2 title, PlayerAnalysisStatisticsRowStyleV2 row) : ContainerElementStyleV2(node, container)
{
    public PlayerAnalysisStatisticsTitleStyleV2 Title { get; set; } = title;
    public PlayerAnalysisStatisticsRowStyleV2 Row { get; set; } = row;
}

/// <summary>
/// Wraps the title text in its own container, so the tinted strip and its padding surround the text
/// rather than being set on the text style.
/// </summary>
public class PlayerAnalysisStatisticsTitleStyleV2(StyleNodeMeta node, ContainerStyleV2 container, TextStyleV2 text) : ContainerElementStyleV2(node, container)
{
    public TextStyleV2 Text { get; set; } = text;
}
