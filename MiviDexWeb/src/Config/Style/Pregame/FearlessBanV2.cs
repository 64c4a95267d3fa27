/*
 * Defines the second-generation fearless ban style variant. Its StyleEditorV2 attribute names it
 * "Fearless Bans by Game" and lists the "FearlessBan" identifier. The style is a node tree made of
 * a container, blue and red team subtrees of one shared type, and a center divider, plus plain
 * timing, compaction and custom CSS values. CreateTeam assembles one team subtree from
 * StyleElementDefaultsV2 helpers. It derives every child node id from a single team prefix and
 * switches alignment and border side on the mirrored flag. UpdateFileVersion is empty, so stored
 * versions cause no reset.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Pregame;

[StyleVariant(OutDir = "pregame", TypeIdentifier = "FearlessBanV2", Category = "Graphs",
    Format = StyleVariantFormat.React)]
[StyleEditorV2("Fearless Bans by Game", ["FearlessBan"], ReleaseReady = true)]
[ConfigFileVersion("2.0")]
public class FearlessBanV2 : IStyleVariant
{
    private const string Surface = "#1F1F1FE6";
    /// <summary>
    /// SurfaceOpaque is the opaque fill behind each champion portrait, and MutedGrey colors the
    /// one-pixel border on a game group.
    /// </summary>
    private const string SurfaceOpaque = "#1F1F1F";
    private const string MutedGrey = "#6B7280";

    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; }

    public ContainerStyleV2 Container { get; set; }
    public FearlessBanTeamStyleV2 BlueTeam { get; set; }
    public ContainerElementStyleV2 CenterDivider { get; set; }
    public FearlessBanTeamStyleV2 RedTeam { get; set; }

    /// <summary>
    /// These values are only declared: each int starts at 0 and each string at null until a caller
    /// or deserialization sets it.
    /// </summary>
    public int CompactAtGameCount { get; set; }
    public string CompactChampionSize { get; set; }
    public int GameRevealIntervalMs { get; set; }
    public int RowRevealDelayMs { get; set; }
    public int PortraitRevealDelayMs { get; set; }
    public int RevealStaggerMs { get; set; }
    public string CustomCss { get; set; }

    public Version FileVersion { get; set; }
    public void UpdateFileVersion(Version previous)
    {
    }

    /// <summary>
    /// Builds one team subtree. The id only feeds node ids, and the label names the outer node. The
    /// accent colors the game label text, the portrait's bottom border and the ban strike. The
    /// order is passed only to the outer node.
    /// </summary>
    private static FearlessBanTeamStyleV2 CreateTeam(string id, string label, string accent, bool mirrored, int order)
    {
        // For example, id "blue" gives "fearlessBan.blue", and children get ids such as
        // "fearlessBan.blue.group", "fearlessBan.blue.label.text" and
        // "fearlessBan.blue.champion.image".
        var team = "fearlessBan." + id;
        // Arguments follow the FearlessBanTeamStyleV2 parameter order. Mirrored teams justify to
        // flex-start and put the 1px game-group border on the left, reading the border string in
        // CSS order (top, right, bottom, left). Other teams justify to flex-end with the border on
        // the right. Each portrait is 2.25rem square with a 2px accent bottom border. The ban
        // strike is a 120% wide, 1.5px tall bar in the accent color, absolutely positioned outside
        // the flex flow.
        return new FearlessBanTeamStyleV2(
            StyleElementDefaultsV2.Node(team, label, "container", order),
            StyleElementDefaultsV2.Container(
                new LayoutStyleV2("flex", null, null, null, "0.875rem", alignItems: "center", justifyContent: mirrored ? "flex-start" : "flex-end"),
                new SizingStyleV2(width: "auto", height: "auto")),
            StyleElementDefaultsV2.ContainerElement(
                StyleElementDefaultsV2.Node(team + ".group", "Game Group", "container"),
                StyleElementDefaultsV2.Container(
                    new LayoutStyleV2("flex", null, null, null, "0.375rem", alignItems: "center", padding: "0 0.5rem"),
                    new SizingStyleV2(width: "auto", height: "auto"),
                    border: mirrored
                        ? new BorderStyleV2(border: "0 0 0 1px", borderColor: new ColorStyleV2(MutedGrey), borderStyle: "solid")
                        : new BorderStyleV2(border: "0 1px 0 0", borderColor: new ColorStyleV2(MutedGrey), borderStyle: "solid"))),
            StyleElementDefaultsV2.TextElement(
                StyleElementDefaultsV2.Node(team + ".label", "Game Label", "container"),
                new TextStyleV2(
                    StyleElementDefaultsV2.Node(team + ".label.text", "Game Label Text", "text"),
                    color: new ColorStyleV2(accent),
                    fontFamily: "var(--lb-global-font)",
                    fontWeight: "800",
                    fontSize: "0.85rem",
                    textAlignment: "center",
                    textTransform: "",
                    textDecoration: "",
                    lineHeight: "1",
                    letterSpacing: "0.5px"),
                StyleElementDefaultsV2.Container(null, new SizingStyleV2(width: "auto", height: "auto"))),
            StyleElementDefaultsV2.ContainerElement(
                StyleElementDefaultsV2.Node(team + ".champions", "Champion List", "container"),
                StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", "row", null, null, "0.25rem"), new SizingStyleV2(width: "auto", height: "auto"))),
            StyleElementDefaultsV2.ImageElement(
                StyleElementDefaultsV2.Node(team + ".champion", "Champion Portrait", "container"),
                StyleElementDefaultsV2.Image(
                    StyleElementDefaultsV2.Node(team + ".champion.image", "Champion Image", "image"),
                    sizing: new SizingStyleV2(width: "100%", height: "100%"), objectFit: "cover", objectPosition: "center"),
                StyleElementDefaultsV2.Container(
                    null,
                    new SizingStyleV2(width: "2.25rem", height: "2.25rem"),
                    color: new ColorStyleV2(SurfaceOpaque),
                    border: new BorderStyleV2(border: "0 0 2px 0", borderColor: new ColorStyleV2(accent), borderStyle: "solid", borderRadius: "0.1875rem"))),
            StyleElementDefaultsV2.ContainerElement(
                StyleElementDefaultsV2.Node(team + ".banMark", "Ban Strike", "container"),
                StyleElementDefaultsV2.Container(
                    null,
                    new SizingStyleV2(width: "120%", height: "1.5px"),
                    positionTransform: new PositionTransformStyleV2("absolute", "50%", "", "", "-10%", "", "", ""),
                    color: new ColorStyleV2(accent))));
    }
}

/// <summary>
/// This is the team subtree whose properties match CreateTeam's arguments, and its node is written
/// as "_node" like the other V2 nodes.
/// </summary>
public class FearlessBanTeamStyleV2(
    StyleNodeMeta node,
    ContainerStyleV2 container,
    ContainerElementStyleV2 gameGroup,
    TextElementStyleV2 gameLabel,
    ContainerElementStyleV2 champions,
    ImageElementStyleV2 champion,
    ContainerElementStyleV2 banMark)
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;
    public ContainerStyleV2 Container { get; set; } = container;
    public ContainerElementStyleV2 GameGroup { get; set; } = gameGroup;
    public TextElementStyleV2 GameLabel { get; set; } = gameLabel;
    public ContainerElementStyleV2 Champions { get; set; } = champions;
    public ImageElementStyleV2 Champion { get; set; } = champion;
    public ContainerElementStyleV2 BanMark { get; set; } = banMark;
}
