/*
 * Builds the default style tree for a full-screen game analysis overlay and migrates older saved
 * copies of it. GameAnalysisV2 is the root variant: its property initializers call each section's
 * static Create factory or CreateGoldGraph, so every new instance carries a complete default tree.
 * Each section class takes all its parts through a primary constructor, and its Create derives
 * dotted element paths from an id. For the red side it passes mirrored as true, which flips row
 * direction, text alignment and padding so the two teams face each other across the centre.
 * UpdateFileVersion builds a throwaway default instance and copies its sections over the loaded
 * values, depending on the saved file version.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using MiviDex.Web.Config.Style.Ingame.IngameTypes;
using NordeTecIPC.LeagueBroadcast.Commands;


namespace MiviDex.Web.Config.Style.Postgame.PostgameTypes;

/// <summary>
/// The editor and variant metadata live only in these attributes; the ConfigFileVersion value of
/// 2.4 matches the FileVersion initializer further down, while the migration cut-off in
/// UpdateFileVersion is 2.3.
/// </summary>
[StyleVariant(
    TypeIdentifier = "GameAnalysisV2",
    Category = "Fullscreen Overlays",
    Format = StyleVariantFormat.Html,
    OutDir = "postgame",
    Uri = "/analysis/game",
    MinimumFeature = Feature.Unknown)]
[StyleEditorV2(
    "Game Analysis",
    [
        "GameAnalysis"
    ],
    ReleaseReady = true)]
[ConfigFileVersion("2.4")]
public class GameAnalysisV2 : IStyleVariant
{
    /// <summary>
    /// Node metadata is serialized under the "_node" key rather than "Node"; every section class
    /// below repeats this pattern for its own Node property.
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } =
        StyleElementDefaultsV2.Node("gameAnalysis", "Game Analysis", "container");

    /// <summary>
    /// The outer box fills the viewport and centres its content; the first animation direction uses
    /// the slow duration with the enter easing, the second the normal duration with the exit
    /// easing, and both use the same fade.
    /// </summary>
    public ContainerStyleV2 Container { get; set; } = GameAnalysisDefaultsV2.Box(
        width: "100vw",
        height: "100vh",
        layout: "flex",
        padding: "6vh 5vw",
        background: "var(--lb-overlay-surface-opaque)",
        justify: "center",
        align: "center",
        animation: new AnimationStyleV2(
            new AnimationDirectionStyleV2(
                enabled: true,
                name: "fade",
                duration: "var(--lb-duration-slow)",
                easing: "var(--lb-easing-enter)",
                iterationCount: "0"),
            new AnimationDirectionStyleV2(
                enabled: true,
                name: "fade",
                duration: "var(--lb-duration-normal)",
                easing: "var(--lb-easing-exit)",
                iterationCount: "0")));

    /// <summary>
    /// Content stacks its children in a column with a 3vh gap and no background of its own, so the
    /// opaque surface of Container shows through.
    /// </summary>
    public ContainerElementStyleV2 Content { get; set; } = GameAnalysisDefaultsV2.Element(
        "gameAnalysis.content",
        "Content",
        GameAnalysisDefaultsV2.Box(
            width: "100%",
            height: "100%",
            layout: "flex",
            direction: "column",
            gap: "3vh",
            background: "transparent"));

    /// <summary>
    /// The header defaults come from a factory rather than inline values, so UpdateFileVersion can
    /// obtain a fresh copy by constructing a new GameAnalysisV2.
    /// </summary>
    public GameAnalysisHeaderStyleV2 Header { get; set; } =
        GameAnalysisHeaderStyleV2.Create();

    /// <summary>
    /// Main takes 46% of the height; with the header at 10% and the gold graph container at 36%,
    /// the percentage heights add up to 92%.
    /// </summary>
    public ContainerElementStyleV2 Main { get; set; } = GameAnalysisDefaultsV2.Element(
        "gameAnalysis.main",
        "Damage and Summary",
        GameAnalysisDefaultsV2.Box(
            width: "100%",
            height: "46%",
            layout: "flex",
            gap: "5vh",
            background: "transparent"));

    public GameAnalysisDamageStyleV2 Damage { get; set; } =
        GameAnalysisDamageStyleV2.Create();

    public GameAnalysisSummaryStyleV2 Summary { get; set; } =
        GameAnalysisSummaryStyleV2.Create();

    /// <summary>
    /// The gold graph starts from GoldGraphV2's own defaults, and CreateGoldGraph then restyles it
    /// to fit this overlay.
    /// </summary>
    public GoldGraphV2 GoldGraph { get; set; } = CreateGoldGraph();

    /// <summary>
    /// The Focus settings are plain values with no factory behind them, and UpdateFileVersion never
    /// resets them, so they survive every migration path. FocusDurationMs is in milliseconds, and
    /// the other values are kept as CSS strings.
    /// </summary>
    public int FocusDurationMs { get; set; } = 620;
    public string FocusEasing { get; set; } = "cubic-bezier(0.22, 1, 0.36, 1)";
    public bool FocusKeepHeader { get; set; } = true;
    public string FocusPadding { get; set; } = "0 6vw";
    public string FocusCollapseScale { get; set; } = "0.94";
    public string FocusCollapseBlur { get; set; } = "4px";

    /// <summary>
    /// ShowHeralds defaults to false and CustomCss to null; both are reset only when migrating from
    /// before 2.0 or from a file with no recorded version.
    /// </summary>
    public bool ShowHeralds { get; set; }
    public string? CustomCss { get; set; }
    /// <summary>
    /// FileVersion is set to 2.4 at construction; UpdateFileVersion reads the previous version from
    /// its argument and never assigns this property itself.
    /// </summary>
    public Version? FileVersion { get; set; } = new(2, 4);

    /// <summary>
    /// Worked outcomes: previous 2.3 or 2.4 leaves everything as loaded. Previous 2.2 replaces
    /// Container, Content, Header, Main, Damage, Summary and GoldGraph, but keeps Node, ShowHeralds
    /// and CustomCss. Previous 1.5 or null also replaces those three. The Focus settings are left
    /// as loaded in every case.
    /// </summary>
    public void UpdateFileVersion(Version? previous)
    {
        // A null previous version compares as less than any Version, so settings with no recorded
        // version fall through and are reset, and the check below treats them as older than 2.0;
        // every version below 2.3 gets the full layout reset, while 2.3 and later
        // keep every saved value.
        if (previous >= new Version(2, 3)) return;

        // A full default instance is built here, running every Create factory and CreateGoldGraph;
        // its section objects are then assigned to this instance, and nothing else holds that
        // instance afterwards.
        var defaults = new GameAnalysisV2();
        Container = defaults.Container;
        Content = defaults.Content;
        Header = defaults.Header;
        Main = defaults.Main;
        Damage = defaults.Damage;
        Summary = defaults.Summary;
        GoldGraph = defaults.GoldGraph;

        // Node, ShowHeralds and CustomCss are reset only when coming from a version before 2.0 or
        // with no recorded version; upgrades within 2.x keep the user's custom CSS and herald setting.
        if (previous is null || previous.Major < 2)
        {
            // These three assignments are the only difference between the 2.0–2.2 path and the
            // older or unversioned path.
            Node = defaults.Node;
            ShowHeralds = defaults.ShowHeralds;
            CustomCss = defaults.CustomCss;
        }
    }

    /// <summary>
    /// Only the parts set here are changed; any other GoldGraphV2 setting keeps the value that
    /// GoldGraphV2's constructor gives it.
    /// </summary>
    private static GoldGraphV2 CreateGoldGraph()
    {
        var graph = new GoldGraphV2();
        // Relative positioning keeps the graph in normal document flow inside the overlay's flex
        // column. It gets a subtle one-pixel border with a small radius.
        graph.Container.Sizing = new SizingStyleV2("100%", "", "", "36%", "", "");
        graph.Container.PositionTransform = new PositionTransformStyleV2("relative", "", "", "", "", "", "", "");
        graph.Container.Background = new BackgroundStyleV2(new ColorStyleV2("var(--lb-overlay-surface-base)"), "", null);
        graph.Container.Border = new BorderStyleV2(
            new ColorStyleV2("var(--lb-overlay-border-subtle)"),
            "1px",
            "solid",
            "var(--lb-radius-sm)");
        // The shadow style is constructed with its flags set to false and every other value null,
        // so the graph container gets no shadow by default.
        graph.Container.Shadows = new ShadowStyleV2(false, null, null, null, null, null, false);

        // The header's 5vh sizing value is the same 5vh that the plot subtracts at the end of this
        // method; if one changes, the other must change too, or header and plot will no longer
        // fill the graph exactly.
        graph.Header.Container.Sizing = new SizingStyleV2("100%", "", "", "5vh", "", "");
        graph.Header.Container.Layout.Gap = "3vh";
        graph.Header.Container.Layout.Padding = "0 2vh";
        graph.Header.Container.Background = new BackgroundStyleV2(new ColorStyleV2("transparent"), "", null);
        // The border width "0 0 1px 0", read as a CSS four-side value (top, right, bottom, left),
        // draws only a bottom divider between the graph header and the plot.
        graph.Header.Container.Border = new BorderStyleV2(
            new ColorStyleV2("var(--lb-overlay-divider)"),
            "0 0 1px 0",
            "solid",
            "0px");
        // calc(100% - 5vh) gives the plot all of the graph height left over after the 5vh header.
        graph.Plot.Container.Sizing = new SizingStyleV2("100%", "", "", "calc(100% - 5vh)", "", "");

        // The title uses the muted label styling at 1.6vh, and the gold difference uses the
        // heavier numeric styling at weight 900 and 2.6vh, so the difference figure stands out
        // over its title.
        GameAnalysisDefaultsV2.ApplyLabel(graph.Title.Text, "1.6vh", "var(--lb-overlay-text-muted)");
        GameAnalysisDefaultsV2.ApplyNumeric(graph.Difference.Text, "2.6vh", "900");
        // Both team labels get identical size, spacing and uppercase settings, so neither side
        // looks heavier than the other.
        graph.BlueTeam.Text.FontSize = "1.8vh";
        graph.RedTeam.Text.FontSize = "1.8vh";
        graph.BlueTeam.Text.LetterSpacing = "var(--lb-letter-spacing-label)";
        graph.RedTeam.Text.LetterSpacing = "var(--lb-letter-spacing-label)";
        graph.BlueTeam.Text.TextTransform = "uppercase";
        graph.RedTeam.Text.TextTransform = "uppercase";
        // Event marker icons and teamfight band text are resized in proportion to the smaller
        // graph that this overlay uses.
        graph.EventMarkers.IconSize = "2.4vh";
        graph.TeamfightBands.Text.FontSize = "1.4vh";

        return graph;
    }
}

/// <summary>
/// The header is a three-column grid of equal tracks, holding the blue identity, the timer and the
/// red identity; a bottom border in the brand colour separates it from the rest of the content.
/// </summary>
public class GameAnalysisHeaderStyleV2(
    StyleNodeMeta node,
    ContainerStyleV2 container,
    GameAnalysisTeamIdentityStyleV2 blueTeam,
    GameAnalysisTimerStyleV2 timer,
    GameAnalysisTeamIdentityStyleV2 redTeam)
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;

    public ContainerStyleV2 Container { get; set; } = container;
    public GameAnalysisTeamIdentityStyleV2 BlueTeam { get; set; } = blueTeam;
    public GameAnalysisTimerStyleV2 Timer { get; set; } = timer;
    public GameAnalysisTeamIdentityStyleV2 RedTeam { get; set; } = redTeam;

    /// <summary>
    /// Only the red identity is created with mirrored set to true, so the two team blocks mirror
    /// each other around the timer column.
    /// </summary>
    public static GameAnalysisHeaderStyleV2 Create()
    {
        return new GameAnalysisHeaderStyleV2(
            StyleElementDefaultsV2.Node(
                "gameAnalysis.header",
                "Teams and Timer",
                "container"),
            GameAnalysisDefaultsV2.Box(
                width: "100%",
                height: "10%",
                layout: "grid",
                padding: "0 0 1.5vh",
                background: "transparent",
                columns: "1fr 1fr 1fr",
                align: "center",
                border: new BorderStyleV2(
                    new ColorStyleV2("var(--lb-overlay-brand-primary)"),
                    "0 0 2px 0",
                    "solid",
                    "0px")),
            GameAnalysisTeamIdentityStyleV2.Create("blue", "Blue Team", false),
            GameAnalysisTimerStyleV2.Create(),
            GameAnalysisTeamIdentityStyleV2.Create("red", "Red Team", true));
    }
}

/// <summary>
/// A team's badge: an icon and a name laid out in a row, plus a NameTemplate string that defaults
/// to a template token rather than literal text.
/// </summary>
public class GameAnalysisTeamIdentityStyleV2(
    StyleNodeMeta node,
    ContainerStyleV2 container,
    ImageElementStyleV2 icon,
    TextElementStyleV2 name,
    string nameTemplate)
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;

    public ContainerStyleV2 Container { get; set; } = container;
    public ImageElementStyleV2 Icon { get; set; } = icon;
    public TextElementStyleV2 Name { get; set; } = name;
    public string NameTemplate { get; set; } = nameTemplate;

    /// <summary>
    /// The id is used only to build element paths, and the label feeds the editor display names.
    /// For example, id "red" with label "Red Team" gives the path "gameAnalysis.header.redTeam" and
    /// the icon name "Red Team Icon".
    /// </summary>
    public static GameAnalysisTeamIdentityStyleV2 Create(
        string id,
        string label,
        bool mirrored)
    {
        // Every child path is derived from this one, for example
        // "gameAnalysis.header.redTeam.name", so these ids must stay unique within the tree.
        var path = $"gameAnalysis.header.{id}Team";
        // When mirrored, the row becomes row-reverse and the name aligns right; the icon then sits
        // on the outer right edge, and the name reads toward the centre timer.
        return new GameAnalysisTeamIdentityStyleV2(
            StyleElementDefaultsV2.Node(path, label, "container"),
            GameAnalysisDefaultsV2.Box(
                width: "100%",
                height: "100%",
                layout: "flex",
                direction: mirrored ? "row-reverse" : "row",
                gap: "2vh",
                background: "transparent",
                align: "center",
                justify: "flex-start"),
            GameAnalysisDefaultsV2.Image($"{path}.icon", $"{label} Icon", "6vh", "6vh"),
            GameAnalysisDefaultsV2.Text($"{path}.name", $"{label} Name", "var(--lb-overlay-text-primary)",
                weight: "800", size: "4.2vh", align: mirrored ? "right" : "left",
                family: "var(--lb-global-font)",
                transform: "uppercase", letterSpacing: "var(--lb-letter-spacing-tight)"),
            "{{teamName}}");
    }
}

/// <summary>
/// The timer is a centred column: the numeric-font time at 4.2vh sits above a small uppercase muted
/// label.
/// </summary>
public class GameAnalysisTimerStyleV2(
    StyleNodeMeta node,
    ContainerStyleV2 container,
    TextElementStyleV2 time,
    TextElementStyleV2 label)
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;

    public ContainerStyleV2 Container { get; set; } = container;
    public TextElementStyleV2 Time { get; set; } = time;
    public TextElementStyleV2 Label { get; set; } = label;

    /// <summary>
    /// The time and the label share centre alignment but use different fonts: the numeric font for
    /// digits and the global font for the caption.
    /// </summary>
    public static GameAnalysisTimerStyleV2 Create()
    {
        return new GameAnalysisTimerStyleV2(
            StyleElementDefaultsV2.Node(
                "gameAnalysis.header.timer",
                "Game Timer",
                "container"),
            GameAnalysisDefaultsV2.Box(
                width: "100%",
                height: "100%",
                layout: "flex",
                direction: "column",
                gap: "0.4vh",
                background: "transparent",
                align: "center",
                justify: "center"),
            GameAnalysisDefaultsV2.Text(
                "gameAnalysis.header.timer.time",
                "Game Time",
                "var(--lb-overlay-text-primary)",
                weight: "900",
                size: "4.2vh",
                align: "center",
                family: "var(--lb-font-numeric)"),
            GameAnalysisDefaultsV2.Text(
                "gameAnalysis.header.timer.label",
                "Game Time Label",
                "var(--lb-overlay-text-muted)",
                weight: "700",
                size: "1.6vh",
                align: "center",
                family: "var(--lb-global-font)",
                transform: "uppercase",
                letterSpacing: "var(--lb-letter-spacing-label)"));
    }
}

/// <summary>
/// The damage section holds a title, a two-column Teams grid for the blue and red blocks, and a
/// DamageByType flag.
/// </summary>
public class GameAnalysisDamageStyleV2(
    StyleNodeMeta node,
    ContainerStyleV2 container,
    TextElementStyleV2 title,
    ContainerElementStyleV2 teams,
    GameAnalysisDamageTeamStyleV2 blueTeam,
    GameAnalysisDamageTeamStyleV2 redTeam,
    bool damageByType)
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;

    public ContainerStyleV2 Container { get; set; } = container;
    public TextElementStyleV2 Title { get; set; } = title;
    public ContainerElementStyleV2 Teams { get; set; } = teams;
    public GameAnalysisDamageTeamStyleV2 BlueTeam { get; set; } = blueTeam;
    public GameAnalysisDamageTeamStyleV2 RedTeam { get; set; } = redTeam;
    /// <summary>
    /// DamageByType defaults to false in Create; this property simply carries whatever value is
    /// passed to the constructor.
    /// </summary>
    public bool DamageByType { get; set; } = damageByType;

    public static GameAnalysisDamageStyleV2 Create()
    {
        return new GameAnalysisDamageStyleV2(
            StyleElementDefaultsV2.Node(
                "gameAnalysis.damage",
                "Champion Damage",
                "container"),
            GameAnalysisDefaultsV2.Box(
                width: "100%",
                height: "100%",
                layout: "flex",
                direction: "column",
                gap: "2vh",
                background: "transparent"),
            GameAnalysisDefaultsV2.Text(
                "gameAnalysis.damage.title",
                "Damage Title",
                "var(--lb-overlay-text-primary)",
                weight: "700",
                size: "2.4vh",
                align: "left",
                family: "var(--lb-global-font)"),
            GameAnalysisDefaultsV2.Element(
                "gameAnalysis.damage.teams",
                "Team Damage",
                GameAnalysisDefaultsV2.Box(
                    width: "100%",
                    height: "100%",
                    layout: "grid",
                    gap: "3vh",
                    background: "transparent",
                    columns: "1fr 1fr")),
            GameAnalysisDamageTeamStyleV2.Create("blue", "Blue Team Damage", false),
            GameAnalysisDamageTeamStyleV2.Create("red", "Red Team Damage", true),
            damageByType: false);
    }
}

/// <summary>
/// One team's damage block: per player, a row holds a champion portrait and a details column, which
/// in turn holds a header line (name and total) above a bar track. The track has separate fills for
/// physical, magic and true damage, plus a total fill.
/// </summary>
public class GameAnalysisDamageTeamStyleV2(
    StyleNodeMeta node,
    ContainerStyleV2 container,
    ContainerElementStyleV2 player,
    ImageElementStyleV2 champion,
    ContainerElementStyleV2 details,
    ContainerElementStyleV2 header,
    TextElementStyleV2 playerName,
    TextElementStyleV2 total,
    ContainerElementStyleV2 track,
    ContainerElementStyleV2 physical,
    ContainerElementStyleV2 magic,
    ContainerElementStyleV2 trueDamage,
    ContainerElementStyleV2 totalFill)
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;

    public ContainerStyleV2 Container { get; set; } = container;
    public ContainerElementStyleV2 Player { get; set; } = player;
    public ImageElementStyleV2 Champion { get; set; } = champion;
    public ContainerElementStyleV2 Details { get; set; } = details;
    public ContainerElementStyleV2 Header { get; set; } = header;
    public TextElementStyleV2 PlayerName { get; set; } = playerName;
    public TextElementStyleV2 Total { get; set; } = total;
    public ContainerElementStyleV2 Track { get; set; } = track;
    public ContainerElementStyleV2 Physical { get; set; } = physical;
    public ContainerElementStyleV2 Magic { get; set; } = magic;
    public ContainerElementStyleV2 TrueDamage { get; set; } = trueDamage;
    public ContainerElementStyleV2 TotalFill { get; set; } = totalFill;

    public static GameAnalysisDamageTeamStyleV2 Create(
        string id,
        string label,
        bool mirrored)
    {
        // For example, id "blue" gives paths such as "gameAnalysis.damage.blue.track"; note that
        // the true damage fill uses the suffix ".true", not ".trueDamage".
        var path = $"gameAnalysis.damage.{id}";
        // The nested CSS var falls back to the overlay team colour when the side variable is not
        // defined; only the TotalFill uses this team colour, while the three per-type fills use
        // fixed chart or text colours.
        var teamColor = mirrored
            ? "var(--lb-side-red, var(--lb-overlay-team-red))"
            : "var(--lb-side-blue, var(--lb-overlay-team-blue))";
        // Mirroring flips the row, header and track directions and the details alignment, and it
        // aligns the player name and the total to opposite sides: for red, the name aligns right
        // and the total left, the reverse of blue.
        return new GameAnalysisDamageTeamStyleV2(
            StyleElementDefaultsV2.Node(path, label, "container"),
            GameAnalysisDefaultsV2.Box(
                width: "100%",
                height: "100%",
                layout: "flex",
                direction: "column",
                gap: "0.5vh",
                background: "transparent"),
            GameAnalysisDefaultsV2.Element(
                $"{path}.player",
                "Player Damage Row",
                GameAnalysisDefaultsV2.Box(
                    width: "100%",
                    height: "100%",
                    layout: "flex",
                    direction: mirrored ? "row-reverse" : "row",
                    gap: "1.2vh",
                    background: "transparent",
                    align: "center")),
            GameAnalysisDefaultsV2.Image(
                $"{path}.champion",
                "Champion Portrait",
                "4.4vh",
                "4.4vh",
                "cover",
                bordered: true),
            GameAnalysisDefaultsV2.Element(
                $"{path}.details",
                "Damage Details",
                GameAnalysisDefaultsV2.Box(
                    width: "100%",
                    height: "4.4vh",
                    layout: "flex",
                    direction: "column",
                    gap: "0.6vh",
                    background: "transparent",
                    align: mirrored ? "flex-end" : "flex-start",
                    justify: "center")),
            GameAnalysisDefaultsV2.Element(
                $"{path}.header",
                "Player and Damage",
                GameAnalysisDefaultsV2.Box(
                    width: "100%",
                    height: "auto",
                    layout: "flex",
                    direction: mirrored ? "row-reverse" : "row",
                    gap: "1vh",
                    background: "transparent",
                    align: "baseline",
                    justify: "flex-start")),
            GameAnalysisDefaultsV2.Text(
                $"{path}.playerName",
                "Player Name",
                "var(--lb-overlay-text-secondary)",
                weight: "700",
                size: "1.5vh",
                align: mirrored ? "right" : "left",
                family: "var(--lb-global-font)",
                transform: "uppercase",
                letterSpacing: "var(--lb-letter-spacing-label)"),
            GameAnalysisDefaultsV2.Text(
                $"{path}.total",
                "Damage Total",
                "var(--lb-overlay-text-primary)",
                weight: "700",
                size: "1.6vh",
                align: mirrored ? "left" : "right",
                family: "var(--lb-font-numeric)"),
            GameAnalysisDefaultsV2.Element(
                $"{path}.track",
                "Damage Bar",
                GameAnalysisDefaultsV2.Box(
                    width: "100%",
                    height: "1.1vh",
                    layout: "flex",
                    direction: mirrored ? "row-reverse" : "row",
                    background: "transparent")),
            GameAnalysisDefaultsV2.Fill(
                $"{path}.physical",
                "Physical Damage",
                "var(--lb-chart-6)"),
            GameAnalysisDefaultsV2.Fill(
                $"{path}.magic",
                "Magic Damage",
                "var(--lb-chart-4)"),
            GameAnalysisDefaultsV2.Fill(
                $"{path}.true",
                "True Damage",
                "var(--lb-overlay-text-secondary)"),
            GameAnalysisDefaultsV2.Fill(
                $"{path}.totalFill",
                "Total Damage",
                teamColor));
    }
}

/// <summary>
/// The summary is a three-column grid, "1fr 42% 1fr": blue values, a central labels column, then
/// red values.
/// </summary>
public class GameAnalysisSummaryStyleV2(
    StyleNodeMeta node,
    ContainerStyleV2 container,
    GameAnalysisSummaryTeamStyleV2 blueTeam,
    ContainerElementStyleV2 labels,
    TextElementStyleV2 label,
    GameAnalysisSummaryTeamStyleV2 redTeam)
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;

    public ContainerStyleV2 Container { get; set; } = container;
    public GameAnalysisSummaryTeamStyleV2 BlueTeam { get; set; } = blueTeam;
    public ContainerElementStyleV2 Labels { get; set; } = labels;
    public TextElementStyleV2 Label { get; set; } = label;
    public GameAnalysisSummaryTeamStyleV2 RedTeam { get; set; } = redTeam;

    /// <summary>
    /// The labels column and both team columns use the same
    /// repeat(var(--game-analysis-summary-rows), 1fr) rows at full height, so each label row lines
    /// up with its value rows only while that variable is defined.
    /// </summary>
    public static GameAnalysisSummaryStyleV2 Create()
    {
        return new GameAnalysisSummaryStyleV2(
            StyleElementDefaultsV2.Node(
                "gameAnalysis.summary",
                "Match Summary",
                "container"),
            GameAnalysisDefaultsV2.Box(
                width: "100%",
                height: "100%",
                layout: "grid",
                gap: "1.5vh",
                background: "transparent",
                columns: "1fr 42% 1fr"),
            GameAnalysisSummaryTeamStyleV2.Create("blue", "Blue Team Summary", false),
            GameAnalysisDefaultsV2.Element(
                "gameAnalysis.summary.labels",
                "Summary Labels",
                GameAnalysisDefaultsV2.Box(
                    width: "100%",
                    height: "100%",
                    layout: "grid",
                    background: "transparent",
                    rows: "repeat(var(--game-analysis-summary-rows), 1fr)",
                    align: "center")),
            GameAnalysisDefaultsV2.Text(
                "gameAnalysis.summary.label",
                "Summary Label",
                "var(--lb-overlay-text-muted)",
                weight: "700",
                size: "1.7vh",
                align: "center",
                family: "var(--lb-global-font)",
                transform: "uppercase",
                letterSpacing: "var(--lb-letter-spacing-label)"),
            GameAnalysisSummaryTeamStyleV2.Create("red", "Red Team Summary", true));
    }
}

/// <summary>
/// One side of the summary: a grid of value rows, plus an objective icon strip and the icon style
/// that each icon in it uses.
/// </summary>
public class GameAnalysisSummaryTeamStyleV2(
    StyleNodeMeta node,
    ContainerStyleV2 container,
    TextElementStyleV2 value,
    ContainerElementStyleV2 icons,
    ImageElementStyleV2 icon)
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;

    public ContainerStyleV2 Container { get; set; } = container;
    public TextElementStyleV2 Value { get; set; } = value;
    public ContainerElementStyleV2 Icons { get; set; } = icons;
    public ImageElementStyleV2 Icon { get; set; } = icon;

    public static GameAnalysisSummaryTeamStyleV2 Create(
        string id,
        string label,
        bool mirrored)
    {
        // For example, "blue" gives "gameAnalysis.summary.blue.value". Padding "0 1.5vh 0 0" pads
        // blue on the right, and the mirrored value pads red on the left, each on the side that
        // faces the central labels column.
        var path = $"gameAnalysis.summary.{id}";
        // Values align toward the centre: right for blue, left for red. The icon strip uses
        // justify flex-end for both sides; under row-reverse, flex-end is the left edge, so red
        // icons also pack toward the centre.
        return new GameAnalysisSummaryTeamStyleV2(
            StyleElementDefaultsV2.Node(path, label, "container"),
            GameAnalysisDefaultsV2.Box(
                width: "100%",
                height: "100%",
                layout: "grid",
                padding: mirrored ? "0 0 0 1.5vh" : "0 1.5vh 0 0",
                background: "transparent",
                rows: "repeat(var(--game-analysis-summary-rows), 1fr)",
                align: "center"),
            GameAnalysisDefaultsV2.Text(
                $"{path}.value",
                "Summary Value",
                "var(--lb-overlay-text-primary)",
                weight: "700",
                size: "2.1vh",
                align: mirrored ? "left" : "right",
                family: "var(--lb-font-numeric)"),
            GameAnalysisDefaultsV2.Element(
                $"{path}.icons",
                "Objective Icons",
                GameAnalysisDefaultsV2.Box(
                    width: "100%",
                    height: "100%",
                    layout: "flex",
                    direction: mirrored ? "row-reverse" : "row",
                    gap: "0.5vh",
                    background: "transparent",
                    align: "center",
                    justify: "flex-end")),
            GameAnalysisDefaultsV2.Image(
                $"{path}.icon",
                "Objective Icon",
                "2.6vh",
                "2.6vh"));
    }
}
