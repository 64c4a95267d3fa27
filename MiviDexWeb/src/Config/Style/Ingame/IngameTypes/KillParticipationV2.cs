/*
 * Builds the default look of a kill participation overlay as a tree of serializable style records.
 * A root container holds a title and a body, and the body splits into a blue team, a divider and a
 * red team. Each team has a best-duo panel and a roster with one player card style. The static
 * Create methods build this tree through the property initializers, so each new instance gets its
 * own tree. Every node gets a dotted id under "killParticipation" and an order that places it
 * among its siblings. The records at the end define the JSON shape of the body subtree.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

/// <summary>
/// In-game overlay that compares each team's highest champion kill duo against every player's share of team kills.
/// </summary>
[StyleVariant(
    OutDir = "ingame",
    TypeIdentifier = "KillParticipationV2",
    Category = "Graphs")]
[StyleEditorV2("Kill Participation", ["KillParticipation"], ReleaseReady = true)]
[ConfigFileVersion("1.0")]
public class KillParticipationV2 : IStyleVariant
{
    /// <summary>
    /// Serialized under the key "_node", the same key each record below uses for its node metadata.
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("killParticipation", "Kill Participation");
    /// <summary>
    /// Each default calls a static builder, so every new instance gets a freshly built object
    /// rather than one shared with other instances.
    /// </summary>
    public ContainerStyleV2 Container { get; set; } = CreateRootContainer();
    public TextStyleV2 Title { get; set; } = CreateTitle();
    public KillParticipationBodyStyleV2 Body { get; set; } = CreateBody();
    public string? CustomCss { get; set; }
    /// <summary>
    /// Starts at 1.0, the same version the ConfigFileVersion attribute declares.
    /// </summary>
    public Version FileVersion { get; set; } = new(1, 0);

    public void UpdateFileVersion(Version previous)
    {
        // No migration needed for initial version
    }

    /// <summary>
    /// The root is a flex column sized 50rem by 20rem with absolute positioning. The title and body
    /// stack inside it with a 0.75rem gap and 1rem padding.
    /// </summary>
    private static ContainerStyleV2 CreateRootContainer() =>
        StyleElementDefaultsV2.Container(
            new LayoutStyleV2(display: "flex", flexDirection: "column", gap: "0.75rem", padding: "1rem"),
            new SizingStyleV2(width: "50rem", height: "20rem"),
            new PositionTransformStyleV2("absolute", "", "50%", "0px", "", "", "50%", ""),
            new ColorStyleV2("#07101AF2"),
            new BorderStyleV2(new ColorStyleV2("#FFFFFF26")),
            new ShadowStyleV2(enabled: true, new ColorStyleV2("#00000080"), "0px", "12px", "32px", "0px", false));

    /// <summary>
    /// The title node has order 0, so it comes before the body, which uses order 1.
    /// </summary>
    private static TextStyleV2 CreateTitle() =>
        StyleElementDefaultsV2.Text(StyleElementDefaultsV2.Node("killParticipation.title", "Title", "text", 0),
            new ColorStyleV2("#FFFFFF"), fontWeight: "800", fontSize: "0.8rem", textAlign: "center");

    private static KillParticipationBodyStyleV2 CreateBody()
    {
        var node = StyleElementDefaultsV2.Node("killParticipation.body", "Team Comparison", "container", 1);
        // The three grid columns match the three children passed below, in order: blue team in the
        // first 1fr, the divider in the 1px middle column (the divider itself is 1px wide), and
        // red team in the last 1fr. The height is the root's full height minus 2rem.
        var container = StyleElementDefaultsV2.Container(
            new LayoutStyleV2(display: "grid", gridTemplateColumns: "1fr 1px 1fr", gap: "1rem", alignItems: "stretch"),
            new SizingStyleV2(width: "100%", height: "calc(100% - 2rem)", minHeight: "0"));

        // The blue team takes order 0, the divider 1 and the red team 2, which keeps them in
        // left-to-right order.
        return new KillParticipationBodyStyleV2(
            node,
            container,
            CreateTeam("blue", "Blue Team", "var(--lb-side-blue)", 0),
            CreateDivider(),
            CreateTeam("red", "Red Team", "var(--lb-side-red)", 2));
    }

    private static KillParticipationTeamStyleV2 CreateTeam(string id, string label, string accent, int order)
    {
        // Every id in this team starts with this prefix. For example, red's shared kill count
        // becomes "killParticipation.red.duo.count".
        var prefix = $"killParticipation.{id}";
        // The 3.25rem column holds the duo panel, which is itself 3.25rem wide. For "blue" it is
        // the first column; for any other id it is the last. This mirrors the two teams so each
        // duo sits on the outer edge.
        var container = StyleElementDefaultsV2.Container(
            new LayoutStyleV2(display: "grid", gridTemplateColumns: id == "blue" ? "3.25rem 1fr" : "1fr 3.25rem", gap: "0.65rem"),
            new SizingStyleV2(width: "100%", height: "100%"));

        // Duo and roster orders flip with the column layout. Blue gets duo 0 and roster 1, and any
        // other id gets duo 1 and roster 0, so node order follows the visual column order.
        return new KillParticipationTeamStyleV2(
            StyleElementDefaultsV2.Node(prefix, label, order: order),
            container,
            CreateDuo(prefix, label, accent, id == "blue" ? 0 : 1),
            new KillParticipationRosterStyleV2(
                StyleElementDefaultsV2.Node($"{prefix}.roster", $"{label} Players", order: id == "blue" ? 1 : 0),
                StyleElementDefaultsV2.Container(
                    new LayoutStyleV2(display: "flex", flexDirection: "column", gap: "0.35rem"),
                    new SizingStyleV2(width: "100%", height: "100%")),
                CreatePlayer(prefix, label, accent)));
    }

    /// <summary>
    /// The accent colors both the panel border and the shared kill count. The caller passes an
    /// order that matches the team's column side.
    /// </summary>
    private static KillParticipationDuoStyleV2 CreateDuo(string prefix, string teamLabel, string accent, int order)
    {
        // The icon, count and label nodes are all built under this name, and all three carry order
        // 0.
        var name = $"{prefix}.duo";
        return new KillParticipationDuoStyleV2(
            StyleElementDefaultsV2.Node(name, $"{teamLabel} Best Duo", order: order),
            StyleElementDefaultsV2.Container(
                new LayoutStyleV2(display: "flex", flexDirection: "column", gap: "0.3rem", justifyContent: "center", alignItems: "center", padding: "0.4rem"),
                new SizingStyleV2(width: "3.25rem", height: "100%"),
                background: new ColorStyleV2("#0D1A28"),
                border: new BorderStyleV2(new ColorStyleV2(accent))),
            StyleElementDefaultsV2.Image(
                StyleElementDefaultsV2.Node($"{name}.icon", "Duo Champion Portraits", "image", 0),
                new SizingStyleV2(width: "2rem", height: "2rem"),
                objectFit: "cover",
                objectPosition: "center"),
            StyleElementDefaultsV2.Text(
                StyleElementDefaultsV2.Node($"{name}.count", "Shared Kills", "text", 0),
                new ColorStyleV2(accent),
                fontWeight: "800",
                fontSize: "0.8rem",
                textAlign: "center"),
            StyleElementDefaultsV2.Text(
                StyleElementDefaultsV2.Node($"{name}.label", "Duo Label", "text", 0),
                new ColorStyleV2("#B6C1D1"),
                fontWeight: "700",
                fontSize: "0.55rem",
                textAlign: "center"));
    }

    /// <summary>
    /// Builds the player card style, which is a grid with a 2.5rem column for the 2.35rem champion
    /// portrait and a 1fr column for the rest.
    /// </summary>
    private static KillParticipationPlayerStyleV2 CreatePlayer(string prefix, string teamLabel, string accent)
    {
        var name = $"{prefix}.player";
        // The portrait has order 0, followed by name, KDA, percentage and meter at orders 1 to 4.
        // The accent colors the percentage text and the meter fill. The meter is a 4px-high track;
        // in this default its fill has full height and an empty width string.
        return new KillParticipationPlayerStyleV2(
            StyleElementDefaultsV2.Node(name, $"{teamLabel} Player Card"),
            StyleElementDefaultsV2.Container(
                new LayoutStyleV2(display: "grid", gridTemplateColumns: "2.5rem 1fr", gap: "0.6rem", alignItems: "center", padding: "0.3rem 0.45rem"),
                new SizingStyleV2(width: "100%", height: "2.65rem", minHeight: "0"),
                background: new ColorStyleV2("#0D1A28"),
                border: new BorderStyleV2(new ColorStyleV2("#FFFFFF1A"))),
            StyleElementDefaultsV2.Image(
                StyleElementDefaultsV2.Node($"{name}.champion", "Champion Portrait", "image", 0),
                new SizingStyleV2(width: "2.35rem", height: "2.35rem"),
                objectFit: "cover",
                objectPosition: "center"),
            StyleElementDefaultsV2.Text(StyleElementDefaultsV2.Node($"{name}.name", "Player Name", "text", 1),
                new ColorStyleV2("#FFFFFF"), fontWeight: "700", fontSize: "0.65rem", textAlign: "left"),
            StyleElementDefaultsV2.Text(StyleElementDefaultsV2.Node($"{name}.kda", "KDA", "text", 2),
                new ColorStyleV2("#B6C1D1"), fontWeight: "400", fontSize: "0.58rem", textAlign: "left"),
            StyleElementDefaultsV2.Text(StyleElementDefaultsV2.Node($"{name}.percentage", "Participation Percentage", "text", 3),
                new ColorStyleV2(accent), fontWeight: "800", fontSize: "0.65rem", textAlign: "left"),
            new KillParticipationMeterStyleV2(
                StyleElementDefaultsV2.Node($"{name}.meter", "Participation Meter", order: 4),
                StyleElementDefaultsV2.Container(
                    sizing: new SizingStyleV2(width: "100%", height: "4px"),
                    background: new ColorStyleV2("#FFFFFF14"),
                    border: new BorderStyleV2(new ColorStyleV2("transparent"), "0px", "solid", "2px")),
                StyleElementDefaultsV2.ContainerElement(
                    StyleElementDefaultsV2.Node($"{name}.meter.fill", "Meter Fill"),
                    StyleElementDefaultsV2.Container(
                        sizing: new SizingStyleV2(width: "", height: "100%"),
                        background: new ColorStyleV2(accent),
                        border: new BorderStyleV2(new ColorStyleV2("transparent"), "0px", "solid", "2px")))));
    }

    /// <summary>
    /// The divider is 1px wide and full height, matching the middle body column. Its order of 1
    /// places it between the two teams.
    /// </summary>
    private static ContainerElementStyleV2 CreateDivider() =>
        StyleElementDefaultsV2.ContainerElement(
            StyleElementDefaultsV2.Node("killParticipation.divider", "Team Divider", order: 1),
            StyleElementDefaultsV2.Container(
                sizing: new SizingStyleV2(width: "1px", height: "100%"),
                background: new ColorStyleV2("#FFFFFF26")));
}

/// <summary>
/// The blue team, divider and red team are separate named properties, so the body always holds
/// exactly two team styles.
/// </summary>
public record KillParticipationBodyStyleV2(
    [property: JsonPropertyName("_node")] StyleNodeMeta Node,
    ContainerStyleV2 Container,
    KillParticipationTeamStyleV2 BlueTeam,
    ContainerElementStyleV2 Divider,
    KillParticipationTeamStyleV2 RedTeam);

/// <summary>
/// Each team has one best-duo panel and one roster, in the same shape for both sides.
/// </summary>
public record KillParticipationTeamStyleV2(
    [property: JsonPropertyName("_node")] StyleNodeMeta Node,
    ContainerStyleV2 Container,
    KillParticipationDuoStyleV2 BestDuo,
    KillParticipationRosterStyleV2 Roster);

/// <summary>
/// Holds one player card style under Player, next to the roster's own node and container.
/// </summary>
public record KillParticipationRosterStyleV2(
    [property: JsonPropertyName("_node")] StyleNodeMeta Node,
    ContainerStyleV2 Container,
    KillParticipationPlayerStyleV2 Player);

/// <summary>
/// Champion is the duo portrait image, Count is the shared kill text, and Label is the caption
/// beneath them.
/// </summary>
public record KillParticipationDuoStyleV2(
    [property: JsonPropertyName("_node")] StyleNodeMeta Node,
    ContainerStyleV2 Container,
    ImageStyleV2 Champion,
    TextStyleV2 Count,
    TextStyleV2 Label);

/// <summary>
/// Percentage and Meter are separate styles, so the text and the bar can be styled independently.
/// </summary>
public record KillParticipationPlayerStyleV2(
    [property: JsonPropertyName("_node")] StyleNodeMeta Node,
    ContainerStyleV2 Container,
    ImageStyleV2 Champion,
    TextStyleV2 Name,
    TextStyleV2 Kda,
    TextStyleV2 Percentage,
    KillParticipationMeterStyleV2 Meter);

/// <summary>
/// Container is the meter track and Fill is the element drawn inside it.
/// </summary>
public record KillParticipationMeterStyleV2(
    [property: JsonPropertyName("_node")] StyleNodeMeta Node,
    ContainerStyleV2 Container,
    ContainerElementStyleV2 Fill);
