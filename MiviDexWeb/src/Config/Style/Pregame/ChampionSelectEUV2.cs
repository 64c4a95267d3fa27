/*
 * Builds the default style tree for a champion select overlay: a root container that holds a
 * coaches row, a phase timer, a draft row of picks, and a footer with team names, bans and the
 * patch. Each property initializer calls a private static factory. The factories nest node
 * metadata, containers and leaf text or image elements, using the Box, Text and Image helpers and
 * the shared StyleElementDefaultsV2 builders. Node ids are dotted paths that get longer at each
 * level, for example championSelect.draft.blue.player.portrait, so parent factories pass a prefix
 * down to their children. The blue and red sides share one factory each, and a parameter selects
 * the mirrored values.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Pregame;

/// <summary>
/// The StyleEditorV2 list also names the older ChampionSelectEU identifier. The 2.0 given to
/// ConfigFileVersion matches the default FileVersion set below.
/// </summary>
[StyleVariant(
        OutDir = "pregame",
        TypeIdentifier = "ChampionSelectEUV2",
        Category = "Base",
        Format = StyleVariantFormat.Html
    )]
[StyleEditorV2("Champion Select", ["ChampionSelectEU"], ReleaseReady = true)]
[ConfigFileVersion("2.0")]
public class ChampionSelectEUV2 : IStyleVariant
{
    /// <summary>
    /// Serialized under the JSON key _node. The id championSelect is the root that every child node
    /// id in this file extends.
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node(
            nodeId: "championSelect",
            label: "Champion Select",
            type: "container"
        );

    /// <summary>
    /// The outer box that holds all four sections. Its layout, position and reveal animation come
    /// from CreateRoot.
    /// </summary>
    public ContainerStyleV2 Container { get; set; } = CreateRoot();

    /// <summary>
    /// The factories give Coaches, Timer, Draft and Footer displayOrder 0, 1, 2 and 3. Each
    /// initializer runs once per instance, and each of these factories builds its section with new,
    /// so two variant instances never share these section objects.
    /// </summary>
    public ChampionSelectCoachesStyleV2 Coaches { get; set; } = CreateCoaches();

    public ChampionSelectTimerStyleV2 Timer { get; set; } = CreateTimer();

    public ChampionSelectDraftStyleV2 Draft { get; set; } = CreateDraft();

    public ChampionSelectFooterStyleV2 Footer { get; set; } = CreateFooter();

    public bool ShowCoaches { get; set; } = true;

    /// <summary>
    /// Starts at the bool default of false, unlike ShowCoaches, which starts at true.
    /// </summary>
    public bool ShowChampionStatistics { get; set; }

    /// <summary>
    /// A double, so fractional second values can be stored. The default is 6.
    /// </summary>
    public double StatisticsDurationSeconds { get; set; } = 6;

    /// <summary>
    /// The default is the lone {{teamName}} placeholder with no surrounding text.
    /// PlayerNameTemplate follows the same pattern with {{playerName}}.
    /// </summary>
    public string TeamNameTemplate { get; set; } = "{{teamName}}";

    public string PlayerNameTemplate { get; set; } = "{{playerName}}";

    /// <summary>
    /// Null by default, meaning no extra CSS is set.
    /// </summary>
    public string? CustomCss { get; set; }

    /// <summary>
    /// Kept equal to the 2.0 given to the ConfigFileVersion attribute on the class.
    /// </summary>
    public Version FileVersion { get; set; } = new(2, 0);

    public void UpdateFileVersion(Version previous) { }

    /// <summary>
    /// With position absolute, left 50% and translateX -50%, the 90vw box is centred horizontally.
    /// The box sits 3.5rem above the bottom edge. The column flex layout stacks the sections top to
    /// bottom.
    /// </summary>
    private static ContainerStyleV2 CreateRoot()
    {
        return StyleElementDefaultsV2.Container(
            layout: new LayoutStyleV2(
                Display: "flex",
                FlexDirection: "column"
            ),
            sizing: new SizingStyleV2(
                Width: "90vw"
            ),
            positionTransform: new PositionTransformStyleV2(
                position: "absolute",
                bottom: "3.5rem",
                left: "50%",
                translateX: "-50%"
            ),
            animation: RevealAnimation()
        );
    }

    /// <summary>
    /// The row flex with space-between pushes the blue coach to the left end and the red coach to
    /// the right end, and flex-end aligns both to the bottom. The two text elements differ only in
    /// text alignment and in the red container's flex-end justification, which keeps its text
    /// against the right edge.
    /// </summary>
    private static ChampionSelectCoachesStyleV2 CreateCoaches()
    {
        return new ChampionSelectCoachesStyleV2(
            node: StyleElementDefaultsV2.Node(
                nodeId: "championSelect.coaches",
                label: "Coaches",
                type: "container",
                displayOrder: 0
            ),
            container: StyleElementDefaultsV2.Container(
                layout: new LayoutStyleV2(
                    Display: "flex",
                    FlexDirection: "row",
                    JustifyContent: "space-between",
                    AlignItems: "flex-end"
                ),
                sizing: new SizingStyleV2(
                    Width: "100%"
                )
            ),
            blue: Text(
                id: "championSelect.coaches.blue",
                label: "Blue Coach",
                color: "#FFFFFF",
                weight: "200",
                size: "10px",
                align: "left",
                container: StyleElementDefaultsV2.Container(
                    layout: new LayoutStyleV2(
                        Display: "flex",
                        AlignItems: "center",
                        Padding: "8px"
                    ),
                    color: new ColorStyleV2("#04001A")
                )
            ),
            red: Text(
                id: "championSelect.coaches.red",
                label: "Red Coach",
                color: "#FFFFFF",
                weight: "200",
                size: "10px",
                align: "right",
                container: StyleElementDefaultsV2.Container(
                    layout: new LayoutStyleV2(
                        Display: "flex",
                        JustifyContent: "flex-end",
                        AlignItems: "center",
                        Padding: "8px"
                    ),
                    color: new ColorStyleV2("#04001A")
                )
            )
        );
    }

    /// <summary>
    /// A full width strip 16px tall. Its fill box is sized 100% by 100% of that strip and uses the
    /// --lb-side-neutral variable as its background.
    /// </summary>
    private static ChampionSelectTimerStyleV2 CreateTimer()
    {
        return new ChampionSelectTimerStyleV2(
            node: StyleElementDefaultsV2.Node(
                nodeId: "championSelect.timer",
                label: "Phase Timer",
                type: "container",
                displayOrder: 1
            ),
            container: StyleElementDefaultsV2.Container(
                layout: new LayoutStyleV2(
                    Display: "flex",
                    JustifyContent: "center"
                ),
                sizing: new SizingStyleV2(
                    Width: "100%",
                    Height: "16px"
                ),
                color: new ColorStyleV2("#04001A")
            ),
            fill: Box(
                id: "championSelect.timer.fill",
                label: "Timer Progress",
                layout: new LayoutStyleV2(Display: ""),
                background: new ColorStyleV2("var(--lb-side-neutral)"),
                sizing: new SizingStyleV2(
                    Width: "100%",
                    Height: "100%"
                )
            )
        );
    }

    /// <summary>
    /// The grid template 1fr 9vw 1fr gives blue picks, then a fixed 9vw icon column, then red
    /// picks. The icon's 9vw by 25vh container matches that column and the row height. CreateFooter
    /// uses the same template, so the patch box lines up under the icon.
    /// </summary>
    private static ChampionSelectDraftStyleV2 CreateDraft()
    {
        return new ChampionSelectDraftStyleV2(
            node: StyleElementDefaultsV2.Node(
                nodeId: "championSelect.draft",
                label: "Draft Row",
                type: "container",
                displayOrder: 2
            ),
            container: StyleElementDefaultsV2.Container(
                layout: new LayoutStyleV2(
                    Display: "grid",
                    GridTemplateColumns: "1fr 9vw 1fr"
                ),
                sizing: new SizingStyleV2(
                    Width: "100%",
                    Height: "25vh"
                )
            ),
            blueTeam: CreatePicks("blue", "Blue Picks", BlueGradient()),
            tournamentIcon: Image(
                nodeId: "championSelect.draft.tournamentIcon",
                label: "Tournament Icon",
                containerWidth: "9vw",
                containerHeight: "25vh",
                imageWidth: "100%",
                imageHeight: "100%",
                fit: "contain",
                background: new ColorStyleV2("#04001A"),
                padding: "20px"
            ),
            redTeam: CreatePicks("red", "Red Picks", RedGradient())
        );
    }

    /// <summary>
    /// For example, id blue gives the prefix championSelect.draft.blue. The grid repeat(5,
    /// minmax(0, 1fr)) makes five equal columns. The 0 minimum lets a column shrink below the width
    /// of its content, so a long name cannot widen one card. A single player style describes all
    /// five cards.
    /// </summary>
    private static ChampionSelectPicksStyleV2 CreatePicks(
            string id,
            string label,
            ColorStyleV2 background
        )
    {
        // This prefix is also passed to CreatePlayer, so the card ids sit under this picks node.
        var prefix = "championSelect.draft." + id;

        return new ChampionSelectPicksStyleV2(
            node: StyleElementDefaultsV2.Node(
                nodeId: prefix,
                label: label,
                type: "container"
            ),
            container: StyleElementDefaultsV2.Container(
                layout: new LayoutStyleV2(
                    Display: "grid",
                    GridTemplateColumns: "repeat(5, minmax(0, 1fr))"
                ),
                sizing: new SizingStyleV2(
                    Width: "100%",
                    Height: "100%"
                ),
                color: background
            ),
            player: CreatePlayer(prefix, label)
        );
    }

    /// <summary>
    /// Builds the card style, with ids derived from the prefix, such as
    /// championSelect.draft.red.player.name. The z-index values 1, 2 and 3 stack the card, then the
    /// name bar, then the statistics box. The name bar (3vh tall) and the statistics box (3rem
    /// tall) are both placed absolutely at bottom 0, so the statistics box covers the name when
    /// both show. The border width 0 1px draws only left and right edges between neighbouring
    /// cards. The champion name is built hidden.
    /// </summary>
    private static ChampionSelectPlayerStyleV2 CreatePlayer(string prefix, string label)
    {
        return new ChampionSelectPlayerStyleV2(
            node: StyleElementDefaultsV2.Node(
                nodeId: prefix + ".player",
                label: label + " Player Card",
                type: "container"
            ),
            container: StyleElementDefaultsV2.Container(
                layout: new LayoutStyleV2(
                    Display: "grid"
                ),
                sizing: new SizingStyleV2(
                    Width: "100%",
                    Height: "100%"
                ),
                position: new PositionTransformStyleV2(
                    Position: "relative",
                    ZIndex: "1"
                ),
                color: new ColorStyleV2("#04001A"),
                border: new BorderStyleV2(
                    Color: new ColorStyleV2("#00000077"),
                    Width: "0 1px",
                    Style: "solid"
                )
            ),
            portrait: Image(
                nodeId: prefix + ".player.portrait",
                label: "Champion Portrait",
                containerWidth: "100%",
                containerHeight: "100%",
                imageWidth: "100%",
                imageHeight: "100%",
                fit: "cover",
                padding: "0px"
            ),
            name: Text(
                id: prefix + ".player.name",
                label: "Player Name",
                color: "#FFFFFF",
                weight: "500",
                size: "16px",
                align: "center",
                container: StyleElementDefaultsV2.Container(
                    layout: new LayoutStyleV2(
                        Display: "flex",
                        JustifyContent: "center",
                        AlignItems: "center"
                    ),
                    sizing: new SizingStyleV2(
                        Width: "100%",
                        Height: "3vh"
                    ),
                    position: new PositionTransformStyleV2(
                        Position: "absolute",
                        Bottom: "0px",
                        Left: "0px",
                        ZIndex: "2"
                    ),
                    color: new ColorStyleV2("#04001A")
                )
            ),
            champion: HiddenText(
                id: prefix + ".player.champion",
                label: "Champion Name"
            ),
            statistics: Box(
                id: prefix + ".player.statistics",
                label: "Champion Statistics",
                layout: new LayoutStyleV2(
                    Display: "flex",
                    FlexDirection: "column",
                    JustifyContent: "center",
                    AlignItems: "center",
                    Padding: "0.35rem"
                ),
                sizing: new SizingStyleV2(Width: "100%", Height: "3rem"),
                position: new PositionTransformStyleV2(
                    Position: "absolute",
                    Bottom: "0px",
                    Left: "0px",
                    ZIndex: "3"
                ),
                background: new ColorStyleV2("#04001AF2")
            ),
            statisticsText: Text(
                id: prefix + ".player.statisticsText",
                label: "Champion Statistics Text",
                color: "#FFFFFF",
                weight: "700",
                size: "0.7rem",
                align: "center"
            )
        );
    }

    /// <summary>
    /// Uses the same 1fr 9vw 1fr columns as the draft row, 8vh tall, with the patch box in the 9vw
    /// centre column. The patch texts use positional arguments in the order id, label, color,
    /// weight, size, align, so 1.6vh and 2.2vh are their font sizes.
    /// </summary>
    private static ChampionSelectFooterStyleV2 CreateFooter()
    {
        return new ChampionSelectFooterStyleV2(
            node: StyleElementDefaultsV2.Node(
                nodeId: "championSelect.footer",
                label: "Team Names and Bans",
                type: "container",
                displayOrder: 3
            ),
            container: StyleElementDefaultsV2.Container(
                layout: new LayoutStyleV2(
                    Display: "grid",
                    GridTemplateColumns: "1fr 9vw 1fr"
                ),
                sizing: new SizingStyleV2(
                    Width: "100%",
                    Height: "8vh"
                )
            ),
            blueTeam: CreateTeamFooter("blue", "Blue Team", false),
            patch: new ChampionSelectPatchStyleV2(
                node: StyleElementDefaultsV2.Node(
                    nodeId: "championSelect.footer.patch",
                    label: "Patch",
                    type: "container"
                ),
                container: StyleElementDefaultsV2.Container(
                    layout: new LayoutStyleV2(
                        Display: "flex",
                        FlexDirection: "column",
                        JustifyContent: "center",
                        AlignItems: "center"
                    ),
                    sizing: new SizingStyleV2(
                        Width: "9vw",
                        Height: "8vh"
                    ),
                    color: new ColorStyleV2("#04001A")
                ),
                label: Text("championSelect.footer.patch.label", "Patch Label", "#FFFFFF", "200", "1.6vh", "center"),
                number: Text("championSelect.footer.patch.number", "Patch Number", "#FFFFFF", "200", "2.2vh", "center")
            ),
            redTeam: CreateTeamFooter("red", "Red Team", true)
        );
    }

    /// <summary>
    /// The reverse flag mirrors the red side. For blue (false): identity is justified flex-start,
    /// the name is left aligned, bans use row-reverse, and the ban background is --lb-side-blue.
    /// For red (true): flex-end, right aligned, row, and --lb-side-red. In both cases the bans run
    /// from the outer edge toward the centre. The icon and score are built hidden.
    /// </summary>
    private static ChampionSelectTeamFooterStyleV2 CreateTeamFooter(
            string id,
            string label,
            bool reverse
        )
    {
        // For example, id red gives championSelect.footer.red, which is the parent of the
        // identity, bans and ban ids below.
        var prefix = "championSelect.footer." + id;

        return new ChampionSelectTeamFooterStyleV2(
            node: StyleElementDefaultsV2.Node(
                nodeId: prefix,
                label: label,
                type: "container"
            ),
            container: StyleElementDefaultsV2.Container(
                layout: new LayoutStyleV2(
                    Display: "grid",
                    GridTemplateColumns: "1fr 1fr"
                ),
                sizing: new SizingStyleV2(
                    Width: "100%",
                    Height: "100%"
                )
            ),
            identity: Box(
                id: prefix + ".identity",
                label: "Team Identity",
                layout: new LayoutStyleV2(
                    Display: "flex",
                    FlexDirection: "row",
                    JustifyContent: reverse ? "flex-end" : "flex-start",
                    AlignItems: "center"
                ),
                background: new ColorStyleV2("transparent"),
                sizing: new SizingStyleV2(Width: "100%", Height: "100%")
            ),
            icon: HiddenImage(
                id: prefix + ".identity.icon",
                label: "Team Icon",
                width: "3rem",
                height: "3rem"
            ),
            name: Text(
                id: prefix + ".identity.name",
                label: "Team Name",
                color: "#FFFFFF",
                weight: "700",
                size: "36px",
                align: reverse ? "right" : "left"
            ),
            score: HiddenText(prefix + ".identity.score", "Match Score"),
            bans: Box(
                id: prefix + ".bans",
                label: "Champion Bans",
                layout: new LayoutStyleV2(
                    Display: "flex",
                    FlexDirection: reverse ? "row" : "row-reverse",
                    Gap: "0.25rem",
                    JustifyContent: "flex-start",
                    AlignItems: "center"
                ),
                sizing: new SizingStyleV2(Width: "100%", Height: "100%")
            ),
            ban: Image(
                nodeId: prefix + ".ban",
                label: "Banned Champion",
                containerWidth: "3vw",
                containerHeight: "3vw",
                imageWidth: "100%",
                imageHeight: "100%",
                fit: "contain",
                background: new ColorStyleV2(reverse
                    ? "var(--lb-side-red)"
                    : "var(--lb-side-blue)"),
                padding: "2px"
            )
        );
    }

    /// <summary>
    /// Both direction entries are identical: expanded by default, collapse, a 1.5s delay, a 0.5s
    /// duration and the same cubic-bezier timing. Each call builds new objects.
    /// </summary>
    private static AnimationStyleV2 RevealAnimation()
    {
        return new AnimationStyleV2(
            new AnimationDirectionStyleV2(
                ExpandedByDefault: true,
                Direction: "collapse",
                Delay: "1.5s",
                Duration: "0.5s",
                Timing: "cubic-bezier(.32, .27, .23, .88)"
            ),
            new AnimationDirectionStyleV2(
                ExpandedByDefault: true,
                Direction: "collapse",
                Delay: "1.5s",
                Duration: "0.5s",
                Timing: "cubic-bezier(.32, .27, .23, .88)"
            )
        );
    }

    /// <summary>
    /// Uses a linear gradient at 90deg. RedGradient uses 270deg, the opposite direction, so the two
    /// picks backgrounds mirror each other across the icon column.
    /// </summary>
    private static ColorStyleV2 BlueGradient()
    {
        return new ColorStyleV2(new ColorGradientDataV2(
            Angle: "90deg",
            Space: "srgb",
            Type: "linear",
            Stops:
            [
                new ColorStopV2("#00A2E8", "0%"),
                new ColorStopV2("#062C3D", "100%")
            ]
        ));
    }

    private static ColorStyleV2 RedGradient()
    {
        return new ColorStyleV2(new ColorGradientDataV2(
            Angle: "270deg",
            Space: "srgb",
            Type: "linear",
            Stops:
            [
                new ColorStopV2("#E60000", "0%"),
                new ColorStopV2("#380606", "100%")
            ]
        ));
    }

    /// <summary>
    /// Builds a container element whose node type is container. The background argument goes into
    /// the container's color slot. Any optional argument left out is passed on as null.
    /// </summary>
    private static ContainerElementStyleV2 Box(
            string id,
            string label,
            LayoutStyleV2 layout,
            ColorStyleV2? background = null,
            SizingStyleV2? sizing = null,
            PositionTransformStyleV2? position = null
        )
    {
        return StyleElementDefaultsV2.ContainerElement(
            node: StyleElementDefaultsV2.Node(
                nodeId: id,
                label: label,
                type: "container"
            ),
            container: StyleElementDefaultsV2.Container(
                layout: layout,
                sizing: sizing,
                position: position,
                color: background
            )
        );
    }

    /// <summary>
    /// Builds two nodes: an outer container with the given id, and an inner text node with .text
    /// appended to the id and " Text" appended to the label. For example,
    /// championSelect.coaches.blue gets the inner node championSelect.coaches.blue.text. The font
    /// family is always the --lb-global-font variable, and the line height is 1.
    /// </summary>
    private static TextElementStyleV2 Text(
            string id,
            string label,
            string color,
            string weight,
            string size,
            string align,
            ContainerStyleV2? container = null
        )
    {
        return StyleElementDefaultsV2.TextElement(
            node: StyleElementDefaultsV2.Node(
                nodeId: id,
                label: label,
                type: "container"
            ),
            text: StyleElementDefaultsV2.Text(
                node: StyleElementDefaultsV2.Node(
                    nodeId: id + ".text",
                    label: label + " Text",
                    type: "text"
                ),
                color: new ColorStyleV2(color),
                fontFamily: "var(--lb-global-font)",
                fontWeight: weight,
                fontSize: size,
                textAlign: align,
                lineHeight: "1"
            ),
            container: container
        );
    }

    /// <summary>
    /// Only the outer node is marked not visible. The inner text node keeps whatever visibility its
    /// builder gives it. The style values (white, weight 400, 0.75rem, centred) are fixed.
    /// </summary>
    private static TextElementStyleV2 HiddenText(string id, string label)
    {
        var element = Text(id, label, "#FFFFFF", "400", "0.75rem", "center");
        element.Node.Visible = false;
        return element;
    }

    /// <summary>
    /// Builds an outer container node plus an inner node with .image appended to the id. A default
    /// image content entry is added only when the id ends with tournamentIcon, using an ordinal,
    /// case-sensitive check. Among this file's calls, only championSelect.draft.tournamentIcon
    /// matches; portraits, bans and icons get null content. The container is always relative, and
    /// its padding defaults to 0px.
    /// </summary>
    private static ImageElementStyleV2 Image(
            string nodeId,
            string label,
            string containerWidth,
            string containerHeight,
            string imageWidth,
            string imageHeight,
            string fit,
            ColorStyleV2? background = null,
            string padding = "0px"
        )
    {
        return StyleElementDefaultsV2.ImageElement(
            node: StyleElementDefaultsV2.Node(
                nodeId: nodeId,
                label: label,
                type: "container"
            ),
            image: StyleElementDefaultsV2.Image(
                node: StyleElementDefaultsV2.Node(
                    nodeId: nodeId + ".image",
                    label: label + " Image",
                    type: "image"
                ),
                sizing: new SizingStyleV2(
                    Width: imageWidth,
                    Height: imageHeight
                ),
                objectFit: fit,
                objectPosition: "center",
                content: nodeId.EndsWith("tournamentIcon", StringComparison.Ordinal)
                    ?
                    [
                        new ImageContentStyleV2(
                            Url: "style/NordeTec.png",
                            Alt: "Default Tournament Icon"
                        )
                    ]
                    : null
            ),
            container: StyleElementDefaultsV2.Container(
                layout: new LayoutStyleV2(
                    Display: "flex",
                    JustifyContent: "center",
                    AlignItems: "center",
                    Padding: padding
                ),
                sizing: new SizingStyleV2(
                    Width: containerWidth,
                    Height: containerHeight
                ),
                position: new PositionTransformStyleV2(Position: "relative"),
                color: background
            )
        );
    }

    /// <summary>
    /// The width and height size the container, and the image fills it at 100% with contain. No
    /// background or padding is passed, so padding falls back to 0px. Only the outer node is
    /// hidden.
    /// </summary>
    private static ImageElementStyleV2 HiddenImage(
            string id,
            string label,
            string width,
            string height
        )
    {
        var element = Image(id, label, width, height, "100%", "100%", "contain");
        element.Node.Visible = false;
        return element;
    }
}
