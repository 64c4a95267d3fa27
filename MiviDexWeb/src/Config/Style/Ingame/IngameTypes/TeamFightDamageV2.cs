/*
 * Describes the second teamfight damage overlay as a tree of styled nodes whose defaults come from
 * StyleElementDefaultsV2 helpers: a root grid container followed by blue team, event logo and red
 * team styles. Property initializers build the full default tree on every new instance. CreateTeam
 * derives each team's node id prefix and five-column grid, then passes that prefix to
 * CreatePlayer. CreatePlayer builds one player card out of ultimate, cooldown, damage, health,
 * champion, respawn and summoner parts.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using NordeTecIPC.LeagueBroadcast.Commands;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes
{
    [StyleVariant(OutDir = "ingame", MinimumFeature = Feature.None, TypeIdentifier = "TeamFightDamageV2", Category = "Graphs", Format = StyleVariantFormat.ScriptsAndStyles)]
    [StyleEditorV2("Teamfight Damage", "TeamFightDamage")]
    [ConfigFileVersion("1.0")]
    public class TeamFightDamageV2 : IStyleVariant
    {
        /// <summary>
        /// System.Text.Json writes this under the key "_node". Its id "teamfightDamage" is the root
        /// that every child id below extends.
        /// </summary>
        [JsonPropertyName("_node")]
        public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("teamfightDamage", "Teamfight Damage");
        /// <summary>
        /// The grid template "1fr auto 1fr" has three tracks, which line up with the order values
        /// 0, 1 and 2 given to blue team, logo and red team below.
        /// </summary>
        public ContainerStyleV2 Container { get; set; } = StyleElementDefaultsV2.Container(new LayoutStyleV2("grid", null, "1fr auto 1fr", null, "1rem", null, null, null, "end", "0.75rem"), new SizingStyleV2("68rem", "", "", "10.5rem"), new PositionTransformStyleV2("absolute", "", "50%", "0px", "", "", "50%"), new ColorStyleV2("#07101AF2"), new BorderStyleV2(new ColorStyleV2("#FFFFFF24"), "1px", "solid", "0px"));
        /// <summary>
        /// Blue gets order 0 and justify "end", while red gets order 2 and "start", mirroring the
        /// two teams around the logo's order 1.
        /// </summary>
        public TeamFightDamageTeamStyleV2 BlueTeam { get; set; } = CreateTeam("blue", "Blue Team", "var(--lb-side-blue)", "end", 0);
        /// <summary>
        /// Logo ids follow the root id, as teamfightDamage.logo and teamfightDamage.logo.image. The
        /// image uses contain fit inside a centered flex box.
        /// </summary>
        public ImageElementStyleV2 EventLogo { get; set; } = StyleElementDefaultsV2.ImageElement(StyleElementDefaultsV2.Node("teamfightDamage.logo", "Event Logo", order: 1), StyleElementDefaultsV2.Image(StyleElementDefaultsV2.Node("teamfightDamage.logo.image", "Logo Image", "image"), new SizingStyleV2("4rem", "", "", "4rem"), "contain", "center"), StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", null, null, null, null, null, null, "center", "center"), new SizingStyleV2("5rem", "", "", "100%")));
        public TeamFightDamageTeamStyleV2 RedTeam { get; set; } = CreateTeam("red", "Red Team", "var(--lb-side-red)", "start", 2);
        /// <summary>
        /// Stays null unless a loaded file or a caller sets it.
        /// </summary>
        public string? CustomCss { get; set; }

        public System.Version FileVersion { get; set; } = new System.Version(1, 0);
        /// <summary>
        /// Nothing is migrated at version 1.0: previous is ignored and FileVersion keeps the loaded
        /// value.
        /// </summary>
        public void UpdateFileVersion(System.Version previous)
        {
        }

        /// <summary>
        /// For example, id "blue" gives the prefix teamfightDamage.blue and a team node labeled
        /// Blue Team at order 0. The team also gets a grid of five equal minmax(0, 1fr) columns
        /// using the given justify value, and a single player card style.
        /// </summary>
        private static TeamFightDamageTeamStyleV2 CreateTeam(string id, string label, string accent, string justify, int order)
        {
            string prefix = "teamfightDamage." + id;
            return new TeamFightDamageTeamStyleV2(StyleElementDefaultsV2.Node(prefix, label, order: order), StyleElementDefaultsV2.Container(new LayoutStyleV2("grid", null, "repeat(5, minmax(0, 1fr))", null, "0.6rem", null, null, justify, "end"), new SizingStyleV2("100%", "", "", "100%")), CreatePlayer(prefix, label, accent));
        }

        /// <summary>
        /// Every child id is the prefix plus ".player" plus a suffix, such as
        /// teamfightDamage.red.player.damage.text. The accent is used only as the card's border
        /// color with widths "0 0 2px 0", which in CSS draws the bottom edge alone. Cooldown text
        /// and respawn timer are positioned absolutely, the health bar takes two colors and two
        /// lengths, and the summoner spell is a bare image with no wrapping element.
        /// </summary>
        private static TeamFightDamagePlayerStyleV2 CreatePlayer(string prefix, string label, string accent)
        {
            string playerId = prefix + ".player";
            return new TeamFightDamagePlayerStyleV2(StyleElementDefaultsV2.Node(playerId, label + " Player Card"), StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", "column", null, null, "0.2rem", null, null, null, "stretch"), new SizingStyleV2("5.6rem", "", "", "9rem"), null, new ColorStyleV2("#0D1A28"), new BorderStyleV2(new ColorStyleV2(accent), "0 0 2px 0", "solid", "0px")), StyleElementDefaultsV2.ImageElement(StyleElementDefaultsV2.Node(playerId + ".ultimate", "Ultimate Ability"), StyleElementDefaultsV2.Image(StyleElementDefaultsV2.Node(playerId + ".ultimate.image", "Ultimate Icon", "image"), new SizingStyleV2("2rem", "", "", "2rem"), "cover", "center"), StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", null, null, null, null, null, null, "center", "center"), new SizingStyleV2("100%", "", "", "2.2rem"))), StyleElementDefaultsV2.TextElement(StyleElementDefaultsV2.Node(playerId + ".ultimateCooldown", "Ultimate Cooldown"), StyleElementDefaultsV2.Text(StyleElementDefaultsV2.Node(playerId + ".ultimateCooldown.text", "Cooldown Text", "text"), new ColorStyleV2("#FFFFFF"), "var(--lb-global-font)", "800", "0.72rem", "center", "normal"), StyleElementDefaultsV2.Container(null, null, new PositionTransformStyleV2("absolute", "", "", "", "", "", ""))), StyleElementDefaultsV2.TextElement(StyleElementDefaultsV2.Node(playerId + ".damage", "Damage Dealt"), StyleElementDefaultsV2.Text(StyleElementDefaultsV2.Node(playerId + ".damage.text", "Damage Text", "text"), new ColorStyleV2("#FFFFFF"), "var(--lb-global-font)", "800", "0.7rem", "center", "normal"), StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", null, null, null, null, null, null, "center", "center"), new SizingStyleV2("100%", "", "", "1.2rem"), null, new ColorStyleV2("#111E2C"))), new TeamFightHealthStyleV2(StyleElementDefaultsV2.Node(playerId + ".health", "Health Bar"), new ColorStyleV2("#0B2B20"), new ColorStyleV2("#49C889"), "0.45rem", "2px"), StyleElementDefaultsV2.ImageElement(StyleElementDefaultsV2.Node(playerId + ".champion", "Champion Portrait"), StyleElementDefaultsV2.Image(StyleElementDefaultsV2.Node(playerId + ".champion.image", "Champion Image", "image"), new SizingStyleV2("100%", "", "", "4.5rem"), "cover", "center")), StyleElementDefaultsV2.TextElement(StyleElementDefaultsV2.Node(playerId + ".respawn", "Respawn Timer"), StyleElementDefaultsV2.Text(StyleElementDefaultsV2.Node(playerId + ".respawn.text", "Respawn Text", "text"), new ColorStyleV2("#FFFFFF"), "var(--lb-global-font)", "900", "1.1rem", "center", "normal"), StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", null, null, null, null, null, null, "center", "center"), null, new PositionTransformStyleV2("absolute", "", "", "", "", "", ""), new ColorStyleV2("#5A0D0DE6"))), StyleElementDefaultsV2.Image(StyleElementDefaultsV2.Node(playerId + ".summoner", "Summoner Spell", "image"), new SizingStyleV2("1.35rem", "", "", "1.35rem"), "cover", "center"));
        }
    }

    /// <summary>
    /// Holds one team's node meta, grid container and single player card style. The constructor
    /// stores its arguments unchanged.
    /// </summary>
    public class TeamFightDamageTeamStyleV2
    {
        [JsonPropertyName("_node")]
        public StyleNodeMeta Node { get; set; }
        public ContainerStyleV2 Container { get; set; }
        public TeamFightDamagePlayerStyleV2 Player { get; set; }

        public TeamFightDamageTeamStyleV2(StyleNodeMeta node, ContainerStyleV2 container, TeamFightDamagePlayerStyleV2 player)
        {
            Node = node;
            Container = container;
            Player = player;
        }
    }
}
