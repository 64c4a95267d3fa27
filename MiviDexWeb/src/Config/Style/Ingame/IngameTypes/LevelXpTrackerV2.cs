/*
 * Describes the default look of a Level & XP Tracker panel: an absolutely positioned dark column
 * holding a title, a roster box and a template for one player row. That row bundles a champion
 * portrait, a details box with the player's name and a progress meter, and a value text, wrapped
 * in LevelXpPlayerStyleV2 and LevelXpMeterStyleV2. Defaults come from property initializers and
 * the static CreatePlayer factory. Node ids nest with dots, so "levelXpTracker.player.meter" sits
 * under "levelXpTracker.player". The file format is at 1.0, and loading an older file runs no
 * migration.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(
    OutDir = StyleOutDir.Ingame,
    MinimumFeature = NordeTecIPC.LeagueBroadcast.Commands.Feature.None,
    TypeIdentifier = "LevelXpTrackerV2",
    Category = "Graphs"
)]
[StyleEditorV2("Level & XP Tracker", ["SideInfoPage"])]
[ConfigFileVersion("1.0")]
public class LevelXpTrackerV2 : IStyleVariant
{
    public string CustomCss { get; set; }

    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node(
        "levelXpTracker",
        "Level & XP Tracker",
        StyleNodeMeta.KindValues.Container);

    /// <summary>
    /// Colors use eight-digit hex, where the last pair is alpha: "#07101AF2" is a nearly opaque
    /// dark blue and "#FFFFFF24" a faint white border.
    /// </summary>
    public ContainerStyleV2 Container { get; set; } = StyleElementDefaultsV2.Container(
        new LayoutStyleV2("flex", "column", null, null, "0.65rem", null, null, null, null, "0.85rem"),
        new SizingStyleV2(width: "19rem", height: "auto"),
        new PositionTransformStyleV2("absolute", "110px", "", "", "0px"),
        new ColorStyleV2("#07101AF2"),
        new BorderStyleV2(new ColorStyleV2("#FFFFFF24"), "1px", "solid", "0px"),
        new ShadowStyleV2(true, new ColorStyleV2("#00000080"), "0px", "10px", "30px", "0px", false));

    public TextElementStyleV2 Title { get; set; } = InfoAnalyticsDefaultsV2.Text(
        "levelXpTracker.title",
        "Title",
        "#FFFFFF",
        "800",
        "0.85rem",
        "left");

    public ContainerElementStyleV2 Roster { get; set; } = InfoAnalyticsDefaultsV2.Box(
        "levelXpTracker.roster",
        "Player Rankings",
        new LayoutStyleV2("flex", "column", null, null, "0.4rem", null, null, null, null, "", ""));

    /// <summary>
    /// A single row style, not one per player.
    /// </summary>
    public LevelXpPlayerStyleV2 Player { get; set; } = CreatePlayer();

    public System.Version FileVersion { get; set; } = new(1, 0);

    /// <summary>
    /// Empty: nothing is changed when a file from an older version is loaded.
    /// </summary>
    public void UpdateFileVersion(System.Version previous) { }

    /// <summary>
    /// Arguments go positionally into LevelXpPlayerStyleV2's constructor, so their order must
    /// follow its parameters: node, container, champion, details, name, meter, value. The 2.25rem
    /// portrait image fits inside the 2.5rem first grid column. The portrait's outer node is a
    /// Container kind while its inner image node is an Image kind.
    /// </summary>
    private static LevelXpPlayerStyleV2 CreatePlayer()
        => new(
            StyleElementDefaultsV2.Node(
                "levelXpTracker.player",
                "Player Row",
                StyleNodeMeta.KindValues.Container),
            // Columns: portrait | name+meter | level/time — centered so the
            // portrait, name, and progress bar line up on a single axis.
            StyleElementDefaultsV2.Container(
                new LayoutStyleV2("grid", null, "2.5rem 1fr 3.25rem", null, "0.55rem", null, null, null, "center", "0.35rem"),
                new SizingStyleV2(width: "100%", height: "3.15rem"),
                null,
                new ColorStyleV2("#FFFFFF08"),
                new BorderStyleV2(new ColorStyleV2("#FFFFFF14"), "1px", "solid", "0px"),
                null),
            StyleElementDefaultsV2.ImageElement(
                StyleElementDefaultsV2.Node(
                    "levelXpTracker.player.champion",
                    "Champion Portrait",
                    StyleNodeMeta.KindValues.Container),
                StyleElementDefaultsV2.Image(
                    StyleElementDefaultsV2.Node("levelXpTracker.player.champion.image", "Champion Image", StyleNodeMeta.KindValues.Image),
                    new SizingStyleV2(width: "2.25rem", height: "2.25rem"),
                    "cover",
                    "center"),
                StyleElementDefaultsV2.Container(
                    null,
                    null,
                    null,
                    null,
                    new BorderStyleV2(new ColorStyleV2("#4BA3FF"), "2px", "solid", "50%"),
                    null)),
            InfoAnalyticsDefaultsV2.Box(
                "levelXpTracker.player.details",
                "Player Details",
                new LayoutStyleV2("flex", "column", null, null, "0.35rem", null, null, null, null, "", "")),
            InfoAnalyticsDefaultsV2.Text("levelXpTracker.player.name", "Player Name", "#FFFFFF", "700", "0.7rem", "left"),
            new LevelXpMeterStyleV2(
                StyleElementDefaultsV2.Node("levelXpTracker.player.meter", "Progress Meter", StyleNodeMeta.KindValues.Container),
                new ColorStyleV2("#FFFFFF18"),
                new ColorStyleV2("#4BA3FF"),
                "0.35rem",
                "2px"),
            InfoAnalyticsDefaultsV2.Text("levelXpTracker.player.value", "Current Value", "#FFFFFF", "800", "0.9rem", "center"));
}

/// <summary>
/// Plain holder for one player row's styles. Its only constructor takes all seven parts and copies
/// each into a settable property.
/// </summary>
public class LevelXpPlayerStyleV2(
    StyleNodeMeta node,
    ContainerStyleV2 container,
    ImageElementStyleV2 champion,
    ContainerElementStyleV2 details,
    TextElementStyleV2 name,
    LevelXpMeterStyleV2 meter,
    TextElementStyleV2 value)
{
    /// <summary>
    /// Serialized under "_node", the same key the tracker's own Node uses.
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;
    public ContainerStyleV2 Container { get; set; } = container;
    public ImageElementStyleV2 Champion { get; set; } = champion;
    public ContainerElementStyleV2 Details { get; set; } = details;
    public TextElementStyleV2 Name { get; set; } = name;
    public LevelXpMeterStyleV2 Meter { get; set; } = meter;
    public TextElementStyleV2 Value { get; set; } = value;
}

/// <summary>
/// Progress bar settings: track and fill colors plus height and corner radius as CSS strings. The
/// default fill "#4BA3FF" matches the portrait border color.
/// </summary>
public class LevelXpMeterStyleV2(
    StyleNodeMeta node,
    ColorStyleV2 trackColor,
    ColorStyleV2 fillColor,
    string height,
    string borderRadius)
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;
    public ColorStyleV2 TrackColor { get; set; } = trackColor;
    public ColorStyleV2 FillColor { get; set; } = fillColor;
    public string Height { get; set; } = height;
    public string BorderRadius { get; set; } = borderRadius;
}
