/*
 * Defines the Season Spotlight fullscreen overlay: a player identity block with portrait and
 * names, a grid of headline stat cells, and a champion pool whose entries come from
 * SeasonChampionStyleV2. Nearly every element is built by SeasonStatsDefaultsV2 helpers with
 * dotted ids under "seasonSpotlight". UpdateFileVersion upgrades in two tiers: a full style reset
 * for files older than 1.1 and a partial one for 1.1. Both tiers take values from a freshly built
 * default instance.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Postgame.PostgameTypes;
[StyleVariant(
    OutDir = "postgame",
    MinimumFeature = 0,
    TypeIdentifier = "SeasonSpotlightV2",
    Category = "Fullscreen Overlays",
    Uri = "/season/spotlight"
)]
[StyleEditorV2("Season Spotlight", "SeasonSpotlight", ReleaseReady = true)]
[ConfigFileVersion("1.2")]
public class SeasonSpotlightV2 : IStyleVariant
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("seasonSpotlight", "Season Spotlight", "container");
    public ContainerStyleV2 Container { get; set; } = SeasonStatsDefaultsV2.Box("100vw", "100vh", "flex", "column", "6vh", "0 7vw", "var(--lb-overlay-surface-opaque)", "transparent", null, "center", SeasonStatsDefaultsV2.Animation());
    /// <summary>
    /// The border color is the brand color, but borderWidth "0 0 .2vh" draws only a bottom edge,
    /// with radius 0. The 4vh bottom padding keeps the names off that line.
    /// </summary>
    public ContainerElementStyleV2 Identity { get; set; } = SeasonStatsDefaultsV2.Element("seasonSpotlight.identity", "Identity", SeasonStatsDefaultsV2.Box("100%", "auto", "flex", null, "3vh", "0 0 4vh", "transparent", "var(--lb-overlay-brand-primary)", "center", null, null, "0 0 .2vh", "0"));
    /// <summary>
    /// Passes "tile" as the champion asset instead of Image's default "square", with no border
    /// width and the small radius.
    /// </summary>
    public ImageElementStyleV2 Portrait { get; set; } = SeasonStatsDefaultsV2.Image("seasonSpotlight.identity.portrait", "Signature Champion", "16vh", "transparent", "0", "var(--lb-radius-sm)", "tile");
    public ContainerElementStyleV2 Names { get; set; } = SeasonStatsDefaultsV2.Element("seasonSpotlight.identity.names", "Names", SeasonStatsDefaultsV2.Box("100%", "auto", "flex", "column", "1vh"));
    public TextElementStyleV2 Title { get; set; } = SeasonStatsDefaultsV2.Text("seasonSpotlight.title", "Player Name", "var(--lb-overlay-text-primary)", "900", "9vh", "left", "-.02em");
    public TextElementStyleV2 Subtitle { get; set; } = SeasonStatsDefaultsV2.Text("seasonSpotlight.subtitle", "Subtitle", "var(--lb-overlay-text-muted)", "700", "2vh", "left", ".045em");
    public ContainerElementStyleV2 Stats { get; set; } = SeasonStatsDefaultsV2.Element("seasonSpotlight.stats", "Headline Stats", SeasonStatsDefaultsV2.Box("100%", "auto", "grid", null, "0"));
    /// <summary>
    /// Built as a list node (IsList true) with the staggered slide-up entrance. The borderWidth "0
    /// 0 0 1px" gives each cell only a left divider.
    /// </summary>
    public ContainerElementStyleV2 StatCard { get; set; } = SeasonStatsDefaultsV2.ListElement("seasonSpotlight.stat", "Stat Cell", SeasonStatsDefaultsV2.Box("100%", "auto", "flex", "column", "1vh", "0 2vh", "transparent", "var(--lb-overlay-divider)", null, null, SeasonStatsDefaultsV2.StaggeredAnimation(), "0 0 0 1px", "0"));
    public TextElementStyleV2 StatLabel { get; set; } = SeasonStatsDefaultsV2.Text("seasonSpotlight.stat.label", "Stat Label", "var(--lb-overlay-text-muted)", "700", "1.5vh", "left", ".045em");
    /// <summary>
    /// Falls back to Text's defaults of left alignment and empty letter spacing.
    /// </summary>
    public TextElementStyleV2 StatValue { get; set; } = SeasonStatsDefaultsV2.Text("seasonSpotlight.stat.value", "Stat Value", "var(--lb-overlay-text-primary)", "900", "5.5vh");
    public ContainerElementStyleV2 ChampionPool { get; set; } = SeasonStatsDefaultsV2.Element("seasonSpotlight.champions", "Champion Pool", SeasonStatsDefaultsV2.Box("100%", "auto", "flex", "column", "2vh"));
    public TextElementStyleV2 ChampionPoolLabel { get; set; } = SeasonStatsDefaultsV2.Text("seasonSpotlight.champions.label", "Champion Pool Label", "var(--lb-overlay-text-muted)", "700", "1.5vh", "left", ".045em");
    public ContainerElementStyleV2 ChampionList { get; set; } = SeasonStatsDefaultsV2.Element("seasonSpotlight.champions.list", "Champion List", SeasonStatsDefaultsV2.Box("100%", "auto", "flex", null, "2vh"));
    /// <summary>
    /// Entry ids derive from this prefix, giving "seasonSpotlight.champions.entry.icon", ".name"
    /// and ".record" children.
    /// </summary>
    public SeasonChampionStyleV2 Champion { get; set; } = SeasonChampionStyleV2.Create("seasonSpotlight.champions.entry");
    public TextElementStyleV2 Status { get; set; } = SeasonStatsDefaultsV2.Text("seasonSpotlight.status", "Loading and Empty State", "var(--lb-overlay-text-secondary)", "700", "2.4vh", "center");
    public string TitleTemplate { get; set; } = "{{alias}}";
    public string SubtitleTemplate { get; set; } = "{{seasonName}} • {{games}} GAMES";
    public string ChampionRecordTemplate { get; set; } = "{{games}} GP • {{winRate}} WR";
    public string? CustomCss { get; set; }
    /// <summary>
    /// Defaults to eight stat columns. This value is reset on an upgrade from before 1.1, but
    /// VisibleChampions and ShowPortrait are not.
    /// </summary>
    public int StatColumns { get; set; } = 8;
    public int VisibleChampions { get; set; } = 5;
    public bool ShowPortrait { get; set; } = true;
    public Version FileVersion { get; set; } = new Version(1, 2);
    public void UpdateFileVersion(Version previous)
    {
        // Built before the version checks, so a default instance is created even when nothing
        // changes.
        var defaults = new SeasonSpotlightV2();
        // Previous 1.1 resets Portrait, StatCard and Champion and sets the version to 1.2.
        // Previous 1.2 or later returns with no change. Previous 1.0 falls through to the full
        // reset below.
        if(previous >= new Version(1, 1))
        {
            if(previous < new Version(1, 2))
            {
                Portrait = defaults.Portrait;
                StatCard = defaults.StatCard;
                Champion = defaults.Champion;
                FileVersion = defaults.FileVersion;
            }

            return;
        }

        // Full reset for files before 1.1. Node, TitleTemplate, CustomCss, VisibleChampions and
        // ShowPortrait keep their loaded values.
        Container = defaults.Container;
        Identity = defaults.Identity;
        Portrait = defaults.Portrait;
        Names = defaults.Names;
        Title = defaults.Title;
        Subtitle = defaults.Subtitle;
        Stats = defaults.Stats;
        StatCard = defaults.StatCard;
        StatLabel = defaults.StatLabel;
        StatValue = defaults.StatValue;
        ChampionPool = defaults.ChampionPool;
        ChampionPoolLabel = defaults.ChampionPoolLabel;
        ChampionList = defaults.ChampionList;
        Champion = defaults.Champion;
        Status = defaults.Status;
        // Only these two templates are reset, so a customised TitleTemplate survives even this
        // full upgrade.
        SubtitleTemplate = defaults.SubtitleTemplate;
        ChampionRecordTemplate = defaults.ChampionRecordTemplate;
        StatColumns = defaults.StatColumns;
        FileVersion = defaults.FileVersion;
    }
}

/// <summary>
/// Groups a champion entry's container, icon, name and record styles under one node, serialized as
/// "_node" like the variants.
/// </summary>
public class SeasonChampionStyleV2(StyleNodeMeta node, ContainerStyleV2 container, ImageElementStyleV2 icon, TextElementStyleV2 name, TextElementStyleV2 record)
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;
    public ContainerStyleV2 Container { get; set; } = container;
    public ImageElementStyleV2 Icon { get; set; } = icon;
    public TextElementStyleV2 Name { get; set; } = name;
    public TextElementStyleV2 Record { get; set; } = record;
    /// <summary>
    /// Uses a list node so the entry can repeat. The box is a centered column with zero border
    /// width and radius, and the icon is a 9vh tile with a 1px border.
    /// </summary>
    public static SeasonChampionStyleV2 Create(string id) => new(
        SeasonStatsDefaultsV2.ListNode(id, "Champion Entry"),
        SeasonStatsDefaultsV2.Box("auto", "auto", "flex", "column", "1vh", "", "transparent", "transparent", "center", null, null, "0", "0"),
        SeasonStatsDefaultsV2.Image($"{id}.icon", "Champion Icon", "9vh", "var(--lb-overlay-border-subtle)", "1px", "var(--lb-radius-sm)", "tile"),
        SeasonStatsDefaultsV2.Text($"{id}.name", "Champion Name", "var(--lb-overlay-text-primary)", "800", "1.8vh", "center"),
        SeasonStatsDefaultsV2.Text($"{id}.record", "Champion Record", "var(--lb-overlay-text-secondary)", "700", "1.5vh", "center"));
}
