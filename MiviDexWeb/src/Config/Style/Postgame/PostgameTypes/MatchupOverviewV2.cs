/*
 * Declares the defaults for a full-screen matchup overview, marked by its StyleVariant attribute
 * with the "/matchup/current" address and the "postgame" output folder. Every property starts from
 * a value built either by the internal Box, Element and Text helpers on MatchupTableV2 or directly
 * by StyleElementDefaultsV2. Each element gets a dotted id under "matchupOverview" that follows
 * its nesting, such as "matchupOverview.row.champion.image". The string properties hold
 * double-brace placeholder templates and literal text.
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
    /// Fullscreen overlay that shows the current/next matchup with its teams, games and scores.
    /// </summary>
    [StyleVariant(
        MinimumFeature = Feature.OverlayStaticFiles,
        TypeIdentifier = "MatchupOverviewV2",
        OutDir = "postgame",
        Category = "Fullscreen Overlays",
        Format = StyleVariantFormat.Full,
        Uri = "/matchup/current"
    )]
    [ConfigFileVersion("2.0")]
    [StyleEditorV2("Matchup Overview", "MatchupOverview")]
    public class MatchupOverviewV2 : IStyleVariant
    {
        public string CustomCss { get; set; }

        /// <summary>
        /// Serialised under the JSON key "_node" instead of "Node"; the nested team and score
        /// styles use the same key.
        /// </summary>
        [JsonPropertyName("_node")]
        public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("matchupOverview", "Matchup Overview");

        /// <summary>
        /// Positional Box arguments: 100vw by 100vh, a flex column, 1rem gap, 3rem padding and the
        /// background colour. The border colour falls back to transparent, and the radius is
        /// .35rem.
        /// </summary>
        public ContainerStyleV2 Container { get; set; } =
            MatchupTableV2.Box("100vw", "100vh", "flex", "column", "1rem", "3rem", "#07101A");

        public ContainerElementStyleV2 Header { get; set; } =
            MatchupTableV2.Element("matchupOverview.header", "Header", MatchupTableV2.Box("100%", "auto", "flex", "column", ".4rem", "1.25rem", "#0D1A28"));

        public TextElementStyleV2 Title { get; set; } =
            MatchupTableV2.Text("matchupOverview.title", "Title", "#FFFFFF", "900", "3rem", "center");

        public TextElementStyleV2 Subtitle { get; set; } =
            MatchupTableV2.Text("matchupOverview.subtitle", "Subtitle", "#AEBCCD", "700", "1rem", "center");

        /// <summary>
        /// Passing gap by name skips direction, so direction stays null, padding stays empty and
        /// background stays transparent.
        /// </summary>
        public ContainerElementStyleV2 TeamBar { get; set; } =
            MatchupTableV2.Element("matchupOverview.teams", "Team Bar", MatchupTableV2.Box("100%", "7rem", "grid", gap: "2rem"));

        /// <summary>
        /// Team icons here are 4.5rem square, larger than the 4rem used in the matchup table.
        /// </summary>
        public MatchupTeamStyleV2 Team { get; set; } =
            MatchupTeamStyleV2.Create("matchupOverview.team", "Team", "4.5rem");

        public TextElementStyleV2 Versus { get; set; } =
            MatchupTableV2.Text("matchupOverview.versus", "Versus", "#AEBCCD", "800", ".8rem", "center");

        public ContainerElementStyleV2 Rows { get; set; } =
            MatchupTableV2.Element("matchupOverview.rows", "Game Rows", MatchupTableV2.Box("100%", "100%", "flex", "column", ".6rem"));

        /// <summary>
        /// Each game row is a 5rem-high grid with its own padding, background and border colour
        /// passed by name.
        /// </summary>
        public ContainerElementStyleV2 GameRow { get; set; } =
            MatchupTableV2.Element("matchupOverview.row", "Game Row", MatchupTableV2.Box("100%", "5rem", "grid", gap: "1rem", padding: ".65rem 1rem", background: "#0D1A28", border: "#FFFFFF18"));

        public ContainerElementStyleV2 ChampionList { get; set; } =
            MatchupTableV2.Element("matchupOverview.row.champions", "Champion Picks", MatchupTableV2.Box("100%", "3rem", "flex", gap: ".25rem"));

        /// <summary>
        /// Built directly rather than through Box, so the portrait container has an explicit 3rem
        /// square size and a .2rem corner radius, unlike the 50% radius of the team icons.
        /// </summary>
        public ImageElementStyleV2 Champion { get; set; } = StyleElementDefaultsV2.ImageElement(
            StyleElementDefaultsV2.Node("matchupOverview.row.champion", "Champion Portrait"),
            StyleElementDefaultsV2.Image(
                StyleElementDefaultsV2.Node("matchupOverview.row.champion.image", "Champion Image", "image"),
                new SizingStyleV2("3rem", height: "3rem"),
                "cover",
                "center"),
            StyleElementDefaultsV2.Container(
                size: new SizingStyleV2("3rem", height: "3rem"),
                border: new BorderStyleV2(new ColorStyleV2("#FFFFFF24"), radius: ".2rem")));

        public TextElementStyleV2 Kda { get; set; } =
            MatchupTableV2.Text("matchupOverview.row.kda", "Team KDA", "#D5DEEA", "800", ".85rem", "center");

        public TextElementStyleV2 GameLabel { get; set; } =
            MatchupTableV2.Text("matchupOverview.row.game", "Game Label", "#FFFFFF", "800", ".9rem", "center");

        public MatchupScoreStyleV2 Score { get; set; } =
            MatchupScoreStyleV2.Create("matchupOverview.row.score");

        public TextElementStyleV2 Unplayed { get; set; } =
            MatchupTableV2.Text("matchupOverview.row.unplayed", "Unplayed Game", "#AEBCCD", "600", ".8rem", "center");

        public string TitleTemplate { get; set; } = "{{seasonName}}";

        public string SubtitleTemplate { get; set; } = "{{matchName}} {{matchDate}} {{firstMatchTime24h15minBefore}}";

        public string TeamNameTemplate { get; set; } = "{{teamName}}";

        public string VersusText { get; set; } = "VS";

        /// <summary>
        /// The {{#gameTime}}...{{/gameTime}} pair is written as a Mustache-style section around the
        /// dash and the game time.
        /// </summary>
        public string GameLabelTemplate { get; set; } = "GAME {{gameNumber}} {{#gameTime}} - {{gameTime}}{{/gameTime}}";

        public string UnplayedTemplate { get; set; } = "{{time24h}}";

        public ColorStyleV2 ActiveBackground { get; set; } = new("#FFFFFF12");

        /// <summary>
        /// Matches the ConfigFileVersion("2.0") attribute on the class.
        /// </summary>
        public Version FileVersion { get; set; } = new Version(2, 0);

        public void UpdateFileVersion(Version previous)
        {
        }
    }
}
