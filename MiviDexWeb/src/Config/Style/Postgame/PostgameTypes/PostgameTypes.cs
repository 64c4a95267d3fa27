/*
 * Declares postgame style variants whose property initializers define their default look.
 * SeasonLeaderboardV2 builds its element tree mostly through SeasonStatsDefaultsV2, and its
 * UpdateFileVersion uses a fresh instance as the source of defaults when upgrading older files.
 * PostGameTransitionV2 builds its containers directly with StyleElementDefaultsV2 and keeps
 * whatever values are loaded, whatever the previous version. PlayerAnalysisStatisticsRowStyleV2 is
 * a container element extended with label and value text styles. The StyleVariant attributes give
 * each variant its output folder, type identifier, category and route.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Postgame.PostgameTypes;

/// <summary>
/// Passes node and container to the ContainerElementStyleV2 base and keeps the two extra text
/// styles as settable properties seeded from the constructor arguments.
/// </summary>
public class PlayerAnalysisStatisticsRowStyleV2(StyleNodeMeta node, ContainerStyleV2 container, TextStyleV2 label, TextStyleV2 value)
    : ContainerElementStyleV2(node, container)
{
    public TextStyleV2 Label { get; set; } = label;
    public TextStyleV2 Value { get; set; } = value;
}

[StyleVariant(
    OutDir = "postgame", 
    MinimumFeature = 0, 
    TypeIdentifier = "SeasonLeaderboardV2",
    Category = "Fullscreen Overlays",
    Uri = "/season/leaderboard"
)]
[StyleEditorV2("Season Leaderboard", "SeasonLeaderboard", ReleaseReady = true)]
[ConfigFileVersion("1.1")]
public class SeasonLeaderboardV2 : IStyleVariant
{
    /// <summary>
    /// Serialized under the name "_node". The id "seasonLeaderboard" is the root that child ids
    /// such as "seasonLeaderboard.row.rank" extend.
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("seasonLeaderboard", "Season Leaderboard", "container");
    /// <summary>
    /// A full-viewport flex column with a 4vh gap and 8vh 7vw padding. The last two arguments
    /// repeat Box's own defaults of "1px" and ".35rem", and the fade animation enters over 600ms
    /// and leaves over 400ms.
    /// </summary>
    public ContainerStyleV2 Container { get; set; } = SeasonStatsDefaultsV2.Box("100vw", "100vh", "flex", "column", "4vh", "8vh 7vw", "var(--lb-overlay-surface-opaque)", "transparent", null, null, SeasonStatsDefaultsV2.Animation(), "1px", ".35rem");
    public ContainerElementStyleV2 Header { get; set; } = SeasonStatsDefaultsV2.Element("seasonLeaderboard.header", "Header", SeasonStatsDefaultsV2.Box("100%", "auto", "flex", "column", "1vh"));
    public TextElementStyleV2 Title { get; set; } = SeasonStatsDefaultsV2.Text("seasonLeaderboard.title", "Title", "var(--lb-overlay-text-primary)", "900", "6.5vh", "left", "");
    public TextElementStyleV2 Subtitle { get; set; } = SeasonStatsDefaultsV2.Text("seasonLeaderboard.subtitle", "Subtitle", "var(--lb-overlay-text-secondary)", "700", "2vh", "left", ".045em");
    public ContainerElementStyleV2 Table { get; set; } = SeasonStatsDefaultsV2.Element("seasonLeaderboard.table", "Leaderboard", SeasonStatsDefaultsV2.Box("100%", "100%", "flex", "column", "1.2vh", "", "transparent", "transparent", null, "center"));
    public ContainerElementStyleV2 ColumnHeader { get; set; } = SeasonStatsDefaultsV2.Element("seasonLeaderboard.columns", "Column Header", SeasonStatsDefaultsV2.Box("100%", "auto", "grid", null, "2vh", "0 2vh 1vh", "transparent", "transparent", "end"));
    public TextElementStyleV2 ColumnLabel { get; set; } = SeasonStatsDefaultsV2.Text("seasonLeaderboard.columnLabel", "Column Label", "var(--lb-overlay-text-muted)", "700", "1.5vh", "left", ".045em");
    public ContainerElementStyleV2 Row { get; set; } = SeasonStatsDefaultsV2.Element("seasonLeaderboard.row", "Player Row", SeasonStatsDefaultsV2.Box("100%", "auto", "grid", null, "2vh", "1.6vh 2vh", "var(--lb-overlay-surface-base)", "var(--lb-overlay-border-subtle)", "center"));
    public TextElementStyleV2 Rank { get; set; } = SeasonStatsDefaultsV2.Text("seasonLeaderboard.row.rank", "Rank", "var(--lb-overlay-text-muted)", "900", "3vh", "center", "");
    public ImageElementStyleV2 Champion { get; set; } = SeasonStatsDefaultsV2.Image("seasonLeaderboard.row.champion", "Signature Champion", "5.5vh", "var(--lb-overlay-border-subtle)");
    public TextElementStyleV2 Alias { get; set; } = SeasonStatsDefaultsV2.Text("seasonLeaderboard.row.alias", "Player Name", "var(--lb-overlay-text-primary)", "800", "2.8vh", "left", "");
    public TextElementStyleV2 Value { get; set; } = SeasonStatsDefaultsV2.Text("seasonLeaderboard.row.value", "Ranked Stat", "var(--lb-overlay-text-primary)", "900", "3.4vh", "right", "");
    public TextElementStyleV2 Games { get; set; } = SeasonStatsDefaultsV2.Text("seasonLeaderboard.row.games", "Games Played", "var(--lb-overlay-text-secondary)", "700", "1.8vh", "right", "");
    public TextElementStyleV2 WinRate { get; set; } = SeasonStatsDefaultsV2.Text("seasonLeaderboard.row.winRate", "Win Rate", "var(--lb-overlay-text-secondary)", "700", "1.8vh", "right", "");
    public TextElementStyleV2 Status { get; set; } = SeasonStatsDefaultsV2.Text("seasonLeaderboard.status", "Loading and Empty State", "var(--lb-overlay-text-secondary)", "700", "2.4vh", "center");
    /// <summary>
    /// Has no initializer, so a new instance starts at the default value of SeasonLeaderboardStat.
    /// </summary>
    public SeasonLeaderboardStat DefaultStat { get; set; }
    /// <summary>
    /// Templates carry {{...}} placeholders such as {{seasonName}} and {{count}}. UpdateFileVersion
    /// touches none of them, so edited text survives an upgrade.
    /// </summary>
    public string TitleTemplate { get; set; } = "{{seasonName}}";
    public string SubtitleTemplate { get; set; } = "TOP {{count}} • {{statName}}";
    public string RankTemplate { get; set; } = "{{rank}}";
    public string? CustomCss { get; set; }
    public string GamesTemplate { get; set; } = "{{games}} GP";
    public string WinRateTemplate { get; set; } = "{{winRate}} WR";
    public int DefaultCount { get; set; } = 5;
    public bool ShowChampion { get; set; } = true;
    /// <summary>
    /// A raw rgb value with 10% alpha, unlike the var(--lb-...) colors used elsewhere in this
    /// class.
    /// </summary>
    public ColorStyleV2 LeaderBackground { get; set; } = new("rgb(241 255 81 / 10%)");
    public ColorStyleV2 LeaderAccent { get; set; } = new("var(--lb-overlay-highlight)");
    /// <summary>
    /// Starts at 1.1, matching the ConfigFileVersion attribute, so a new instance already counts as
    /// current.
    /// </summary>
    public Version FileVersion { get; set; } = new Version(1, 1);
    public void UpdateFileVersion(Version previous)
    {
        // Files at 1.1 or newer return untouched. For previous 1.0, every element style below is
        // replaced and the version is set to 1.1.
        if(previous >= new Version(1, 1))
            return;
        // A fresh instance supplies the current defaults. Node, DefaultStat, the templates,
        // CustomCss, DefaultCount and ShowChampion are not copied and keep their loaded values.
        var defaults = new SeasonLeaderboardV2();
        Container = defaults.Container;
        Header = defaults.Header;
        Title = defaults.Title;
        Subtitle = defaults.Subtitle;
        Table = defaults.Table;
        ColumnHeader = defaults.ColumnHeader;
        ColumnLabel = defaults.ColumnLabel;
        Row = defaults.Row;
        Rank = defaults.Rank;
        Champion = defaults.Champion;
        Alias = defaults.Alias;
        Value = defaults.Value;
        Games = defaults.Games;
        WinRate = defaults.WinRate;
        Status = defaults.Status;
        LeaderBackground = defaults.LeaderBackground;
        LeaderAccent = defaults.LeaderAccent;
        FileVersion = defaults.FileVersion;
    }
}

/// <summary>
/// Unlike the leaderboard, the editor attribute leaves ReleaseReady unset, and the variant is
/// served at the root route "/".
/// </summary>
[StyleVariant(
    OutDir = "postgame", 
    MinimumFeature = 0, 
    TypeIdentifier = "PostGameTransitionV2",
    Category = "Fullscreen Overlays",
    Uri = "/"
)]
[StyleEditorV2("Post-game Transition", "PostGameTransition")]
[ConfigFileVersion("2.0")]
public class PostGameTransitionV2 : IStyleVariant
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("postGameTransition", "Post-game Transition", "container");
    public ContainerStyleV2 Container { get; set; } = StyleElementDefaultsV2.Container(null, new SizingStyleV2("100vw", Height: "100vh"), new PositionTransformStyleV2("relative"));
    /// <summary>
    /// Absolute at top and left 0 with 100% size, so it fills the relatively positioned Container.
    /// </summary>
    public ContainerElementStyleV2 Layer { get; set; } = StyleElementDefaultsV2.ContainerElement(StyleElementDefaultsV2.Node("postGameTransition.layer", "Transition Layer", "container"), StyleElementDefaultsV2.Container(null, new SizingStyleV2("100%", Height: "100%"), new PositionTransformStyleV2("absolute", Top: "0", Left: "0")));
    /// <summary>
    /// Fixed to the viewport at full size with z-index 9999, so it stacks above the transition
    /// layer and any content with a lower z-index.
    /// </summary>
    public ContainerElementStyleV2 Stinger { get; set; } = StyleElementDefaultsV2.ContainerElement(StyleElementDefaultsV2.Node("postGameTransition.stinger", "Stinger Video", "container"), StyleElementDefaultsV2.Container(null, new SizingStyleV2("100vw", Height: "100vh"), new PositionTransformStyleV2("fixed", Top: "0", Left: "0", ZIndex: "9999")));
    public CombinedViewTransitionType Type { get; set; } = CombinedViewTransitionType.Fade;
    public int DurationMs { get; set; } = 500;
    [AssetPath(StyleAssetType.Stinger)]
    public string StingerUrl { get; set; } = "";
    /// <summary>
    /// The default of 250 is half of DurationMs 500. Both are plain integers with no range check
    /// here.
    /// </summary>
    public int StingerSwapTimeMs { get; set; } = 250;
    public Version FileVersion { get; set; } = new Version(2, 0);
    public string? CustomCss { get; set; }

    /// <summary>
    /// Empty, so any previous version leaves every value, FileVersion included, as loaded.
    /// </summary>
    public void UpdateFileVersion(Version previous)
    {
    }
}
