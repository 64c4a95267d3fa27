/*
 * Builds the default style tree for a gold efficiency overlay: an outer container, a header with a
 * title and a subtitle, and a three-column teams grid holding the blue team, a divider and the red
 * team. Property initializers call static factories, and each factory builds its subtree and
 * passes it to the constructor of a small holder class. The holders only expose the parts as
 * settable properties, with the node metadata under "_node". Node ids are dotted paths built by
 * joining prefixes, so every child id extends its parent's id, as in
 * "goldEfficiency.teams.blue.player.champion".
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "GoldEfficiencyV2", Category = "Damage", Format = StyleVariantFormat.Scss)]
[StyleEditorV2("Gold Efficiency", ["GoldEfficiency"], ReleaseReady = true)]
[ConfigFileVersion("1.0")]
public class GoldEfficiencyV2 : IStyleVariant
{
    /// <summary>
    /// Shared by the header height and the teams area height so the two always add up to the full
    /// container.
    /// </summary>
    private const string HeaderHeight = "2.6rem";

    /// <summary>
    /// Serialised as "_node" so the metadata key stays apart from the style properties.
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("goldEfficiency", "Gold Efficiency", "container", 0);
    /// <summary>
    /// The three factories run once for each new instance, in declaration order: container, header,
    /// then teams.
    /// </summary>
    public ContainerStyleV2 Container { get; set; } = CreateContainer();
    public GoldEfficiencyHeaderStyleV2 Header { get; set; } = CreateHeader();
    public GoldEfficiencyTeamsStyleV2 Teams { get; set; } = CreateTeams();
    /// <summary>
    /// Matches the ConfigFileVersion("1.0") attribute on the class, so UpdateFileVersion has no
    /// older layout to convert.
    /// </summary>
    public System.Version FileVersion { get; set; } = new(1, 0);
    public string? CustomCss { get; set; }

    /// <summary>
    /// Nothing to migrate yet; version 1.0 is the only layout of this file.
    /// </summary>
    public void UpdateFileVersion(System.Version previous)
    {
    }

    /// <summary>
    /// Enter and exit animations are the same fading downward slide with a 100% offset and a 0.001
    /// scale; only the easing and duration variables differ.
    /// </summary>
    private static ContainerStyleV2 CreateContainer()
        => StyleElementDefaultsV2.Container(
            new LayoutStyleV2("flex", direction: "column"),
            new SizingStyleV2("43vw", height: "23.2vh"),
            new PositionTransformStyleV2("absolute", "", "", "0px", "50%", "", "-50%"),
            new ColorStyleV2("var(--lb-overlay-surface-opaque)"),
            new BorderStyleV2(new ColorStyleV2("var(--lb-overlay-border-strong)"), "1px 1px 0px", "solid", "var(--lb-overlay-radius-top)"),
            new ShadowStyleV2(true, new ColorStyleV2("#000000A3"), "0", "-0.25rem", "1.5rem", "0", false),
            new AnimationStyleV2(
                new AnimationDirectionStyleV2(fade: true, animation: "slide", easing: "var(--lb-easing-enter)",
                    offset: "100%", scale: "0.001", direction: "down", duration: "var(--lb-duration-slow)"),
                new AnimationDirectionStyleV2(fade: true, animation: "slide", easing: "var(--lb-easing-exit)",
                    offset: "100%", scale: "0.001", direction: "down", duration: "var(--lb-duration-normal)")));

    /// <summary>
    /// With "space-between" in a flex row, the title (order 0, left-aligned) and the subtitle
    /// (order 1, right-aligned) sit at opposite ends. The "0 0 1px" border follows CSS shorthand
    /// and draws only a bottom line under the header.
    /// </summary>
    private static GoldEfficiencyHeaderStyleV2 CreateHeader()
        => new(
            StyleElementDefaultsV2.Node("goldEfficiency.header", "Header", "container"),
            StyleElementDefaultsV2.Container(
                layout: new LayoutStyleV2("flex", justification: "space-between", alignment: "center", padding: "0 0.75rem"),
                sizing: new SizingStyleV2("100%", height: HeaderHeight),
                color: new ColorStyleV2("var(--lb-overlay-surface-raised)"),
                border: new BorderStyleV2(new ColorStyleV2("var(--lb-overlay-border-subtle)"), "0 0 1px", "solid", "0px")),
            Text("goldEfficiency.header.title", "Title", "var(--lb-overlay-text-primary)", "800", "0.75rem", "left", 0),
            Text("goldEfficiency.header.subtitle", "Subtitle", "var(--lb-overlay-text-secondary)", "700", "0.625rem", "right", 1));

    /// <summary>
    /// The middle 1px track holds the divider, and the two minmax(0, 1fr) tracks split the rest
    /// equally while still being able to shrink below their content width. Node orders 0, 1 and 2
    /// place blue, the divider and red in those columns. Height works out to "calc(100% - 2.6rem)",
    /// which fills what the header leaves.
    /// </summary>
    private static GoldEfficiencyTeamsStyleV2 CreateTeams()
        => new(
            StyleElementDefaultsV2.Node("goldEfficiency.teams", "Team Comparison", "container"),
            StyleElementDefaultsV2.Container(
                layout: new LayoutStyleV2("grid", columns: "minmax(0, 1fr) 1px minmax(0, 1fr)", gap: "0.5rem", padding: "0.375rem 0.5rem", alignment: "stretch"),
                sizing: new SizingStyleV2("100%", height: "calc(100% - " + HeaderHeight + ")", minWidth: "0", minHeight: "0")),
            CreateTeam("blue", "Blue Team Roster", 0),
            CreateDivider(),
            CreateTeam("red", "Red Team Roster", 2));

    /// <summary>
    /// The order decides where the team sits in the teams grid: 0 left, 2 right.
    /// </summary>
    private static GoldEfficiencyTeamStyleV2 CreateTeam(string id, string label, int order)
    {
        // For example, id "blue" gives "goldEfficiency.teams.blue", and every node under this team
        // is named from it.
        var prefix = $"goldEfficiency.teams.{id}";
        // The positional grid template repeats five equal minmax(0, 1fr) tracks with a 2px value.
        // LayoutStyleV2 decides which properties these positional arguments fill.
        var roster = StyleElementDefaultsV2.Container(
            layout: new LayoutStyleV2("grid", null, null, "repeat(5, minmax(0, 1fr))", null, null, "2px"),
            sizing: new SizingStyleV2("100%", "0", "", "100%", "0"));
        // Each team gets exactly one player style, built from the same id and prefix as the team
        // node.
        return new(
            StyleElementDefaultsV2.Node(prefix, label, "container", order),
            roster,
            CreatePlayer(id, prefix));
    }

    private static GoldEfficiencyPlayerStyleV2 CreatePlayer(string id, string prefix)
    {
        // For example, "goldEfficiency.teams.red" becomes "goldEfficiency.teams.red.player".
        var playerPrefix = prefix + ".player";
        // Any id other than "blue" is laid out as the red side.
        var blue = id is "blue";
        // The columns are mirrored by side. Blue runs accent (0.2rem), champion (2rem), then
        // flexible statistics, while red runs the reverse. The 0.375rem padding goes on the side
        // away from the accent: right for blue, left for red.
        var container = StyleElementDefaultsV2.Container(
            layout: new LayoutStyleV2("grid", columns: blue ? "0.2rem 2rem minmax(0, 1fr)" : "minmax(0, 1fr) 2rem 0.2rem", gap: "0.375rem", alignment: "center", padding: blue ? "0 0.375rem 0 0" : "0 0 0 0.375rem"),
            sizing: new SizingStyleV2("100%", "0", "", "100%", "0"),
            color: new ColorStyleV2("var(--lb-overlay-surface-base)"),
            border: new BorderStyleV2(new ColorStyleV2("var(--lb-overlay-border-subtle)"), "0 0 1px", "solid", "0px"));
        // The node orders 0/1/2 on blue and 2/1/0 on red follow the mirrored columns. The accent
        // takes order 0 or 2, the champion always takes 1, and the statistics block takes the
        // remaining end.
        var accent = StyleElementDefaultsV2.ContainerElement(
            StyleElementDefaultsV2.Node(playerPrefix + ".accent", "Efficiency Accent", "container", blue ? 0 : 2),
            StyleElementDefaultsV2.Container(sizing: new SizingStyleV2("", "0", "", "", "", "")));
        // "cover" and "center 20%" are CSS fit and position values for the image within the 2rem
        // champion column.
        var champion = StyleElementDefaultsV2.Image(
            StyleElementDefaultsV2.Node(playerPrefix + ".champion", "Champion Image", "image", 1),
            new SizingStyleV2("100%", "0", "", "100%"),
            "cover",
            "center 20%");
        var statistics = CreateStatistics(playerPrefix, blue);
        // The row node keeps order 0 inside its team.
        return new(StyleElementDefaultsV2.Node(playerPrefix, "Player Row", "container", 0), container, accent, champion, statistics);
    }

    /// <summary>
    /// The two-by-two grid is mirrored like the player row: blue puts the flexible column first and
    /// the auto column second, and red swaps them. Only the score text changes alignment by side
    /// (right on blue, left on red); damage and gold are always left-aligned.
    /// </summary>
    private static GoldEfficiencyStatisticsStyleV2 CreateStatistics(string playerPrefix, bool blue)
        => new(
            StyleElementDefaultsV2.Node(playerPrefix + ".statistics", "Player Statistics", "container", blue ? 2 : 0),
            StyleElementDefaultsV2.Container(
                layout: new LayoutStyleV2("grid", gridTemplateColumns: blue ? "minmax(0, 1fr) auto" : "auto minmax(0, 1fr)", gridTemplateRows: "auto auto", gap: "0.375rem", alignItems: "center"),
                sizing: new SizingStyleV2("", "0", "", "", "", "")),
            Text(playerPrefix + ".statistics.damage", "Player and Damage", "var(--lb-overlay-text-primary)", "700", "0.75rem", "left", 0),
            Text(playerPrefix + ".statistics.gold", "Gold Spent", "var(--lb-overlay-highlight)", "700", "0.6875rem", "left", 1),
            Text(playerPrefix + ".statistics.score", "Efficiency Score", "var(--lb-overlay-text-primary)", "800", "1rem", blue ? "right" : "left", 2));

    /// <summary>
    /// Order 1 puts the divider in the 1px middle track of the teams grid. The negative, warning
    /// and positive variables fill the low, mid and high colours in that order. Breaks and opacity
    /// are not passed, so they keep their defaults of 1.0, 3.0 and 0.18.
    /// </summary>
    private static GoldEfficiencyDividerStyleV2 CreateDivider()
        => new(
            StyleElementDefaultsV2.Node("goldEfficiency.teams.divider", "Team Divider", "container", 1),
            StyleElementDefaultsV2.Container(color: new ColorStyleV2("var(--lb-overlay-divider)")),
            new ColorStyleV2("var(--lb-overlay-negative)"),
            new ColorStyleV2("var(--lb-overlay-warning)"),
            new ColorStyleV2("var(--lb-overlay-positive)"));

    /// <summary>
    /// All texts share the global font and a line height of 1; only colour, weight, size, alignment
    /// and order vary.
    /// </summary>
    private static TextStyleV2 Text(string id, string label, string color, string weight, string size, string alignment, int order)
        => StyleElementDefaultsV2.Text(StyleElementDefaultsV2.Node(id, label, "text", order), new ColorStyleV2(color), "var(--lb-global-font)", weight, size, alignment, "1");
}

/// <summary>
/// Like the other holder classes below, the primary constructor parameters only seed settable
/// properties, so deserialised or edited values can replace any part.
/// </summary>
public class GoldEfficiencyHeaderStyleV2(StyleNodeMeta node, ContainerStyleV2 container, TextStyleV2 title, TextStyleV2 subtitle)
{
    /// <summary>
    /// Uses the same "_node" key as the root, so every level of the tree keeps its metadata under
    /// one name.
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;
    public ContainerStyleV2 Container { get; set; } = container;
    public TextStyleV2 Title { get; set; } = title;
    public TextStyleV2 Subtitle { get; set; } = subtitle;
}

public class GoldEfficiencyTeamsStyleV2(StyleNodeMeta node, ContainerStyleV2 container, GoldEfficiencyTeamStyleV2 blueTeam, GoldEfficiencyDividerStyleV2 divider, GoldEfficiencyTeamStyleV2 redTeam)
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;
    public ContainerStyleV2 Container { get; set; } = container;
    /// <summary>
    /// Each team property holds the value of the matching constructor parameter. The constructor
    /// takes blueTeam, the divider and redTeam in that order, which CreateTeams follows.
    /// </summary>
    public GoldEfficiencyTeamStyleV2 BlueTeam { get; set; } = blueTeam;
    public GoldEfficiencyDividerStyleV2 Divider { get; set; } = divider;
    public GoldEfficiencyTeamStyleV2 RedTeam { get; set; } = redTeam;
}

public class GoldEfficiencyTeamStyleV2(StyleNodeMeta node, ContainerStyleV2 container, GoldEfficiencyPlayerStyleV2 player)
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;
    public ContainerStyleV2 Container { get; set; } = container;
    public GoldEfficiencyPlayerStyleV2 Player { get; set; } = player;
}

public class GoldEfficiencyPlayerStyleV2(
    StyleNodeMeta node,
    ContainerStyleV2 container,
    ContainerElementStyleV2 accent,
    ImageStyleV2 champion,
    GoldEfficiencyStatisticsStyleV2 statistics)
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;
    public ContainerStyleV2 Container { get; set; } = container;
    /// <summary>
    /// The accent is a ContainerElementStyleV2 carrying its own node, unlike the plain
    /// ContainerStyleV2 of the row itself.
    /// </summary>
    public ContainerElementStyleV2 Accent { get; set; } = accent;
    public ImageStyleV2 Champion { get; set; } = champion;
    public GoldEfficiencyStatisticsStyleV2 Statistics { get; set; } = statistics;
}

public class GoldEfficiencyStatisticsStyleV2(StyleNodeMeta node, ContainerStyleV2 container, TextStyleV2 damage, TextStyleV2 gold, TextStyleV2 score)
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;
    public ContainerStyleV2 Container { get; set; } = container;
    /// <summary>
    /// The three texts take orders 0, 1 and 2 in CreateStatistics, which place them in the cells of
    /// the two-by-two grid.
    /// </summary>
    public TextStyleV2 Damage { get; set; } = damage;
    public TextStyleV2 Gold { get; set; } = gold;
    public TextStyleV2 Score { get; set; } = score;
}

/// <summary>
/// LowBreak must stay at or below HighBreak for the three colour bands to be ordered.
/// </summary>
public class GoldEfficiencyDividerStyleV2(StyleNodeMeta node, ContainerStyleV2 container, ColorStyleV2 lowColor, ColorStyleV2 midColor, ColorStyleV2 highColor, double lowBreak = 1.0, double highBreak = 3.0, double backgroundOpacity = 0.18)
{
    /// <summary>
    /// The divider's own node uses the same "_node" key as every other level.
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;
    public ContainerStyleV2 Container { get; set; } = container;
    public ColorStyleV2 LowColor { get; set; } = lowColor;
    public ColorStyleV2 MidColor { get; set; } = midColor;
    public ColorStyleV2 HighColor { get; set; } = highColor;
    /// <summary>
    /// CreateDivider leaves both breaks at their defaults, 1.0 and 3.0, which mark the boundaries
    /// between the low, mid and high colour bands.
    /// </summary>
    public double LowBreak { get; set; } = lowBreak;
    public double HighBreak { get; set; } = highBreak;
    /// <summary>
    /// Stays at 0.18 unless a caller sets it.
    /// </summary>
    public double BackgroundOpacity { get; set; } = backgroundOpacity;
}
