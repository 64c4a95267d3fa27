/*
 * Defines the serializable style settings for a teamfight timeline overlay, in two variants that
 * the StyleVariant attributes register under "TeamfightTimeline" and "TeamfightTimelineV2". The
 * older TeamfightTimelineStyle sets every default inside its constructor using pixel sizes and
 * flat Arial text styles. TeamfightTimelineV2 builds a tree of nodes from property initializers
 * through StyleElementDefaultsV2, and gives each node a dotted id under the root
 * "teamfightTimeline". The small V2 classes describe one team panel and a track-and-fill bar, and
 * CreateTeam reuses the bar as the damage bar. Both variants are at file version 1.0, and their
 * UpdateFileVersion hooks are empty.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes
{
    /// <summary>
    /// Groups the element styles for one player row in a team-fight damage view. Each property
    /// starts from the matching primary-constructor parameter and can be replaced afterward.
    /// </summary>
    public class TeamFightDamagePlayerStyleV2(StyleNodeMeta node, ContainerStyleV2 container, ImageElementStyleV2 ultimate, TextElementStyleV2 ultimateCooldown, TextElementStyleV2 damage, TeamFightHealthStyleV2 health, ImageElementStyleV2 champion, TextElementStyleV2 respawn, ImageStyleV2 summonerSpell)
    {
        /// <summary>
        /// Serialized as "_node" rather than "Node", so the JSON key keeps the leading underscore
        /// that marks node metadata apart from style fields.
        /// </summary>
        [JsonPropertyName("_node")]
        public StyleNodeMeta Node { get; set; } = node;
        public ContainerStyleV2 Container { get; set; } = container;
        public ImageElementStyleV2 Ultimate { get; set; } = ultimate;
        public TextElementStyleV2 UltimateCooldown { get; set; } = ultimateCooldown;
        public TextElementStyleV2 Damage { get; set; } = damage;
        /// <summary>
        /// Health uses the same track-and-fill bar type that TeamfightTimelineV2 uses for its
        /// per-team damage bars.
        /// </summary>
        public TeamFightHealthStyleV2 Health { get; set; } = health;
        public ImageElementStyleV2 Champion { get; set; } = champion;
        public TextElementStyleV2 Respawn { get; set; } = respawn;
        public ImageStyleV2 SummonerSpell { get; set; } = summonerSpell;
    }

    /// <summary>
    /// Describes a bar as a track color behind a fill color, plus a CSS height and corner radius.
    /// CreateTeam, for example, passes "1.8rem" and "2px".
    /// </summary>
    public class TeamFightHealthStyleV2(StyleNodeMeta node, ColorStyleV2 trackColor, ColorStyleV2 fillColor, string height, string borderRadius)
    {
        /// <summary>
        /// Uses the same "_node" key convention as the other V2 style classes, so the node metadata
        /// stays apart from the style fields in JSON.
        /// </summary>
        [JsonPropertyName("_node")]
        public StyleNodeMeta Node { get; set; } = node;
        public ColorStyleV2 TrackColor { get; set; } = trackColor;
        public ColorStyleV2 FillColor { get; set; } = fillColor;
        public string Height { get; set; } = height;
        public string BorderRadius { get; set; } = borderRadius;
    }

    /// <summary>
    /// The older, flat variant. Its TypeIdentifier "TeamfightTimeline" is the one listed in the
    /// StyleEditorV2 attribute on TeamfightTimelineV2.
    /// </summary>
    [StyleVariant(OutDir = "ingame", TypeIdentifier = "TeamfightTimeline", Category = "Graphs")]
    [ConfigFileVersion("1.0")]
    public class TeamfightTimelineStyle : IStyleVariant
    {
        public GlobalPosition Position { get; set; }
        public LayoutStyle Layout { get; set; }

        public ColorStyle Background { get; set; }
        public BorderStyle Border { get; set; }

        public ColorStyle HeaderBackground { get; set; }
        public TextStyle TitleText { get; set; }
        public TextStyle TimeText { get; set; }

        public TextStyle PlayerNameText { get; set; }
        public TextStyle DamageValueText { get; set; }
        public ColorStyle BlueTeamColor { get; set; }
        public ColorStyle RedTeamColor { get; set; }
        public ChampionIconStyle ChampionIcon { get; set; }
        public ColorStyle KillFeedBackground { get; set; }
        public TextStyle KillFeedTimeText { get; set; }
        public ColorStyle ChartGridColor { get; set; }
        public TextStyle TabText { get; set; }
        public ColorStyle TabActiveBackground { get; set; }
        public ColorStyle TabInactiveBackground { get; set; }

        public string OverviewLabel { get; set; }
        public string TimelineLabel { get; set; }

        /// <summary>
        /// Nested record for the marker drawn beside a death. The constructor sets a 16px square
        /// with a red tint and leaves Source as an empty string.
        /// </summary>
        public record TeamfightDeathIconStyle(string Source, string Width, string Height, ColorStyle Color);
        public TeamfightDeathIconStyle DeathIcon { get; set; }

        public TextStyle ChartLegendText { get; set; }
        public TextStyle ChartAxisText { get; set; }
        public TextStyle ChartStatsText { get; set; }

        /// <summary>
        /// Length of the overview phase in milliseconds; TimelineDurationMs is the matching length
        /// for the timeline phase.
        /// </summary>
        public int OverviewDurationMs { get; set; }

        public int TimelineDurationMs { get; set; }

        /// <summary>
        /// Maximum number of kill entries shown at once in the kill feed; the constructor sets it
        /// to 5.
        /// </summary>
        public int KillsPerPage { get; set; }

        /// <summary>
        /// The hook has no body, so no stored value is rewritten when an older file version is
        /// loaded.
        /// </summary>
        public void UpdateFileVersion(Version previous) { }
        /// <summary>
        /// Starts at 1.0, the same version declared by the ConfigFileVersion attribute on this
        /// class.
        /// </summary>
        public Version FileVersion { get; set; } = new(1, 0);

        /// <summary>
        /// Assigns every property of the class, so a new instance has a value in each field before
        /// it is serialized or edited.
        /// </summary>
        public TeamfightTimelineStyle()
        {
            Position = new GlobalPosition(ContentAlign.CENTER, "0px", "0px");
            Layout = new LayoutStyle(
                "0px",
                "0px",
                new BorderStyle("0px", "none", new ColorStyle("transparent"), "0px"),
                "260px",
                "770px",
                "");

            // Main container — near-black
            Background = new ColorStyle("rgba(0,0,0,0.9)");
            Border = new BorderStyle("1px", "solid", new ColorStyle("rgba(255,255,255,0.2)"), "0px");

            // Header: title + time
            HeaderBackground = new ColorStyle("rgba(255,255,255,0.05)");
            // The trailing null, false, default, default arguments are shared by every TextStyle
            // in this constructor; only the font, weight, size, alignment and color change from
            // one text style to another.
            TitleText = new TextStyle("Arial", "700", "12px", "left", new ColorStyle("#ffffff"), null, false, default, default);
            TimeText = new TextStyle("Arial", "400", "13px", "left", new ColorStyle("#ffffff"), null, false, default, default);

            // TABS
            TabText = new TextStyle("Arial", "400", "11px", "left", new ColorStyle("#ffffff"), null, false, default, default);
            // The active tab uses 0.25 white opacity and the inactive tab 0.08, which is the only
            // thing that tells the selected tab apart.
            TabActiveBackground = new ColorStyle("rgba(255,255,255,0.25)");
            TabInactiveBackground = new ColorStyle("rgba(255,255,255,0.08)");
            // The tab captions are stored as plain strings, so a layout can rename or translate
            // them without touching the text styles.
            OverviewLabel = "OVERVIEW";
            TimelineLabel = "TIMELINE";

            // PLAYER ROWS
            PlayerNameText = new TextStyle("Arial", "400", "14px", "left", new ColorStyle("#ffffff"), null, false, default, default);
            DamageValueText = new TextStyle("Arial", "600", "14px", "right", new ColorStyle("#ffffff"), null, false, default, default);
            // The team colors are built from the Team enum rather than a color string, so the
            // actual colors come from how ColorStyle resolves each team.
            BlueTeamColor = new ColorStyle(Team.BLUE);
            RedTeamColor = new ColorStyle(Team.RED);

            // A 28px square champion icon with the ROUND icon type and a translucent white border.
            ChampionIcon = new ChampionIconStyle(
                "0px",
                "0px",
                new BorderStyle("1px", "solid", new ColorStyle("rgba(255,255,255,0.25)"), "50%"),
                "28px",
                "28px",
                "",
                ObjectFit.CONTAIN,
                1.0f,
                ChampionIconType.ROUND);

            DeathIcon = new TeamfightDeathIconStyle
            (
                Source: "",
                Width: "16px",
                Height: "16px",
                Color: new ColorStyle("#ef4444")
            );

            // KILL FEED
            KillFeedBackground = new ColorStyle("rgba(255,255,255,0.08)");
            KillFeedTimeText = new TextStyle("Arial", "400", "11px", "left", new ColorStyle("#ffffff"), null, false, default, default);

            // CHART
            ChartGridColor = new ColorStyle("rgba(255,255,255,0.15)");
            ChartLegendText = new TextStyle("Arial", "500", "14px", "left", new ColorStyle("#ffffff"), null, false, default, default);
            // The axis labels are the only chart text drawn at 80% white; the legend and stats
            // text use solid white.
            ChartAxisText = new TextStyle("Arial", "500", "11px", "left", new ColorStyle("rgba(255,255,255,0.8)"), null, false, default, default);
            ChartStatsText = new TextStyle("Arial", "400", "11px", "left", new ColorStyle("#ffffff"), null, false, default, default);

            // Phase durations
            OverviewDurationMs = 6000;   // 6 seconds overview before timeline starts
            TimelineDurationMs = 5000;    // 5 seconds timeline display

            KillsPerPage = 5;
        }
    }

    /// <summary>
    /// The V2 variant. Its StyleEditorV2 attribute names the editor "Teamfight Timeline" and lists
    /// the older "TeamfightTimeline" identifier.
    /// </summary>
    [StyleVariant(OutDir = "ingame", TypeIdentifier = "TeamfightTimelineV2", Category = "Graphs")]
    [StyleEditorV2("Teamfight Timeline", ["TeamfightTimeline"])]
    [ConfigFileVersion("1.0")]
    public class TeamfightTimelineV2 : IStyleVariant
    {
        /// <summary>
        /// Has no initializer, so it stays null unless a layout supplies custom CSS.
        /// </summary>
        public string CustomCss { get; set; }

        /// <summary>
        /// The root node id. Every child node id built below extends it with a dot, such as
        /// "teamfightTimeline.header".
        /// </summary>
        [JsonPropertyName("_node")]
        public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("teamfightTimeline", "Teamfight Timeline");
        /// <summary>
        /// A column flex container. The "18rem" in its fourth sizing slot equals the header's
        /// 2.75rem plus the 15.25rem used by the overview and chart panels in that same slot.
        /// </summary>
        public ContainerStyleV2 Container { get; set; } = StyleElementDefaultsV2.Container(
            layout: new LayoutStyleV2("flex", "column", null, null, null, null, null, null, null, "", ""),
            sizing: new SizingStyleV2("50rem", "", "", "18rem", "", ""),
            position: new PositionTransformStyleV2("absolute", "", "50%", "0px", "", "", "50%", ""),
            background: new ColorStyleV2("#07101AF2"),
            border: new BorderStyleV2(new ColorStyleV2("#FFFFFF26"), "1px", "solid", "0px")
        );

        /// <summary>
        /// The border width "0 0 1px 0" follows CSS shorthand order (top, right, bottom, left), so
        /// only a 1px line under the header is drawn. Space-between spreads the header's items to
        /// both edges.
        /// </summary>
        public ContainerElementStyleV2 Header { get; set; } = StyleElementDefaultsV2.ContainerElement(
            node: StyleElementDefaultsV2.Node("teamfightTimeline.header", "Header"),
            container: StyleElementDefaultsV2.Container(
                layout: new LayoutStyleV2("flex", null, null, null, null, null, null, "space-between", "center", "0.65rem 1rem", ""),
                sizing: new SizingStyleV2("100%", "", "", "2.75rem", "", ""),
                background: new ColorStyleV2("#0D1A28"),
                border: new BorderStyleV2(new ColorStyleV2("#FFFFFF1F"), "0 0 1px 0", "solid", "0px")
            )
        );

        /// <summary>
        /// These three text styles go through the Text helper, which fixes the node tag to "text"
        /// and changes only color, weight and size.
        /// </summary>
        public TextStyleV2 Title { get; set; } = Text("teamfightTimeline.title", "Title", "#FFFFFF", "800", "0.75rem");
        public TextStyleV2 Time { get; set; } = Text("teamfightTimeline.time", "Fight Time", "#B6C1D1", "600", "0.72rem");
        public TextStyleV2 Tab { get; set; } = Text("teamfightTimeline.tab", "Panel Tabs", "#FFFFFF", "700", "0.6rem");

        /// <summary>
        /// The grid template "1fr 11rem 1fr" puts a fixed 11rem middle column between two side
        /// columns that share the remaining width equally, with a 1rem gap between columns.
        /// </summary>
        public ContainerElementStyleV2 Overview { get; set; } = StyleElementDefaultsV2.ContainerElement(
            node: StyleElementDefaultsV2.Node("teamfightTimeline.overview", "Fight Overview", fieldOffset: 1),
            container: StyleElementDefaultsV2.Container(
                layout: new LayoutStyleV2("grid", null, "1fr 11rem 1fr", null, "1rem", null, null, null, null, "0.85rem 1rem", ""),
                sizing: new SizingStyleV2("100%", "", "", "15.25rem", "", "")
            )
        );

        /// <summary>
        /// The team accent passed here drives both the damage text color and the damage bar fill.
        /// </summary>
        public TeamfightTimelineTeamStyleV2 BlueTeam { get; set; } = CreateTeam("blue", "Blue Team", "var(--lb-side-blue)");
        /// <summary>
        /// Built from the same CreateTeam template as BlueTeam, so any layout change to one team
        /// panel applies to both.
        /// </summary>
        public TeamfightTimelineTeamStyleV2 RedTeam { get; set; } = CreateTeam("red", "Red Team", "var(--lb-side-red)");

        /// <summary>
        /// A column flex list that separates entries with a 0.35rem gap and fills its parent in
        /// both sizing slots over a faint white background.
        /// </summary>
        public ContainerElementStyleV2 KillFeed { get; set; } = StyleElementDefaultsV2.ContainerElement(
            node: StyleElementDefaultsV2.Node("teamfightTimeline.killFeed", "Kill Feed", fieldOffset: 1),
            container: StyleElementDefaultsV2.Container(
                layout: new LayoutStyleV2("flex", "column", null, null, "0.35rem", null, null, null, null, "", ""),
                sizing: new SizingStyleV2("100%", "", "", "100%", "", ""),
                background: new ColorStyleV2("#FFFFFF0A")
            )
        );

        /// <summary>
        /// The smallest text in the variant at 0.58rem, sharing the muted grey used by the fight
        /// time and chart labels.
        /// </summary>
        public TextStyleV2 KillTime { get; set; } = Text("teamfightTimeline.killTime", "Kill Time", "#B6C1D1", "600", "0.58rem");

        /// <summary>
        /// Matches the overview panel's 15.25rem height, so switching between the overview and the
        /// chart keeps the container's total height at 18rem.
        /// </summary>
        public ContainerElementStyleV2 Chart { get; set; } = StyleElementDefaultsV2.ContainerElement(
            node: StyleElementDefaultsV2.Node("teamfightTimeline.chart", "Damage Timeline", fieldOffset: 2),
            container: StyleElementDefaultsV2.Container(
                layout: new LayoutStyleV2("flex", "column", null, null, "0.5rem", null, null, null, null, "0.75rem 1rem", ""),
                sizing: new SizingStyleV2("100%", "", "", "15.25rem", "", "")
            )
        );

        public TextStyleV2 ChartLabel { get; set; } = Text("teamfightTimeline.chartLabel", "Chart Labels", "#B6C1D1", "600", "0.65rem");
        /// <summary>
        /// Uses the same translucent white as the outer container border.
        /// </summary>
        public ColorStyleV2 ChartGridColor { get; set; } = new("#FFFFFF26");
        /// <summary>
        /// The team colors are CSS variable references rather than fixed hex values, so they follow
        /// whatever the page defines for --lb-side-blue and --lb-side-red.
        /// </summary>
        public ColorStyleV2 BlueColor { get; set; } = new("var(--lb-side-blue)");
        public ColorStyleV2 RedColor { get; set; } = new("var(--lb-side-red)");

        /// <summary>
        /// These three defaults match the older TeamfightTimelineStyle values, so switching a
        /// layout to this variant keeps the same phase timing and kill paging.
        /// </summary>
        public int OverviewDurationMs { get; set; } = 6000;
        public int TimelineDurationMs { get; set; } = 5000;
        public int KillsPerPage { get; set; } = 5;

        /// <summary>
        /// Starts at 1.0, matching the ConfigFileVersion attribute, and UpdateFileVersion below
        /// performs no migration from earlier versions.
        /// </summary>
        public Version FileVersion { get; set; } = new(1, 0);
        public void UpdateFileVersion(Version previous) { }

        /// <summary>
        /// Builds both team panels from one template, so blue and red differ only in id, label and
        /// accent. Node ids take the form "teamfightTimeline.{id}.…", for example
        /// "teamfightTimeline.blue.damage".
        /// </summary>
        private static TeamfightTimelineTeamStyleV2 CreateTeam(string id, string label, string accent)
        {
            // For the id "red", the prefix is "teamfightTimeline.red", and the child ids become
            // "teamfightTimeline.red.champion", "teamfightTimeline.red.playerName" and so on.
            var prefix = $"teamfightTimeline.{id}";
            // The damage text and the bar fill share the accent, while the bar track stays a fixed
            // faint white. Changing the accent argument therefore recolors both parts of a team's
            // damage display together.
            return new TeamfightTimelineTeamStyleV2(
                node: StyleElementDefaultsV2.Node(prefix, label),
                container: StyleElementDefaultsV2.Container(
                    layout: new LayoutStyleV2("flex", "column", null, null, "0.35rem", null, null, null, null, "", ""),
                    sizing: new SizingStyleV2("100%", "", "", "100%", "", "")
                ),
                champion: StyleElementDefaultsV2.Image(
                    node: StyleElementDefaultsV2.Node($"{prefix}.champion", "Champion Portrait", "image"),
                    sizing: new SizingStyleV2("1.8rem", "", "", "1.8rem", "", "")
                ),
                playerName: Text($"{prefix}.playerName", "Player Name", "#FFFFFF", "700", "0.65rem"),
                damage: Text($"{prefix}.damage", "Damage Value", accent, "800", "0.68rem"),
                damageBar: new TeamFightHealthStyleV2(
                    StyleElementDefaultsV2.Node($"{prefix}.damageBar", "Damage Bar"),
                    trackColor: new ColorStyleV2("#FFFFFF0D"),
                    fillColor: new ColorStyleV2(accent),
                    height: "1.8rem",
                    borderRadius: "2px")
            );
        }

        /// <summary>
        /// Every text node built here is tagged "text" and takes its color, weight and size from
        /// the arguments; any other text property is left to the StyleElementDefaultsV2.Text
        /// defaults.
        /// </summary>
        private static TextStyleV2 Text(string id, string label, string color, string weight, string size) =>
            StyleElementDefaultsV2.Text(StyleElementDefaultsV2.Node(id, label, "text"), new ColorStyleV2(color), fontWeight: weight, fontSize: size);
    }

    /// <summary>
    /// Holds one team's panel: the container, the champion portrait, the player name, the damage
    /// text and the damage bar. Each property starts from its constructor parameter, and Node uses
    /// the "_node" JSON key.
    /// </summary>
    public class TeamfightTimelineTeamStyleV2(StyleNodeMeta node, ContainerStyleV2 container, ImageStyleV2 champion, TextStyleV2 playerName, TextStyleV2 damage, TeamFightHealthStyleV2 damageBar)
    {
        [JsonPropertyName("_node")]
        public StyleNodeMeta Node { get; set; } = node;
        public ContainerStyleV2 Container { get; set; } = container;
        public ImageStyleV2 Champion { get; set; } = champion;
        public TextStyleV2 PlayerName { get; set; } = playerName;
        public TextStyleV2 Damage { get; set; } = damage;
        /// <summary>
        /// Reuses the track-and-fill bar type. CreateTeam sets its fill to the team accent and its
        /// height to the same 1.8rem as the champion portrait.
        /// </summary>
        public TeamFightHealthStyleV2 DamageBar { get; set; } = damageBar;
    }
}
