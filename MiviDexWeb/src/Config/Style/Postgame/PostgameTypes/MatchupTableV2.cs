/*
 * Declares the defaults for a full-screen table of match cards, marked by its StyleVariant
 * attribute with the "/matchup/full" address and "postgame" output folder. It also holds the team
 * and score sub-styles it shares with MatchupOverviewV2. The internal static Box, Element and Text
 * helpers are the common builders: Box makes a sized container, Element wraps a container with an
 * id and label node, and Text pairs an element node with an inner text node.
 * MatchupTeamStyleV2.Create and MatchupScoreStyleV2.Create call these same helpers, so changing a
 * helper's defaults changes every style built from it in both overlays.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using NordeTecIPC.LeagueBroadcast.Commands;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Config.Style.Postgame.PostgameTypes
{
    /// <summary>
    /// Fullscreen overlay that displays a table of upcoming/played matches for the current season.
    /// </summary>
    [StyleVariant(
        MinimumFeature = Feature.OverlayStaticFiles,
        TypeIdentifier = "MatchupTableV2",
        OutDir = "postgame",
        Category = "Fullscreen Overlays",
        Format = StyleVariantFormat.Full,
        Uri = "/matchup/full"
    )]
    [ConfigFileVersion("2.0")]
    [StyleEditorV2("Matchup Table", "MatchupTable")]
    public class MatchupTableV2 : IStyleVariant
    {
        public string CustomCss { get; set; }

        [JsonPropertyName("_node")]
        public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("matchupTable", "Matchup Table");

        public ContainerStyleV2 Container { get; set; } =
            Box("100vw", "100vh", "flex", "column", "1.5rem", "3rem", "#07101A");

        /// <summary>
        /// Header is a flex column with a .4rem gap; padding and background fall back to the Box
        /// defaults of empty and transparent.
        /// </summary>
        public ContainerElementStyleV2 Header { get; set; } =
            Element("matchupTable.header", "Header", Box("100%", "auto", "flex", "column", ".4rem"));

        /// <summary>
        /// Title and Subtitle take Text's default alignment of left, whereas the overview centres
        /// them.
        /// </summary>
        public TextElementStyleV2 Title { get; set; } =
            Text("matchupTable.title", "Title", "#FFFFFF", "900", "3.5rem");

        public TextElementStyleV2 Subtitle { get; set; } =
            Text("matchupTable.subtitle", "Subtitle", "#AEBCCD", "700", "1rem");

        public ContainerElementStyleV2 Grid { get; set; } =
            Element("matchupTable.grid", "Match Grid", Box("100%", "100%", "grid", gap: "1rem"));

        /// <summary>
        /// All eight Box arguments are given positionally: width 100%, auto height, flex column,
        /// .9rem gap, 1.25rem padding, background, then border colour.
        /// </summary>
        public ContainerElementStyleV2 Card { get; set; } =
            Element("matchupTable.card", "Match Card", Box("100%", "auto", "flex", "column", ".9rem", "1.25rem", "#0D1A28", "#FFFFFF20"));

        public TextElementStyleV2 Date { get; set; } =
            Text("matchupTable.card.date", "Match Date", "#D5DEEA", "700", ".8rem", "center");

        public MatchupTeamStyleV2 Team { get; set; } =
            MatchupTeamStyleV2.Create("matchupTable.card.team", "Team", "4rem");

        public TextElementStyleV2 Versus { get; set; } =
            Text("matchupTable.card.versus", "Versus", "#AEBCCD", "800", ".75rem", "center");

        public MatchupScoreStyleV2 Score { get; set; } =
            MatchupScoreStyleV2.Create("matchupTable.card.score");

        /// <summary>
        /// Columns and Gap are plain values kept next to the Grid element, whose own Box gap is set
        /// separately to the same 1rem.
        /// </summary>
        public int Columns { get; set; } = 3;

        public string Gap { get; set; } = "1rem";

        public string TitleTemplate { get; set; } = "{{seasonName}}";

        /// <summary>
        /// Placeholders sit in double braces; the bullet is literal text between the time and the
        /// match count.
        /// </summary>
        public string SubtitleTemplate { get; set; } = "{{matchDateShort}} {{firstMatchTime24h30minBefore}} • {{matchCount}} Matches";

        public string DateTimeTemplate { get; set; } = "{{time24h}}";

        public string TeamNameTemplate { get; set; } = "{{teamTag}}";

        public string VersusText { get; set; } = "VS";

        public ColorStyleV2 UpcomingBackground { get; set; } = new("#F6C85F20");

        public ColorStyleV2 UpcomingBorder { get; set; } = new("#F6C85F");

        public Version FileVersion { get; set; } = new Version(2, 0);

        public void UpdateFileVersion(Version previous)
        {
        }

        /// <summary>
        /// Builds a container from a display value such as flex or grid, an optional flex direction
        /// and gap, and CSS size, padding and colours. Every box gets a .35rem corner radius and a
        /// border in the given colour, transparent by default. The padding default is an empty
        /// string, not null.
        /// </summary>
        internal static ContainerStyleV2 Box(
            string width,
            string height,
            string layout,
            string direction = null,
            string gap = null,
            string padding = "",
            string background = "transparent",
            string border = "transparent")
        {
            return StyleElementDefaultsV2.Container(
                new LayoutStyleV2(layout, direction: direction, gap: gap, padding: padding),
                new SizingStyleV2(width, height: height),
                background: new ColorStyleV2(background),
                border: new BorderStyleV2(new ColorStyleV2(border), radius: ".35rem"));
        }

        /// <summary>
        /// Pairs a Node built from id and label with an already built container, so callers usually
        /// nest a Box call as the third argument.
        /// </summary>
        internal static ContainerElementStyleV2 Element(string id, string label, ContainerStyleV2 container)
        {
            return StyleElementDefaultsV2.ContainerElement(
                StyleElementDefaultsV2.Node(id, label),
                container);
        }

        /// <summary>
        /// Creates two nodes: the element itself under id and label, and an inner text node under
        /// id + ".text" with label + " Text", for example "matchupTable.title.text" and "Title
        /// Text". The font family is always the CSS variable --lb-global-font, so only colour,
        /// weight, size and alignment vary per call.
        /// </summary>
        internal static TextElementStyleV2 Text(string id, string label, string color, string weight, string size, string align = "left")
        {
            return StyleElementDefaultsV2.TextElement(
                StyleElementDefaultsV2.Node(id, label),
                StyleElementDefaultsV2.Text(
                    StyleElementDefaultsV2.Node(id + ".text", label + " Text", "text"),
                    new ColorStyleV2(color),
                    "var(--lb-global-font)",
                    weight,
                    size,
                    align));
        }
    }

    public class MatchupTeamStyleV2
    {
        public MatchupTeamStyleV2(StyleNodeMeta node, ContainerStyleV2 container, ImageElementStyleV2 icon, TextElementStyleV2 name)
        {
            Node = node;
            Container = container;
            Icon = icon;
            Name = name;
        }

        [JsonPropertyName("_node")]
        public StyleNodeMeta Node { get; set; }

        public ContainerStyleV2 Container { get; set; }

        public ImageElementStyleV2 Icon { get; set; }

        public TextElementStyleV2 Name { get; set; }

        /// <summary>
        /// Builds a flex column with a .45rem gap holding an icon and a centred name. iconSize sets
        /// both width and height of the image and of its container, so "4rem" gives a 4rem square
        /// with a 50% corner radius. The ids grow from id: "matchupTable.card.team" yields ".icon",
        /// ".icon.image" and ".name" children.
        /// </summary>
        public static MatchupTeamStyleV2 Create(string id, string label, string iconSize)
        {
            return new MatchupTeamStyleV2(
                StyleElementDefaultsV2.Node(id, label),
                MatchupTableV2.Box("100%", "auto", "flex", "column", ".45rem"),
                StyleElementDefaultsV2.ImageElement(
                    StyleElementDefaultsV2.Node(id + ".icon", "Team Icon"),
                    StyleElementDefaultsV2.Image(
                        StyleElementDefaultsV2.Node(id + ".icon.image", "Team Icon Image", "image"),
                        new SizingStyleV2(iconSize, height: iconSize),
                        "cover",
                        "center"),
                    StyleElementDefaultsV2.Container(
                        size: new SizingStyleV2(iconSize, height: iconSize),
                        border: new BorderStyleV2(new ColorStyleV2("#FFFFFF24"), radius: "50%"))),
                MatchupTableV2.Text(id + ".name", "Team Name", "#FFFFFF", "800", "1rem", "center"));
        }
    }

    public class MatchupScoreStyleV2
    {
        public MatchupScoreStyleV2(
            StyleNodeMeta node,
            ContainerStyleV2 container,
            TextElementStyleV2 value,
            ColorStyleV2 winnerColor,
            ColorStyleV2 loserColor,
            ColorStyleV2 neutralColor,
            ScoreDisplayMode displayMode,
            ScoreDotBorderMode borderMode,
            string dotSize,
            ColorStyleV2 emptyColor)
        {
            Node = node;
            Container = container;
            Value = value;
            WinnerColor = winnerColor;
            LoserColor = loserColor;
            NeutralColor = neutralColor;
            DisplayMode = displayMode;
            BorderMode = borderMode;
            DotSize = dotSize;
            EmptyColor = emptyColor;
        }

        [JsonPropertyName("_node")]
        public StyleNodeMeta Node { get; set; }

        public ContainerStyleV2 Container { get; set; }

        public TextElementStyleV2 Value { get; set; }

        public ColorStyleV2 WinnerColor { get; set; }

        public ColorStyleV2 LoserColor { get; set; }

        public ColorStyleV2 NeutralColor { get; set; }

        public ScoreDisplayMode DisplayMode { get; set; }

        public ScoreDotBorderMode BorderMode { get; set; }

        public string DotSize { get; set; }

        public ColorStyleV2 EmptyColor { get; set; }

        /// <summary>
        /// Every score style starts in dot mode with borders always shown, .85rem dots, a 2rem-high
        /// flex box with a .5rem gap, and separate winner, loser and neutral colours; the winner
        /// colour is the same string as UpcomingBorder. Only the id varies, and the label is always
        /// "Score".
        /// </summary>
        public static MatchupScoreStyleV2 Create(string id)
        {
            return new MatchupScoreStyleV2(
                StyleElementDefaultsV2.Node(id, "Score"),
                MatchupTableV2.Box("100%", "2rem", "flex", gap: ".5rem"),
                MatchupTableV2.Text(id + ".value", "Score Value", "#FFFFFF", "900", "1.5rem", "center"),
                new ColorStyleV2("#F6C85F"),
                new ColorStyleV2("#78879A"),
                new ColorStyleV2("#FFFFFF"),
                ScoreDisplayMode.Dots,
                ScoreDotBorderMode.Always,
                ".85rem",
                new ColorStyleV2("#FFFFFF25"));
        }
    }
}
