/*
 * Defines the default styling tree for an in-game global scoreboard overlay as nested style
 * objects whose values are CSS strings, many of them var(--lb-...) custom properties. The primary
 * constructor takes the outer container, the top and bottom sections and optional custom CSS, and
 * copies them straight into settable properties. The parameterless constructor chains into it with
 * a complete hand-built tree. The top section is a three-column grid holding the left team, the
 * tournament icon and the right team, and the bottom section is a row of left objectives, game
 * timer and right objectives. Nested nodes carry dotted path ids that match their place in the
 * tree, and many also carry an order among their siblings.
 */
using System;
using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

/// <summary>
/// Registers the class through three attributes. As a style variant it gets the output directory
/// "ingame", the type identifier "GlobalScoreboardV2", the category "Global" and the default
/// format. For the V2 style editor it is listed under the name "Global Scoreboard", with the single
/// extra key "GlobalScoreboard" and ReleaseReady set. Its config file version is "1.0". That string
/// matches the 1.0 FileVersion default below, but nothing in this class ties the two together, so
/// raising one leaves them out of step unless both are edited.
/// </summary>
[StyleVariant(OutDir = "ingame", TypeIdentifier = "GlobalScoreboardV2", Category = "Global", Format = StyleVariantFormat.Default)]
[StyleEditorV2("Global Scoreboard", ["GlobalScoreboard"], ReleaseReady = true)]
[ConfigFileVersion("1.0")]
public class GlobalScoreboardV2
(
    ContainerStyleV2 container,
    TopContentV2 topContent,
    BottomContentV2 bottomContent,
    string? customCSS = null
) : IStyleVariant
{
    // ── Style tree ────────────────────────────────────────────────────────────

    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = new("globalScoreboard", "Global Scoreboard");

    /// <summary>
    /// Starts at System.Version(1, 0), whose Major is 1, Minor is 0, Build and Revision are -1, and
    /// whose ToString gives "1.0". The setter is public, so any caller or serializer can replace
    /// the value after construction. Neither constructor reads it, and UpdateFileVersion below
    /// leaves it unchanged.
    /// </summary>
    public Version FileVersion { get; set; } = new(1, 0);

    /// <summary>
    /// Outer wrapper of the whole scoreboard, assigned once from the primary constructor parameter
    /// with no null check, so passing null gives a null property. The parameter is used only in
    /// this initializer, so C# keeps no hidden field for it, and later reads and writes go through
    /// this property alone. In the parameterless default it is an absolutely positioned flex column
    /// with top, right and left set to "0" and margin "0 auto". It also has a 2px gap, centred
    /// items, a transparent background, and width and maxWidth both set to "fit-content".
    /// </summary>
    public ContainerStyleV2 Container { get; set; } = container;
    /// <summary>
    /// Upper band, set from its constructor parameter in the same way as Container. Its default
    /// grid has columns "1fr 4rem 1fr", a single 4rem row and 2px gaps. The tournament icon
    /// therefore gets a fixed middle track, and the two team sections split the rest equally. With
    /// a 16px rem and a 400px grid, each outer track gets (400 − 64 − 4) / 2 = 166px. Each team
    /// section holds a 140px relatively positioned pit timer that enters and exits with a 0.28s
    /// collapse animation. The timer's 12px bar is pinned absolutely to its right edge from top to
    /// bottom.
    /// </summary>
    public TopContentV2 TopContent { get; set; } = topContent;
    /// <summary>
    /// Lower band, set from its constructor parameter like the other two sections. Its default is a
    /// centred flex row whose background color field holds a vertical linear-gradient between two
    /// overlay surface variables. It has a subtle solid border and the same 0.125rem-offset shadow
    /// as the team sections. The left objective list uses row-reverse with a 16px right margin, and
    /// the right list uses row with a 16px left margin, keeping both apart from the 80px game
    /// timer. Each list pairs grub and plate icons with 16px counts and lists seven dragon image
    /// paths as its content.
    /// </summary>
    public BottomContentV2 BottomContent { get; set; } = bottomContent;

    // ── CSS ───────────────────────────────────────────────────────────────────
    public string? CustomCss { get; set; } = customCSS;

    /// <summary>
    /// Builds the default scoreboard by chaining to the primary constructor. Every call evaluates
    /// each nested new expression again, so the returned tree shares no objects with any other
    /// default instance, and editing one leaves the others unchanged. The two team sections mirror
    /// each other. The left team lays out its section, score row, tower and gold with row-reverse,
    /// and colours its tower, gold, kill count and gold-advantage background with
    /// var(--lb-side-blue). The right team uses row and var(--lb-side-red). Left kills are
    /// right-aligned and right kills left-aligned. In both series indicators the active dot uses
    /// the neutral team colour, and the inactive dot uses that side's colour.
    /// </summary>
    public GlobalScoreboardV2() : this
    (
        container: new ContainerStyleV2
        (
            layout: new LayoutStyleV2
            (
                display: "flex",
                flexDirection: "column",
                gridTemplateColumns: null,
                gridTemplateRows: null,
                gap: "2px",
                aspectRatio: null,
                columnGap: null,
                justifyContent: "flex-start",
                alignItems: "center",
                padding: "0px",
                margin: "0 auto"
            ),
            sizing: new SizingStyleV2
            (
                width: "fit-content",
                height: "",
                maxWidth: "fit-content"
            ),
            positionTransform: new PositionTransformStyleV2
            (
                position: "absolute",
                top: "0",
                right: "0",
                bottom: "",
                left: "0",
                zIndex: "",
                translateX: "",
                translateY: ""
            ),
            background: new BackgroundStyleV2
            (
                color: "transparent",
                imageSrc: "none",
                size: null
            ),
            border: new BorderStyleV2
            (
                color: "",
                width: "",
                style: "",
                radius: ""
            ),
            shadow: new ShadowStyleV2(),
            animation: new AnimationStyleV2(),
            customCss: null
        ),
        topContent: new TopContentV2
        (
            Container: new ContainerStyleV2
            (
                layout: new LayoutStyleV2
                (
                    display: "grid",
                    flexDirection: null,
                    gridTemplateColumns: "1fr 4rem 1fr",
                    gridTemplateRows: "4rem",
                    gap: "2px",
                    aspectRatio: null,
                    columnGap: null,
                    justifyContent: "center",
                    alignItems: "flex-start",
                    padding: "0px",
                    margin: "0px"
                ),
                sizing: new SizingStyleV2
                (
                    width: "auto",
                    height: "",
                    maxWidth: "64px"
                ),
                positionTransform: new PositionTransformStyleV2(position: "static"),
                background: new BackgroundStyleV2
                (
                    color: "transparent",
                    imageSrc: "none"
                ),
                border: new BorderStyleV2
                (
                    color: "",
                    width: "",
                    style: "",
                    radius: ""
                ),
                shadow: new ShadowStyleV2(),
                customCss: ".topContent-leftTeam {\n  justify-self: end;\n}\n"
                + ".topContent-rightTeam {\n  justify-self: start;\n}\n"
            ),
            LeftTeam: new TeamSectionV2
            (
                Node: new StyleNodeMeta("topContent.leftTeam", "Left Team"),
                Container: new ContainerStyleV2
                (
                    layout: new LayoutStyleV2
                    (
                        display: "flex",
                        flexDirection: "row-reverse",
                        gridTemplateColumns: null,
                        gridTemplateRows: null,
                        gap: "0px",
                        aspectRatio: null,
                        columnGap: null,
                        justifyContent: "flex-end",
                        alignItems: "center",
                        padding: "0px",
                        margin: "0px"
                    ),
                    sizing: new SizingStyleV2
                    (
                        width: "fit-content",
                        height: "",
                        minWidth: "",
                        maxWidth: "100%",
                        minHeight: "",
                        maxHeight: ""
                    ),
                    positionTransform: new PositionTransformStyleV2(position: "static"),
                    background: new BackgroundStyleV2
                    (
                        color: "var(--lb-overlay-surface-base)",
                        imageSrc: "none",
                        size: null
                    ),
                    border: new BorderStyleV2
                    (
                        color: "var(--lb-overlay-border-subtle)",
                        width: "var(--lb-overlay-border-width)",
                        style: "solid",
                        radius: "var(--lb-radius-xs)"
                    ),
                    shadow: new ShadowStyleV2
                    (
                        enabled: true,
                        color: new ColorStyleV2("rgb(0 0 0 / 44%)"),
                        offsetX: "0px",
                        offsetY: "0.125rem",
                        blur: "0.5rem",
                        spread: "0px",
                        inset: false
                    ),
                    customCss: null
                ),
                TeamInfo: new TeamInfoV2
                (
                    Node: new StyleNodeMeta("topContent.leftTeam.teamInfo", "Team Info"),
                    Container: new ContainerStyleV2
                    (
                        layout: new LayoutStyleV2
                        (
                            display: "flex",
                            flexDirection: "row",
                            gridTemplateColumns: null,
                            gridTemplateRows: null,
                            gap: "0px",
                            aspectRatio: null,
                            columnGap: null,
                            justifyContent: "center",
                            alignItems: "center",
                            padding: "0px",
                            margin: "0px"
                        ),
                        sizing: new SizingStyleV2
                        (
                            width: "auto",
                            height: "",
                            minWidth: "",
                            maxWidth: "100%",
                            minHeight: "",
                            maxHeight: ""
                        ),
                        positionTransform: new PositionTransformStyleV2(position: "static"),
                        background: new BackgroundStyleV2
                        (
                            color: "transparent",
                            imageSrc: "none"
                        ),
                        border: new BorderStyleV2
                        (
                            color: "",
                            width: "",
                            style: "",
                            radius: ""
                        ),
                        shadow: new ShadowStyleV2(),
                        customCss: null
                    ),
                    TeamIcon: new TeamIconV2
                    (
                        Node: new StyleNodeMeta("topContent.leftTeam.teamInfo.teamIcon", "Team Icon"),
                        Container: new ContainerStyleV2
                        (
                            layout: new LayoutStyleV2
                            (
                                display: "flex",
                                flexDirection: null,
                                gridTemplateColumns: null,
                                gridTemplateRows: null,
                                gap: "0px",
                                aspectRatio: null,
                                columnGap: null,
                                justifyContent: "center",
                                alignItems: "center",
                                padding: "8px",
                                margin: "0px"
                            ),
                            sizing: new SizingStyleV2
                            (
                                width: "64px",
                                height: "",
                                minWidth: "",
                                maxWidth: "64px",
                                minHeight: "",
                                maxHeight: ""
                            ),
                            positionTransform: new PositionTransformStyleV2(position: "static"),
                            background: new BackgroundStyleV2
                            (
                                color: "transparent",
                                imageSrc: "none"
                            ),
                            border: new BorderStyleV2
                            (
                                color: "",
                                width: "",
                                style: "",
                                radius: ""
                            ),
                            shadow: null!,
                            customCss: null
                        ),
                        Icon: new ImageStyleV2
                        (
                            node: new StyleNodeMeta("topContent.leftTeam.teamInfo.teamIcon.icon", "Icon Image", "image"),
                            sizing: new SizingStyleV2
                            (
                                width: "100%",
                                height: "",
                                minWidth: "",
                                maxWidth: "100%",
                                minHeight: "",
                                maxHeight: ""
                            ),
                            shadow: new ShadowStyleV2(),
                            objectFit: "cover",
                            objectPosition: "center"
                        )
                    ),
                    BooleanIndicator: new BooleanIndicatorV2
                    (
                        Node: new StyleNodeMeta
                        (
                            "topContent.leftTeam.teamInfo.booleanIndicator",
                            "Series Indicator",
                            nodeOrder: 1
                        ),
                        Container: new ContainerStyleV2
                        (
                            layout: new LayoutStyleV2
                            (
                                display: "flex",
                                flexDirection: "column",
                                gridTemplateColumns: null,
                                gridTemplateRows: null,
                                gap: "4px",
                                aspectRatio: null,
                                columnGap: null,
                                justifyContent: "center",
                                alignItems: "center",
                                padding: "4px",
                                margin: "0px"
                            ),
                            sizing: new SizingStyleV2
                            (
                                width: "auto",
                                height: "",
                                minWidth: "",
                                maxWidth: "100%",
                                minHeight: "",
                                maxHeight: ""
                            ),
                            positionTransform: new PositionTransformStyleV2(position: "static"),
                            background: new BackgroundStyleV2
                            (
                                color: "transparent",
                                imageSrc: "none"
                            ),
                            border: new BorderStyleV2
                            (
                                color: "",
                                width: "",
                                style: "",
                                radius: ""
                            ),
                            shadow: new ShadowStyleV2(),
                            customCss: null
                        ),
                        ActiveIndicator: new IndicatorV2
                        (
                            Node: new StyleNodeMeta
                            (
                                "topContent.leftTeam.teamInfo.booleanIndicator.activeIndicator",
                                "Active Indicator",
                                nodeOrder: 1
                            ),
                            Container: new ContainerStyleV2
                            (
                                layout: new LayoutStyleV2
                                (
                                    display: "",
                                    flexDirection: null,
                                    gridTemplateColumns: null,
                                    gridTemplateRows: null,
                                    gap: "0px",
                                    aspectRatio: null,
                                    columnGap: null,
                                    justifyContent: "",
                                    alignItems: "",
                                    padding: "0px",
                                    margin: "0px"
                                ),
                                sizing: new SizingStyleV2
                                (
                                    width: "16px",
                                    height: "",
                                    minWidth: "",
                                    maxWidth: "100%",
                                    minHeight: "",
                                    maxHeight: ""
                                ),
                                positionTransform: new PositionTransformStyleV2(position: "static"),
                                background: new BackgroundStyleV2
                                (
                                    color: "var(--lb-overlay-team-neutral)",
                                    imageSrc: "none"
                                ),
                                border: new BorderStyleV2
                                (
                                    color: "",
                                    width: "",
                                    style: "",
                                    radius: ""
                                ),
                                shadow: new ShadowStyleV2(),
                                customCss: null
                            )
                        ),
                        InactiveIndicator: new IndicatorV2
                        (
                            Node: new StyleNodeMeta
                            (
                                "topContent.leftTeam.teamInfo.booleanIndicator.inactiveIndicator",
                                "Inactive Indicator",
                                nodeOrder: 2
                            ),
                            Container: new ContainerStyleV2
                            (
                                layout: new LayoutStyleV2
                                (
                                    display: "",
                                    flexDirection: null,
                                    gridTemplateColumns: null,
                                    gridTemplateRows: null,
                                    gap: "0px",
                                    aspectRatio: null,
                                    columnGap: null,
                                    justifyContent: "",
                                    alignItems: "",
                                    padding: "0px",
                                    margin: "0px"
                                ),
                                sizing: new SizingStyleV2
                                (
                                    width: "16px",
                                    height: "",
                                    minWidth: "",
                                    maxWidth: "100%",
                                    minHeight: "",
                                    maxHeight: ""
                                ),
                                positionTransform: new PositionTransformStyleV2(position: "static"),
                                background: new BackgroundStyleV2
                                (
                                    color: "var(--lb-side-blue)",
                                    imageSrc: "none"
                                ),
                                border: new BorderStyleV2
                                (
                                    color: "",
                                    width: "",
                                    style: "",
                                    radius: ""
                                ),
                                shadow: new ShadowStyleV2(),
                                customCss: null
                            )
                        )
                    ),
                    TeamInfos: new TeamInfosV2
                    (
                        Node: new StyleNodeMeta("topContent.leftTeam.teamInfo.teamInfos", "Team Infos", nodeOrder: 2),
                        Container: new ContainerStyleV2
                        (
                            layout: new LayoutStyleV2
                            (
                                display: "flex",
                                flexDirection: "column",
                                gridTemplateColumns: null,
                                gridTemplateRows: null,
                                gap: "0px",
                                aspectRatio: null,
                                columnGap: null,
                                justifyContent: "center",
                                alignItems: "center",
                                padding: "0px",
                                margin: "0px"
                            ),
                            sizing: new SizingStyleV2
                            (
                                width: "112px",
                                height: "",
                                minWidth: "",
                                maxWidth: "100%",
                                minHeight: "",
                                maxHeight: ""
                            ),
                            positionTransform: new PositionTransformStyleV2(position: "static"),
                            background: new BackgroundStyleV2
                            (
                                color: "transparent",
                                imageSrc: "none"
                            ),
                            border: new BorderStyleV2
                            (
                                color: "",
                                width: "",
                                style: "",
                                radius: ""
                            ),
                            shadow: new ShadowStyleV2(),
                            customCss: null
                        ),
                        TeamName: new TextStyleV2
                        (
                            node: new StyleNodeMeta
                            (
                                "topContent.leftTeam.teamInfo.teamInfos.teamName",
                                "Team Name",
                                "text"
                            ),
                            color: "var(--lb-overlay-text-primary)",
                            fontFamily: "var(--lb-font-display)",
                            fontWeight: "700",
                            fontSize: "24px",
                            textAlign: "center",
                            textTransform: "none",
                            textDecoration: "none",
                            lineHeight: "1",
                            letterSpacing: "normal",
                            wordSpacing: "normal"
                        ),
                        TeamInfo: new TextStyleV2
                        (
                            node: new StyleNodeMeta
                            (
                                "topContent.leftTeam.teamInfo.teamInfos.teamInfo",
                                "Team Info",
                                "text",
                                1
                            ),
                            color: "var(--lb-overlay-text-secondary)",
                            fontFamily: "var(--lb-font-body)",
                            fontWeight: "400",
                            fontSize: "14px",
                            textAlign: "center",
                            textTransform: "none",
                            textDecoration: "none",
                            lineHeight: "normal",
                            letterSpacing: "normal",
                            wordSpacing: "normal"
                        ),
                        SeasonScores: new TextStyleV2
                        (
                            node: new StyleNodeMeta
                            (
                                "topContent.leftTeam.teamInfo.teamInfos.seasonScores",
                                "Season Score",
                                "text",
                                2
                            ),
                            color: "var(--lb-overlay-text-secondary)",
                            fontFamily: "var(--lb-font-body)",
                            fontWeight: "400",
                            fontSize: "14px",
                            textAlign: "center",
                            textTransform: "none",
                            textDecoration: "none",
                            lineHeight: "normal",
                            letterSpacing: "normal",
                            wordSpacing: "normal"
                        )
                    )
                ),
                PitTimer: new ObjectiveTimerV2
                (
                    Node: new StyleNodeMeta("topContent.leftTeam.pitTimer", "Dragon Pit Timer", nodeOrder: 1),
                    Container: new ContainerStyleV2
                    (
                        layout: new LayoutStyleV2
                        (
                            display: "flex",
                            flexDirection: "row",
                            gridTemplateColumns: null,
                            gridTemplateRows: null,
                            gap: "0px",
                            aspectRatio: null,
                            columnGap: null,
                            justifyContent: "flex-start",
                            alignItems: "center",
                            padding: "0.5rem 0.8rem 0.5rem 0.8rem",
                            margin: "0px"
                        ),
                        sizing: new SizingStyleV2
                        (
                            width: "140px",
                            height: "",
                            minWidth: "",
                            maxWidth: "100%",
                            minHeight: "",
                            maxHeight: ""
                        ),
                        positionTransform: new PositionTransformStyleV2
                        (
                            position: "relative",
                            top: "0",
                            right: "0",
                            bottom: "0",
                            left: "auto",
                            zIndex: "",
                            translateX: "",
                            translateY: ""
                        ),
                        background: new BackgroundStyleV2
                        (
                            color: "var(--lb-overlay-surface-strong)",
                            imageSrc: "none"
                        ),
                        border: new BorderStyleV2
                        (
                            color: "",
                            width: "",
                            style: "",
                            radius: ""
                        ),
                        shadow: new ShadowStyleV2(enabled: false),
                        animation: new AnimationStyleV2
                        (
                            enter: new AnimationDirectionStyleV2
                            (
                                Enabled: true,
                                Type: "collapse",
                                Duration: "0.28s",
                                Easing: "ease-out"
                            ),
                            exit: new AnimationDirectionStyleV2
                            (
                                Enabled: true,
                                Type: "collapse",
                                Duration: "0.28s",
                                Easing: "ease-in"
                            )
                        )
                    ),
                    Icon: new ImageStyleV2
                    (
                        node: new StyleNodeMeta("topContent.leftTeam.pitTimer.icon", "Dragon Icon", "image", 1),
                        sizing: new SizingStyleV2
                        (
                            width: "auto",
                            height: "",
                            maxWidth: "70%",
                            minHeight: "",
                            maxHeight: ""
                        ),
                        shadow: new ShadowStyleV2(),
                        objectFit: "cover",
                        objectPosition: "center",
                        content: new ImageContentStyleV2("/style/ingame/objectives/dragonpit/elder_white.svg")
                    ),
                    TextContainer: new TextContainerV2
                    (
                        Node: new StyleNodeMeta(
                            "topContent.leftTeam.pitTimer.textContainer", "Text Container", "container", 2),
                        Container: new ContainerStyleV2
                        (
                            layout: new LayoutStyleV2
                            (
                                display: "flex",
                                flexDirection: "column",
                                gridTemplateColumns: null,
                                gridTemplateRows: null,
                                gap: "0px",
                                aspectRatio: null,
                                columnGap: null,
                                justifyContent: "center",
                                alignItems: "center",
                                padding: "0px 8px 0px 0px",
                                margin: "0px"
                            ),
                            sizing: new SizingStyleV2
                            (
                                width: "100%",
                                height: "",
                                minWidth: "",
                                maxWidth: "100%",
                                minHeight: "",
                                maxHeight: ""
                            ),
                            positionTransform: new PositionTransformStyleV2(position: "static"),
                            background: new BackgroundStyleV2
                            (
                                color: "transparent",
                                imageSrc: "none"
                            ),
                            border: new BorderStyleV2
                            (
                                color: "",
                                width: "",
                                style: "",
                                radius: ""
                            ),
                            shadow: new ShadowStyleV2(),
                            customCss: null
                        ),
                        TimerText: new TextStyleV2
                        (
                            node: new StyleNodeMeta
                            (
                                "topContent.leftTeam.pitTimer.textContainer.timerText",
                                "Timer Text",
                                "text"
                            ),
                            color: "var(--lb-overlay-highlight)",
                            fontFamily: "var(--lb-font-numeric)",
                            fontWeight: "700",
                            fontSize: "18px",
                            textAlign: "center",
                            textTransform: "none",
                            textDecoration: "none",
                            lineHeight: "1",
                            letterSpacing: "normal",
                            wordSpacing: "normal"
                        ),
                        GoldText: new TextStyleV2
                        (
                            node: new StyleNodeMeta
                            (
                                "topContent.leftTeam.pitTimer.textContainer.goldText",
                                "Gold Text",
                                "text",
                                1
                            ),
                            color: "var(--lb-overlay-text-secondary)",
                            fontFamily: "var(--lb-font-numeric)",
                            fontWeight: "600",
                            fontSize: "14px",
                            textAlign: "center",
                            textTransform: "none",
                            textDecoration: "none",
                            lineHeight: "1",
                            letterSpacing: "normal",
                            wordSpacing: "normal"
                        )
                    ),
                    TimerBar: new TimerBarV2
                    (
                        Node: new StyleNodeMeta("topContent.leftTeam.pitTimer.timerBar", "Timer Bar", "container", 3),
                        Container: new ContainerStyleV2
                        (
                            layout: new LayoutStyleV2
                            (
                                display: "flex",
                                flexDirection: null,
                                gridTemplateColumns: null,
                                gridTemplateRows: null,
                                gap: null,
                                aspectRatio: null,
                                columnGap: null,
                                justifyContent: null,
                                alignItems: null,
                                padding: "0px",
                                margin: "0px"
                            ),
                            sizing: new SizingStyleV2
                            (
                                width: "12px",
                                height: "",
                                minWidth: "",
                                maxWidth: "100%",
                                minHeight: "",
                                maxHeight: ""
                            ),
                            positionTransform: new PositionTransformStyleV2
                                (
                                    position: "absolute",
                                    top: "0px",
                                    right: "0px",
                                    bottom: "0px",
                                    left: "",
                                    zIndex: "",
                                    translateX: "",
                                    translateY: ""
                                ),
                            background: new BackgroundStyleV2
                                (
                                    color: "transparent",
                                    imageSrc: "none"
                                ),
                            border: new BorderStyleV2
                                (
                                    color: "",
                                    width: "",
                                    style: "",
                                    radius: ""
                                ),
                            shadow: new ShadowStyleV2(),
                            customCss: null
                        ),
                        RemainingTime: new RemainingTimeV2
                        (
                            Node: new StyleNodeMeta
                            (
                                "topContent.leftTeam.pitTimer.timerBar.remainingTime",
                                "Remaining Time",
                                nodeOrder: 1
                            ),
                            Container: new ContainerStyleV2
                            (
                                layout: new LayoutStyleV2
                                (
                                    display: "flex",
                                    flexDirection: null,
                                    gridTemplateColumns: null,
                                    gridTemplateRows: null,
                                    gap: null,
                                    aspectRatio: null,
                                    columnGap: null,
                                    justifyContent: null,
                                    alignItems: null,
                                    padding: "0px",
                                    margin: "0px"
                                ),
                                sizing: new SizingStyleV2
                                (
                                    width: "100%",
                                    height: "",
                                    minWidth: "",
                                    maxWidth: "",
                                    minHeight: "",
                                    maxHeight: ""
                                ),
                                positionTransform: new PositionTransformStyleV2(position: "absolute", top: "0",
                                    right: "0", bottom: "", left: ""),
                                background: new BackgroundStyleV2
                                (
                                    color: "var(--lb-overlay-highlight)",
                                    imageSrc: "none"
                                ),
                                border: new BorderStyleV2
                                (
                                    color: "",
                                    width: "",
                                    style: "",
                                    radius: ""
                                ),
                                shadow: new ShadowStyleV2(),
                                customCss: null
                            )
                        )
                    )
                ),
                TeamScore: new TeamScoreV2
                (
                    Node: new StyleNodeMeta("topContent.leftTeam.teamScore", "Team Score", nodeOrder: 2),
                    Container: new ContainerStyleV2
                    (
                        layout: new LayoutStyleV2
                        (
                            display: "flex",
                            flexDirection: "row-reverse",
                            gridTemplateColumns: null,
                            gridTemplateRows: null,
                            gap: "0px",
                            aspectRatio: null,
                            columnGap: null,
                            justifyContent: "space-around",
                            alignItems: "center",
                            padding: "0px 16px 0px 16px",
                            margin: "0px"
                        ),
                        sizing: new SizingStyleV2
                        (
                            width: "auto",
                            height: "",
                            minWidth: "",
                            maxWidth: "100%",
                            minHeight: "",
                            maxHeight: ""
                        ),
                        positionTransform: new PositionTransformStyleV2(position: "static"),
                        background: new BackgroundStyleV2
                        (
                            color: "transparent",
                            imageSrc: "none"
                        ),
                        border: new BorderStyleV2
                        (
                            color: "",
                            width: "",
                            style: "",
                            radius: ""
                        ),
                        shadow: new ShadowStyleV2(),
                        customCss: null
                    ),
                    Tower: new TextWidthIconStyleV2
                    (
                        node: new StyleNodeMeta("topContent.leftTeam.teamScore.tower", "Tower Score"),
                        container: new ContainerStyleV2
                        (
                            layout: new LayoutStyleV2
                            (
                                display: "flex",
                                flexDirection: "row-reverse",
                                gridTemplateColumns: null,
                                gridTemplateRows: null,
                                gap: "8px",
                                aspectRatio: null,
                                columnGap: null,
                                justifyContent: "center",
                                alignItems: "center",
                                padding: "0px",
                                margin: "0px"
                            ),
                            sizing: new SizingStyleV2
                            (
                                width: "48px",
                                height: "",
                                minWidth: "",
                                maxWidth: "100%",
                                minHeight: "",
                                maxHeight: ""
                            ),
                            positionTransform: new PositionTransformStyleV2(position: "static"),
                            background: new BackgroundStyleV2
                            (
                                color: "transparent",
                                imageSrc: "none"
                            ),
                            border: new BorderStyleV2
                            (
                                color: "",
                                width: "",
                                style: "",
                                radius: ""
                            ),
                            shadow: null!,
                            customCss: null
                        ),
                        text: new TextStyleV2
                        (
                            node: new StyleNodeMeta(
                                "topContent.leftTeam.teamScore.tower.text", "Tower Count", "text"),
                            color: "var(--lb-side-blue)",
                            fontFamily: "var(--lb-font-numeric)",
                            fontWeight: "600",
                            fontSize: "32px",
                            textAlign: "center"
                        ),
                        image: new ImageStyleV2
                        (
                            node: new StyleNodeMeta(
                                "topContent.leftTeam.teamScore.tower.image", "Tower Icon", "image", 1),
                            sizing: new SizingStyleV2
                            (
                                width: "auto",
                                height: "",
                                minWidth: "",
                                maxWidth: "27px",
                                minHeight: "",
                                maxHeight: ""
                            ),
                            shadow: new ShadowStyleV2(),
                            objectFit: "cover",
                            objectPosition: "center",
                            content: new ImageContentStyleV2("/style/ingame/scoreboard/tower.png")
                        )
                    ),
                    Gold: new GoldV2
                    (
                        Node: new StyleNodeMeta("topContent.leftTeam.teamScore.gold", "Gold Container", "container", 1),
                        Container: new ContainerStyleV2
                        (
                            layout: new LayoutStyleV2
                            (
                                display: "flex",
                                flexDirection: "column",
                                gridTemplateColumns: null,
                                gridTemplateRows: null,
                                gap: "0px",
                                aspectRatio: null,
                                columnGap: null,
                                justifyContent: "center",
                                alignItems: "center",
                                padding: "0px",
                                margin: "0 16px"
                            ),
                            sizing: new SizingStyleV2
                            (
                                width: "auto",
                                height: "",
                                minWidth: "",
                                maxWidth: "100%",
                                minHeight: "",
                                maxHeight: ""
                            ),
                            positionTransform: new PositionTransformStyleV2(position: "relative"),
                            background: new BackgroundStyleV2
                            (
                                color: "transparent",
                                imageSrc: "none"
                            ),
                            border: new BorderStyleV2
                            (
                                color: "",
                                width: "",
                                style: "",
                                radius: ""
                            ),
                            shadow: new ShadowStyleV2(),
                            customCss: null
                        ),
                        Gold: new TextWidthIconStyleV2
                        (
                            node: new StyleNodeMeta(
                                "topContent.leftTeam.teamScore.gold.gold", "Gold Info", "container"),
                            container: new ContainerStyleV2
                            (
                                layout: new LayoutStyleV2
                                (
                                    display: "flex",
                                    flexDirection: "row-reverse",
                                    gridTemplateColumns: null,
                                    gridTemplateRows: null,
                                    gap: "8px",
                                    aspectRatio: null,
                                    columnGap: null,
                                    justifyContent: "center",
                                    alignItems: "center",
                                    padding: "0px",
                                    margin: "0px"
                                ),
                                sizing: new SizingStyleV2
                                (
                                    width: "auto",
                                    height: "",
                                    minWidth: "",
                                    maxWidth: "auto",
                                    minHeight: "",
                                    maxHeight: ""
                                ),
                                positionTransform: new PositionTransformStyleV2(position: "static"),
                                background: new BackgroundStyleV2
                                (
                                    color: "transparent",
                                    imageSrc: "none"
                                ),
                                border: new BorderStyleV2
                                (
                                    color: "",
                                    width: "",
                                    style: "",
                                    radius: ""
                                ),
                                shadow: null!,
                                customCss: null
                            ),
                            text: new TextStyleV2
                            (
                                node: new StyleNodeMeta("topContent.leftTeam.teamScore.gold.gold.text",
                                    "Gold Amount", "text"),
                                color: "var(--lb-side-blue)",
                                fontFamily: "var(--lb-font-numeric)",
                                fontWeight: "600",
                                fontSize: "32px",
                                textAlign: "center"
                            ),
                            image: new ImageStyleV2
                            (
                                node: new StyleNodeMeta("topContent.leftTeam.teamScore.gold.gold.image", "Gold Icon",
                                    "image", 1),
                                sizing: new SizingStyleV2
                                (
                                    width: "auto",
                                    height: "",
                                    minWidth: "",
                                    maxWidth: "27px",
                                    minHeight: "",
                                    maxHeight: ""
                                ),
                                shadow: new ShadowStyleV2(),
                                objectFit: "cover",
                                objectPosition: "center",
                                content: new ImageContentStyleV2("/style/ingame/scoreboard/gold.png")
                            )
                        ),
                        GoldAdvantage: new GoldAdvantageV2
                        (
                            Node: new StyleNodeMeta("topContent.leftTeam.teamScore.gold.goldAdvantage",
                                "Gold Advantage", nodeOrder: 1),
                            Container: new ContainerStyleV2
                            (
                                layout: new LayoutStyleV2
                                (
                                    display: "flex",
                                    flexDirection: null,
                                    gridTemplateColumns: null,
                                    gridTemplateRows: null,
                                    gap: "0px",
                                    aspectRatio: null,
                                    columnGap: null,
                                    justifyContent: "center",
                                    alignItems: "center",
                                    padding: "0px 10px 0px 30px",
                                    margin: "0px"
                                ),
                                sizing: new SizingStyleV2
                                (
                                    width: "100%",
                                    height: "",
                                    minWidth: "",
                                    maxWidth: "17.6px",
                                    minHeight: "",
                                    maxHeight: ""
                                ),
                                positionTransform: new PositionTransformStyleV2(position: "absolute", top: "", right: "", bottom: "0", left: ""),
                                background: new BackgroundStyleV2
                                (
                                    color: "var(--lb-side-blue)",
                                    imageSrc: "none"
                                ),
                                border: new BorderStyleV2
                                (
                                    color: "",
                                    width: "",
                                    style: "",
                                    radius: ""
                                ),
                                shadow: new ShadowStyleV2(),
                                customCss: null
                            ),
                            Text: new TextStyleV2
                            (
                                node: new StyleNodeMeta("topContent.leftTeam.teamScore.gold.goldAdvantage.text",
                                    "Advantage Text", "text"),
                                color: "var(--lb-overlay-text-primary)",
                                fontFamily: "var(--lb-font-numeric)",
                                fontWeight: "600",
                                fontSize: "14px",
                                textAlign: "center"
                            )
                        )
                    ),
                    Kills: new TextStyleV2
                    (
                        node: new StyleNodeMeta("topContent.leftTeam.teamScore.kills", "Kills Count", "text", 2),
                        color: "var(--lb-side-blue)",
                        fontFamily: "var(--lb-font-numeric)",
                        fontWeight: "600",
                        fontSize: "48px",
                        textAlign: "right",
                        customCss: "/* Custom CSS for \"Kills Count\" */\n"
                        + ".topContent-leftTeam-teamScore-kills {\n  display: inline-block; \n"
                        + "width: 2ch; \nfont-variant-numeric: tabular-nums;\n}\n"
                    )
                )
            ),
            TournamentIcon: new TournamentIconV2
            (
                Node: new StyleNodeMeta("topContent.tournamentIcon", "Tournament Icon", nodeOrder: 1),
                Container: new ContainerStyleV2
                (
                    layout: new LayoutStyleV2
                    (
                        display: "flex",
                        flexDirection: null,
                        gridTemplateColumns: null,
                        gridTemplateRows: null,
                        gap: "0px",
                        aspectRatio: null,
                        columnGap: null,
                        justifyContent: "center",
                        alignItems: "center",
                        padding: "0px",
                        margin: "0px"
                    ),
                    sizing: new SizingStyleV2
                    (
                        width: "auto",
                        height: "",
                        minWidth: "",
                        maxWidth: "100%",
                        minHeight: "",
                        maxHeight: ""
                    ),
                    positionTransform: new PositionTransformStyleV2(position: "static"),
                    background: new BackgroundStyleV2
                    (
                        color: "var(--lb-overlay-surface-base)",
                        imageSrc: "none"
                    ),
                    border: new BorderStyleV2
                    (
                        color: "",
                        width: "",
                        style: "",
                        radius: "var(--lb-radius-xs)"
                    ),
                    shadow: new ShadowStyleV2
                    (
                        enabled: true,
                        color: new ColorStyleV2("rgb(0 0 0 / 44%)"),
                        offsetX: "0px",
                        offsetY: "0.125rem",
                        blur: "0.5rem",
                        spread: "0px",
                        inset: false
                    ),
                    customCss: null
                ),
                Icon: new ImageStyleV2
                (
                    node: new StyleNodeMeta("topContent.tournamentIcon.icon", "Tournament Logo", "image", 2),
                    sizing: new SizingStyleV2
                    (
                        width: "100%",
                        height: "",
                        minWidth: "",
                        maxWidth: "100%",
                        minHeight: "",
                        maxHeight: ""
                    ),
                    shadow: new ShadowStyleV2(),
                    objectFit: "contain",
                    objectPosition: "center"
                )
            ),
            RightTeam: new TeamSectionV2
            (
                Node: new StyleNodeMeta("topContent.rightTeam", "Right Team", nodeOrder: 2),
                Container: new ContainerStyleV2
                (
                    layout: new LayoutStyleV2
                    (
                        display: "flex",
                        flexDirection: "row",
                        gridTemplateColumns: null,
                        gridTemplateRows: null,
                        gap: "0px",
                        aspectRatio: null,
                        columnGap: null,
                        justifyContent: "flex-start",
                        alignItems: "center",
                        padding: "0px",
                        margin: "0px"
                    ),
                    sizing: new SizingStyleV2
                    (
                        width: "fit-content",
                        height: "",
                        minWidth: "",
                        maxWidth: "100%",
                        minHeight: "",
                        maxHeight: ""
                    ),
                    positionTransform: new PositionTransformStyleV2(position: "static"),
                    background: new BackgroundStyleV2
                    (
                        color: "var(--lb-overlay-surface-base)",
                        imageSrc: "none"
                    ),
                    border: new BorderStyleV2
                    (
                        color: "var(--lb-overlay-border-subtle)",
                        width: "var(--lb-overlay-border-width)",
                        style: "solid",
                        radius: "var(--lb-radius-xs)"
                    ),
                    shadow: new ShadowStyleV2
                    (
                        enabled: true,
                        color: new ColorStyleV2("rgb(0 0 0 / 44%)"),
                        offsetX: "0px",
                        offsetY: "0.125rem",
                        blur: "0.5rem",
                        spread: "0px",
                        inset: false
                    ),
                    customCss: null
                ),
                TeamInfo: new TeamInfoV2
                (
                    Node: new StyleNodeMeta("topContent.rightTeam.teamInfo", "Team Info"),
                    Container: new ContainerStyleV2
                    (
                        layout: new LayoutStyleV2
                        (
                            display: "flex",
                            flexDirection: "row-reverse",
                            gridTemplateColumns: null,
                            gridTemplateRows: null,
                            gap: "0px",
                            aspectRatio: null,
                            columnGap: null,
                            justifyContent: "center",
                            alignItems: "center",
                            padding: "0px",
                            margin: "0px"
                        ),
                        sizing: new SizingStyleV2
                        (
                            width: "auto",
                            height: "",
                            minWidth: "",
                            maxWidth: "100%",
                            minHeight: "",
                            maxHeight: ""
                        ),
                        positionTransform: new PositionTransformStyleV2(position: "static"),
                        background: new BackgroundStyleV2
                        (
                            color: "transparent",
                            imageSrc: "none"
                        ),
                        border: new BorderStyleV2
                        (
                            color: "",
                            width: "",
                            style: "",
                            radius: ""
                        ),
                        shadow: new ShadowStyleV2(),
                        customCss: null
                    ),
                    TeamIcon: new TeamIconV2
                    (
                        Node: new StyleNodeMeta("topContent.rightTeam.teamInfo.teamIcon", "Team Icon"),
                        Container: new ContainerStyleV2
                        (
                            layout: new LayoutStyleV2
                            (
                                display: "flex",
                                flexDirection: null,
                                gridTemplateColumns: null,
                                gridTemplateRows: null,
                                gap: "0px",
                                aspectRatio: null,
                                columnGap: null,
                                justifyContent: "center",
                                alignItems: "center",
                                padding: "8px",
                                margin: "0px"
                            ),
                            sizing: new SizingStyleV2
                            (
                                width: "64px",
                                height: "",
                                minWidth: "",
                                maxWidth: "64px",
                                minHeight: "",
                                maxHeight: ""
                            ),
                            positionTransform: new PositionTransformStyleV2(position: "static"),
                            background: new BackgroundStyleV2
                            (
                                color: "transparent",
                                imageSrc: "none"
                            ),
                            border: new BorderStyleV2
                            (
                                color: "",
                                width: "",
                                style: "",
                                radius: ""
                            ),
                            shadow: null!,
                            customCss: null
                        ),
                        Icon: new ImageStyleV2
                        (
                            node: new StyleNodeMeta("topContent.rightTeam.teamInfo.teamIcon.icon", "Icon Image",
                                "image"),
                            sizing: new SizingStyleV2
                            (
                                width: "100%",
                                height: "",
                                minWidth: "",
                                maxWidth: "100%",
                                minHeight: "",
                                maxHeight: ""
                            ),
                            shadow: new ShadowStyleV2(),
                            objectFit: "cover",
                            objectPosition: "center"
                        )
                    ),
                    BooleanIndicator: new BooleanIndicatorV2
                    (
                        Node: new StyleNodeMeta(
                            "topContent.rightTeam.teamInfo.booleanIndicator",
                            "Series Indicator",
                            nodeOrder: 1
                        ),
                        Container: new ContainerStyleV2
                        (
                            layout: new LayoutStyleV2
                            (
                                display: "flex",
                                flexDirection: "column",
                                gridTemplateColumns: null,
                                gridTemplateRows: null,
                                gap: "4px",
                                aspectRatio: null,
                                columnGap: null,
                                justifyContent: "center",
                                alignItems: "center",
                                padding: "4px",
                                margin: "0px"
                            ),
                            sizing: new SizingStyleV2
                            (
                                width: "auto",
                                height: "",
                                minWidth: "",
                                maxWidth: "100%",
                                minHeight: "",
                                maxHeight: ""
                            ),
                            positionTransform: new PositionTransformStyleV2(position: "static"),
                            background: new BackgroundStyleV2
                            (
                                color: "transparent",
                                imageSrc: "none"
                            ),
                            border: new BorderStyleV2
                            (
                                color: "",
                                width: "",
                                style: "",
                                radius: ""
                            ),
                            shadow: new ShadowStyleV2(),
                            customCss: null
                        ),
                        ActiveIndicator: new IndicatorV2
                        (
                            Node: new StyleNodeMeta(
                                "topContent.rightTeam.teamInfo.booleanIndicator.activeIndicator",
                                "Active Indicator",
                                nodeOrder: 1
                            ),
                            Container: new ContainerStyleV2
                            (
                                layout: new LayoutStyleV2
                                (
                                    display: "",
                                    flexDirection: null,
                                    gridTemplateColumns: null,
                                    gridTemplateRows: null,
                                    gap: "0px",
                                    aspectRatio: null,
                                    columnGap: null,
                                    justifyContent: "",
                                    alignItems: "",
                                    padding: "0px",
                                    margin: "0px"
                                ),
                                sizing: new SizingStyleV2
                                (
                                    width: "16px",
                                    height: "",
                                    minWidth: "",
                                    maxWidth: "100%",
                                    minHeight: "",
                                    maxHeight: ""
                                ),
                                positionTransform: new PositionTransformStyleV2(position: "static"),
                                background: new BackgroundStyleV2
                                (
                                    color: "var(--lb-overlay-team-neutral)",
                                    imageSrc: "none"
                                ),
                                border: new BorderStyleV2
                                (
                                    color: "",
                                    width: "",
                                    style: "",
                                    radius: ""
                                ),
                                shadow: new ShadowStyleV2(),
                                customCss: null
                            )
                        ),
                        InactiveIndicator: new IndicatorV2
                        (
                            Node: new StyleNodeMeta(
                                "topContent.rightTeam.teamInfo.booleanIndicator.inactiveIndicator",
                                "Inactive Indicator",
                                nodeOrder: 2
                            ),
                            Container: new ContainerStyleV2
                            (
                                layout: new LayoutStyleV2
                                (
                                    display: "",
                                    flexDirection: null,
                                    gridTemplateColumns: null,
                                    gridTemplateRows: null,
                                    gap: "0px",
                                    aspectRatio: null,
                                    columnGap: null,
                                    justifyContent: "",
                                    alignItems: "",
                                    padding: "0px",
                                    margin: "0px"
                                ),
                                sizing: new SizingStyleV2
                                (
                                    width: "16px",
                                    height: "",
                                    minWidth: "",
                                    maxWidth: "100%",
                                    minHeight: "",
                                    maxHeight: ""
                                ),
                                positionTransform: new PositionTransformStyleV2(position: "static"),
                                background: new BackgroundStyleV2
                                (
                                    color: "var(--lb-side-red)",
                                    imageSrc: "none"
                                ),
                                border: new BorderStyleV2
                                (
                                    color: "",
                                    width: "",
                                    style: "",
                                    radius: ""
                                ),
                                shadow: new ShadowStyleV2(),
                                customCss: null
                            )
                        )
                    ),
                    TeamInfos: new TeamInfosV2
                    (
                        Node: new StyleNodeMeta("topContent.rightTeam.teamInfo.teamInfos", "Team Infos",
                            nodeOrder: 2),
                        Container: new ContainerStyleV2
                        (
                            layout: new LayoutStyleV2
                            (
                                display: "flex",
                                flexDirection: "column",
                                gridTemplateColumns: null,
                                gridTemplateRows: null,
                                gap: "0px",
                                aspectRatio: null,
                                columnGap: null,
                                justifyContent: "center",
                                alignItems: "center",
                                padding: "0px",
                                margin: "0px"
                            ),
                            sizing: new SizingStyleV2
                            (
                                width: "112px",
                                height: "",
                                minWidth: "",
                                maxWidth: "100%",
                                minHeight: "",
                                maxHeight: ""
                            ),
                            positionTransform: new PositionTransformStyleV2(position: "static"),
                            background: new BackgroundStyleV2
                            (
                                color: "transparent",
                                imageSrc: "none"
                            ),
                            border: new BorderStyleV2
                            (
                                color: "",
                                width: "",
                                style: "",
                                radius: ""
                            ),
                            shadow: new ShadowStyleV2(),
                            customCss: null
                        ),
                        TeamName: new TextStyleV2
                        (
                            node: new StyleNodeMeta(
                                "topContent.rightTeam.teamInfo.teamInfos.teamName",
                                "Team Name",
                                "text"
                            ),
                            color: "var(--lb-overlay-text-primary)",
                            fontFamily: "var(--lb-font-display)",
                            fontWeight: "700",
                            fontSize: "24px",
                            textAlign: "center",
                            textTransform: "none",
                            textDecoration: "none",
                            lineHeight: "1",
                            letterSpacing: "normal",
                            wordSpacing: "normal"
                        ),
                        TeamInfo: new TextStyleV2
                        (
                            node: new StyleNodeMeta(
                                "topContent.rightTeam.teamInfo.teamInfos.teamInfo",
                                "Team Info",
                                "text",
                                1
                            ),
                            color: "var(--lb-overlay-text-secondary)",
                            fontFamily: "var(--lb-font-body)",
                            fontWeight: "400",
                            fontSize: "14px",
                            textAlign: "center",
                            textTransform: "none",
                            textDecoration: "none",
                            lineHeight: "normal",
                            letterSpacing: "normal",
                            wordSpacing: "normal"
                        ),
                        SeasonScores: new TextStyleV2
                        (
                            node: new StyleNodeMeta(
                                "topContent.rightTeam.teamInfo.teamInfos.seasonScores",
                                "Season Score",
                                "text",
                                2
                            ),
                            color: "var(--lb-overlay-text-secondary)",
                            fontFamily: "var(--lb-font-body)",
                            fontWeight: "400",
                            fontSize: "14px",
                            textAlign: "center",
                            textTransform: "none",
                            textDecoration: "none",
                            lineHeight: "normal",
                            letterSpacing: "normal",
                            wordSpacing: "normal"
                        )
                    )
                ),
                PitTimer: new ObjectiveTimerV2
                (
                    Node: new StyleNodeMeta("topContent.rightTeam.pitTimer", "Baron Pit Timer", nodeOrder: 1),
                    Container: new ContainerStyleV2
                    (
                        layout: new LayoutStyleV2
                        (
                            display: "flex",
                            flexDirection: "row",
                            gridTemplateColumns: null,
                            gridTemplateRows: null,
                            gap: "0px",
                            aspectRatio: null,
                            columnGap: null,
                            justifyContent: "flex-start",
                            alignItems: "center",
                            padding: "0.5rem 0.8rem 0.5rem 0.8rem",
                            margin: "0px"
                        ),
                        sizing: new SizingStyleV2
                        (
                            width: "140px",
                            height: "",
                            minWidth: "",
                            maxWidth: "100%",
                            minHeight: "",
                            maxHeight: ""
                        ),
                        positionTransform: new PositionTransformStyleV2
                        (
                            position: "relative",
                            top: "0px",
                            right: "0px",
                            bottom: "0px",
                            left: "auto",
                            zIndex: "",
                            translateX: "",
                            translateY: ""
                        ),
                        background: new BackgroundStyleV2
                        (
                            color: "var(--lb-overlay-surface-strong)",
                            imageSrc: "none"
                        ),
                        border: new BorderStyleV2
                        (
                            color: "",
                            width: "",
                            style: "",
                            radius: ""
                        ),
                        shadow: new ShadowStyleV2(enabled: false),
                        animation: new AnimationStyleV2
                        (
                            enter: new AnimationDirectionStyleV2
                            (
                                Enabled: true,
                                Type: "collapse",
                                Duration: "0.28s",
                                Easing: "ease-out"
                            ),
                            exit: new AnimationDirectionStyleV2
                            (
                                Enabled: true,
                                Type: "collapse",
                                Duration: "0.28s",
                                Easing: "ease-in"
                            )
                        )
                    ),
                    Icon: new ImageStyleV2
                    (
                        node: new StyleNodeMeta("topContent.rightTeam.pitTimer.icon", "Baron Icon", "image"),
                        sizing: new SizingStyleV2
                        (
                            width: "auto",
                            height: "",
                            maxWidth: "70%",
                            minHeight: "",
                            maxHeight: ""
                        ),
                        shadow: new ShadowStyleV2(),
                        objectFit: "cover",
                        objectPosition: "center",
                        content: new ImageContentStyleV2("/style/ingame/objectives/baronpit/baron_white.svg")
                    ),
                    TextContainer: new TextContainerV2
                    (
                        Node: new StyleNodeMeta(
                            "topContent.rightTeam.pitTimer.textContainer", "Text Container", "container", 2),
                        Container: new ContainerStyleV2
                        (
                            layout: new LayoutStyleV2
                            (
                                display: "flex",
                                flexDirection: "column",
                                gridTemplateColumns: null,
                                gridTemplateRows: null,
                                gap: "0px",
                                aspectRatio: null,
                                columnGap: null,
                                justifyContent: "center",
                                alignItems: "center",
                                padding: "0px 8px 0px 0px",
                                margin: "0px"
                            ),
                            sizing: new SizingStyleV2
                            (
                                width: "100%",
                                height: "",
                                minWidth: "",
                                maxWidth: "100%",
                                minHeight: "",
                                maxHeight: ""
                            ),
                            positionTransform: new PositionTransformStyleV2(position: "static"),
                            background: new BackgroundStyleV2
                            (
                                color: "transparent",
                                imageSrc: "none"
                            ),
                            border: new BorderStyleV2
                            (
                                color: "",
                                width: "",
                                style: "",
                                radius: ""
                            ),
                            shadow: new ShadowStyleV2(),
                            customCss: null
                        ),
                        TimerText: new TextStyleV2
                        (
                            node: new StyleNodeMeta(
                                "topContent.rightTeam.pitTimer.textContainer.timerText",
                                "Timer Text",
                                "text"
                            ),
                            color: "var(--lb-overlay-highlight)",
                            fontFamily: "var(--lb-font-numeric)",
                            fontWeight: "700",
                            fontSize: "18px",
                            textAlign: "center",
                            textTransform: "none",
                            textDecoration: "none",
                            lineHeight: "1",
                            letterSpacing: "normal",
                            wordSpacing: "normal"
                        ),
                        GoldText: new TextStyleV2
                        (
                            node: new StyleNodeMeta(
                                "topContent.rightTeam.pitTimer.textContainer.goldText",
                                "Gold Text",
                                "text",
                                1
                            ),
                            color: "var(--lb-overlay-text-secondary)",
                            fontFamily: "var(--lb-font-numeric)",
                            fontWeight: "600",
                            fontSize: "14px",
                            textAlign: "center",
                            textTransform: "none",
                            textDecoration: "none",
                            lineHeight: "1",
                            letterSpacing: "normal",
                            wordSpacing: "normal"
                        )
                    ),
                    TimerBar: new TimerBarV2
                    (
                        Node: new StyleNodeMeta("topContent.rightTeam.pitTimer.timerBar", "Timer Bar", "container", 3),
                        Container: new ContainerStyleV2
                        (
                            layout: new LayoutStyleV2
                            (
                                display: "flex",
                                flexDirection: null,
                                gridTemplateColumns: null,
                                gridTemplateRows: null,
                                gap: null,
                                aspectRatio: null,
                                columnGap: null,
                                justifyContent: null,
                                alignItems: null,
                                padding: "0px",
                                margin: "0px"
                            ),
                            sizing: new SizingStyleV2
                            (
                                width: "12px",
                                height: "",
                                minWidth: "",
                                maxWidth: "100%",
                                minHeight: "",
                                maxHeight: ""
                            ),
                            positionTransform: new PositionTransformStyleV2
                                (
                                    position: "absolute",
                                    top: "0px",
                                    right: "0px",
                                    bottom: "0px",
                                    left: "",
                                    zIndex: "",
                                    translateX: "",
                                    translateY: ""
                                ),
                            background: new BackgroundStyleV2
                                (
                                    color: "transparent",
                                    imageSrc: "none"
                                ),
                            border: new BorderStyleV2
                                (
                                    color: "",
                                    width: "",
                                    style: "",
                                    radius: ""
                                ),
                            shadow: new ShadowStyleV2(),
                            customCss: null
                        ),
                        RemainingTime: new RemainingTimeV2
                        (
                            Node: new StyleNodeMeta(
                                "topContent.rightTeam.pitTimer.timerBar.remainingTime",
                                "Remaining Time",
                                nodeOrder: 1
                            ),
                            Container: new ContainerStyleV2
                            (
                                layout: new LayoutStyleV2
                                (
                                    display: "flex",
                                    flexDirection: null,
                                    gridTemplateColumns: null,
                                    gridTemplateRows: null,
                                    gap: null,
                                    aspectRatio: null,
                                    columnGap: null,
                                    justifyContent: null,
                                    alignItems: null,
                                    padding: "0px",
                                    margin: "0px"
                                ),
                                sizing: new SizingStyleV2
                                (
                                    width: "100%",
                                    height: "",
                                    minWidth: "",
                                    maxWidth: "",
                                    minHeight: "",
                                    maxHeight: ""
                                ),
                                positionTransform: new PositionTransformStyleV2(position: "absolute", top: "0",
                                    right: "0", bottom: "", left: ""),
                                background: new BackgroundStyleV2
                                (
                                    color: "var(--lb-overlay-highlight)",
                                    imageSrc: "none"
                                ),
                                border: new BorderStyleV2
                                (
                                    color: "",
                                    width: "",
                                    style: "",
                                    radius: ""
                                ),
                                shadow: new ShadowStyleV2(),
                                customCss: null
                            )
                        )
                    )
                ),
                TeamScore: new TeamScoreV2
                (
                    Node: new StyleNodeMeta("topContent.rightTeam.teamScore", "Team Score", nodeOrder: 2),
                    Container: new ContainerStyleV2
                    (
                        layout: new LayoutStyleV2
                        (
                            display: "flex",
                            flexDirection: "row",
                            gridTemplateColumns: null,
                            gridTemplateRows: null,
                            gap: "0px",
                            aspectRatio: null,
                            columnGap: null,
                            justifyContent: "space-around",
                            alignItems: "center",
                            padding: "0px 16px 0px 16px",
                            margin: "0px"
                        ),
                        sizing: new SizingStyleV2
                        (
                            width: "auto",
                            height: "",
                            minWidth: "",
                            maxWidth: "100%",
                            minHeight: "",
                            maxHeight: ""
                        ),
                        positionTransform: new PositionTransformStyleV2(position: "static"),
                        background: new BackgroundStyleV2
                        (
                            color: "transparent",
                            imageSrc: "none"
                        ),
                        border: new BorderStyleV2
                        (
                            color: "",
                            width: "",
                            style: "",
                            radius: ""
                        ),
                        shadow: new ShadowStyleV2(),
                        customCss: null
                    ),
                    Tower: new TextWidthIconStyleV2
                    (
                        node: new StyleNodeMeta("topContent.rightTeam.teamScore.tower", "Tower Score"),
                        container: new ContainerStyleV2
                        (
                            layout: new LayoutStyleV2
                            (
                                display: "flex",
                                flexDirection: "row",
                                gridTemplateColumns: null,
                                gridTemplateRows: null,
                                gap: "8px",
                                aspectRatio: null,
                                columnGap: null,
                                justifyContent: "center",
                                alignItems: "center",
                                padding: "0px",
                                margin: "0px"
                            ),
                            sizing: new SizingStyleV2
                            (
                                width: "48px",
                                height: "",
                                minWidth: "",
                                maxWidth: "100%",
                                minHeight: "",
                                maxHeight: ""
                            ),
                            positionTransform: new PositionTransformStyleV2(position: "static"),
                            background: new BackgroundStyleV2
                            (
                                color: "transparent",
                                imageSrc: "none"
                            ),
                            border: new BorderStyleV2
                            (
                                color: "",
                                width: "",
                                style: "",
                                radius: ""
                            ),
                            shadow: null!,
                            customCss: null
                        ),
                        text: new TextStyleV2
                        (
                            node: new StyleNodeMeta(
                                "topContent.rightTeam.teamScore.tower.text", "Tower Count", "text"),
                            color: "var(--lb-side-red)",
                            fontFamily: "var(--lb-font-numeric)",
                            fontWeight: "600",
                            fontSize: "32px",
                            textAlign: "center"
                        ),
                        image: new ImageStyleV2
                        (
                            node: new StyleNodeMeta(
                                "topContent.rightTeam.teamScore.tower.image", "Tower Icon", "image", 1),
                            sizing: new SizingStyleV2
                            (
                                width: "auto",
                                height: "",
                                minWidth: "",
                                maxWidth: "27px",
                                minHeight: "",
                                maxHeight: ""
                            ),
                            shadow: new ShadowStyleV2(),
                            objectFit: "cover",
                            objectPosition: "center",
                            content: new ImageContentStyleV2("/style/ingame/scoreboard/tower.png")
                        )
                    ),
                    Gold: new GoldV2
                    (
                        Node: new StyleNodeMeta("topContent.rightTeam.teamScore.gold", "Gold Container", "container", 1),
                        Container: new ContainerStyleV2
                        (
                            layout: new LayoutStyleV2
                            (
                                display: "flex",
                                flexDirection: "column",
                                gridTemplateColumns: null,
                                gridTemplateRows: null,
                                gap: "0px",
                                aspectRatio: null,
                                columnGap: null,
                                justifyContent: "center",
                                alignItems: "center",
                                padding: "0px",
                                margin: "0 16px"
                            ),
                            sizing: new SizingStyleV2
                            (
                                width: "auto",
                                height: "",
                                minWidth: "",
                                maxWidth: "100%",
                                minHeight: "",
                                maxHeight: ""
                            ),
                            positionTransform: new PositionTransformStyleV2(position: "relative"),
                            background: new BackgroundStyleV2
                            (
                                color: "transparent",
                                imageSrc: "none"
                            ),
                            border: new BorderStyleV2
                            (
                                color: "",
                                width: "",
                                style: "",
                                radius: ""
                            ),
                            shadow: new ShadowStyleV2(),
                            customCss: null
                        ),
                        Gold: new TextWidthIconStyleV2
                        (
                            node: new StyleNodeMeta(
                                "topContent.rightTeam.teamScore.gold.gold", "Gold Info", "container"),
                            container: new ContainerStyleV2
                            (
                                layout: new LayoutStyleV2
                                (
                                    display: "flex",
                                    flexDirection: "row",
                                    gridTemplateColumns: null,
                                    gridTemplateRows: null,
                                    gap: "8px",
                                    aspectRatio: null,
                                    columnGap: null,
                                    justifyContent: "center",
                                    alignItems: "center",
                                    padding: "0px",
                                    margin: "0px"
                                ),
                                sizing: new SizingStyleV2
                                (
                                    width: "auto",
                                    height: "",
                                    minWidth: "",
                                    maxWidth: "auto",
                                    minHeight: "",
                                    maxHeight: ""
                                ),
                                positionTransform: new PositionTransformStyleV2(position: "static"),
                                background: new BackgroundStyleV2
                                (
                                    color: "transparent",
                                    imageSrc: "none"
                                ),
                                border: new BorderStyleV2
                                (
                                    color: "",
                                    width: "",
                                    style: "",
                                    radius: ""
                                ),
                                shadow: null!,
                                customCss: null
                            ),
                            text: new TextStyleV2
                            (
                                node: new StyleNodeMeta("topContent.rightTeam.teamScore.gold.gold.text",
                                    "Gold Amount", "text"),
                                color: "var(--lb-side-red)",
                                fontFamily: "var(--lb-font-numeric)",
                                fontWeight: "600",
                                fontSize: "32px",
                                textAlign: "center"
                            ),
                            image: new ImageStyleV2
                            (
                                node: new StyleNodeMeta("topContent.rightTeam.teamScore.gold.gold.image", "Gold Icon",
                                    "image", 1),
                                sizing: new SizingStyleV2
                                (
                                    width: "auto",
                                    height: "",
                                    minWidth: "",
                                    maxWidth: "27px",
                                    minHeight: "",
                                    maxHeight: ""
                                ),
                                shadow: new ShadowStyleV2(),
                                objectFit: "cover",
                                objectPosition: "center",
                                content: new ImageContentStyleV2("/style/ingame/scoreboard/gold.png")
                            )
                        ),
                        GoldAdvantage: new GoldAdvantageV2
                        (
                            Node: new StyleNodeMeta("topContent.rightTeam.teamScore.gold.goldAdvantage",
                                "Gold Advantage", nodeOrder: 1),
                            Container: new ContainerStyleV2
                            (
                                layout: new LayoutStyleV2
                                (
                                    display: "flex",
                                    flexDirection: null,
                                    gridTemplateColumns: null,
                                    gridTemplateRows: null,
                                    gap: "0px",
                                    aspectRatio: null,
                                    columnGap: null,
                                    justifyContent: "center",
                                    alignItems: "center",
                                    padding: "0px 10px 0px 30px",
                                    margin: "0px"
                                ),
                                sizing: new SizingStyleV2
                                (
                                    width: "100%",
                                    height: "",
                                    minWidth: "",
                                    maxWidth: "17.6px",
                                    minHeight: "",
                                    maxHeight: ""
                                ),
                                positionTransform: new PositionTransformStyleV2(position: "absolute", top: "", right: "", bottom: "0", left: ""),
                                background: new BackgroundStyleV2
                                (
                                    color: "var(--lb-side-red)",
                                    imageSrc: "none"
                                ),
                                border: new BorderStyleV2
                                (
                                    color: "",
                                    width: "",
                                    style: "",
                                    radius: ""
                                ),
                                shadow: new ShadowStyleV2(),
                                customCss: null
                            ),
                            Text: new TextStyleV2
                            (
                                node: new StyleNodeMeta("topContent.rightTeam.teamScore.gold.goldAdvantage.text",
                                    "Advantage Text", "text"),
                                color: "var(--lb-overlay-text-primary)",
                                fontFamily: "var(--lb-font-numeric)",
                                fontWeight: "600",
                                fontSize: "14px",
                                textAlign: "center"
                            )
                        )
                    ),
                    Kills: new TextStyleV2
                    (
                        node: new StyleNodeMeta("topContent.rightTeam.teamScore.kills", "Kills Count", "text", 2),
                        color: "var(--lb-side-red)",
                        fontFamily: "var(--lb-font-numeric)",
                        fontWeight: "600",
                        fontSize: "48px",
                        textAlign: "left",
                        customCss: "/* Custom CSS for \"Kills Count\" */\n"
                        + ".topContent-leftTeam-teamScore-kills {\n  display: inline-block; \n"
                        + "width: 2ch; \nfont-variant-numeric: tabular-nums;\n}\n"
                    )
                )
            )
        ),
        bottomContent: new BottomContentV2
        (
            Container: new ContainerStyleV2
            (
                layout: new LayoutStyleV2
                (
                    display: "flex",
                    flexDirection: "row",
                    gridTemplateColumns: null,
                    gridTemplateRows: null,
                    gap: "0px",
                    aspectRatio: null,
                    columnGap: null,
                    justifyContent: "center",
                    alignItems: "center",
                    padding: "0px",
                    margin: "0px"
                ),
                sizing: new SizingStyleV2
                (
                    width: "auto",
                    height: "",
                    minWidth: "",
                    maxWidth: "32px",
                    minHeight: "",
                    maxHeight: ""
                ),
                positionTransform: new PositionTransformStyleV2(position: "relative"),
                background: new BackgroundStyleV2
                (
                    color: "linear-gradient(180deg, var(--lb-overlay-surface-glass) 0%, var(--lb-overlay-surface-scrim) 100%)",
                    imageSrc: "none"
                ),
                border: new BorderStyleV2
                (
                    color: "var(--lb-overlay-border-subtle)",
                    width: "var(--lb-overlay-border-width)",
                    style: "solid",
                    radius: "var(--lb-radius-xs)"
                ),
                shadow: new ShadowStyleV2
                (
                    enabled: true,
                    color: new ColorStyleV2("rgb(0 0 0 / 44%)"),
                    offsetX: "0px",
                    offsetY: "0.125rem",
                    blur: "0.5rem",
                    spread: "0px",
                    inset: false
                ),
                customCss: null
            ),
            LeftTeam: new ObjectiveListV2
            (
                Node: new StyleNodeMeta("bottomContent.leftTeam", "Left Team"),
                Container: new ContainerStyleV2
                (
                    layout: new LayoutStyleV2
                    (
                        display: "flex",
                        flexDirection: "row-reverse",
                        gridTemplateColumns: null,
                        gridTemplateRows: null,
                        gap: "4px",
                        aspectRatio: null,
                        columnGap: null,
                        justifyContent: "center",
                        alignItems: "center",
                        padding: "4px",
                        margin: "0px 16px 0px 0px"
                    ),
                    sizing: new SizingStyleV2
                    (
                        width: "100%",
                        height: "",
                        minWidth: "",
                        maxWidth: "32px",
                        minHeight: "",
                        maxHeight: ""
                    ),
                    positionTransform: new PositionTransformStyleV2(position: "static"),
                    background: new BackgroundStyleV2
                    (
                        color: "transparent",
                        imageSrc: "none"
                    ),
                    border: new BorderStyleV2
                    (
                        color: "",
                        width: "",
                        style: "",
                        radius: ""
                    ),
                    shadow: null!,
                    customCss: null
                ),
                GrubIcon: new ImageStyleV2
                (
                    node: new StyleNodeMeta("bottomContent.leftTeam.grubIcon", "Grubs Icon", "image"),
                    sizing: new SizingStyleV2
                    (
                        width: "auto",
                        height: "",
                        minWidth: "",
                        maxWidth: "100%",
                        minHeight: "",
                        maxHeight: ""
                    ),
                    shadow: new ShadowStyleV2(),
                    objectFit: "cover",
                    objectPosition: "center",
                    content: new ImageContentStyleV2("/style/ingame/scoreboard/grubs.png")
                ),
                GrubText: new TextStyleV2
                (
                    node: new StyleNodeMeta("bottomContent.leftTeam.grubText", "Grubs Count", "text", 1),
                    color: "var(--lb-overlay-text-primary)",
                    fontFamily: "var(--lb-font-numeric)",
                    fontWeight: "600",
                    fontSize: "16px",
                    textAlign: "center"
                ),
                PlateIcon: new ImageStyleV2
                (
                    node: new StyleNodeMeta("bottomContent.leftTeam.plateIcon", "Plates Icon", "image", 2),
                    sizing: new SizingStyleV2
                    (
                        width: "auto",
                        height: "",
                        minWidth: "",
                        maxWidth: "100%",
                        minHeight: "",
                        maxHeight: ""
                    ),
                    shadow: new ShadowStyleV2(),
                    objectFit: "cover",
                    objectPosition: "center",
                    content: new ImageContentStyleV2("/style/ingame/scoreboard/towerPlate.png")
                ),
                PlateText: new TextStyleV2
                (
                    node: new StyleNodeMeta("bottomContent.leftTeam.plateText", "Plates Count", "text", 3),
                    color: "var(--lb-overlay-text-primary)",
                    fontFamily: "var(--lb-font-numeric)",
                    fontWeight: "600",
                    fontSize: "16px",
                    textAlign: "center"
                ),
                DragonIcons: new ImageStyleV2
                (
                    node: new StyleNodeMeta("bottomContent.leftTeam.dragonIcons", "Dragon Icon", "image", 4),
                    sizing: new SizingStyleV2
                    (
                        width: "auto",
                        height: "",
                        minWidth: "",
                        maxWidth: "100%",
                        minHeight: "",
                        maxHeight: ""
                    ),
                    shadow: new ShadowStyleV2(),
                    objectFit: "contain",
                    objectPosition: "center",
                    content:
                    [
                        new ImageContentStyleV2("/style/ingame/objectives/dragonpit/air.png", "Air Dragon"),
                        new ImageContentStyleV2("/style/ingame/objectives/dragonpit/chemtech.png",
                            "Chemtech Dragon"),
                        new ImageContentStyleV2("/style/ingame/objectives/dragonpit/earth.png", "Earth Dragon"),
                        new ImageContentStyleV2("/style/ingame/objectives/dragonpit/elder.png", "Elder Dragon"),
                        new ImageContentStyleV2("/style/ingame/objectives/dragonpit/fire.png", "Fire Dragon"),
                        new ImageContentStyleV2("/style/ingame/objectives/dragonpit/hextech.png", "Hextech Dragon"),
                        new ImageContentStyleV2("/style/ingame/objectives/dragonpit/water.png", "Water Dragon")
                    ]
                )
            ),
            GameTimer: new GameTimerV2
            (
                Node: new StyleNodeMeta("bottomContent.gameTimer", "Game Timer", nodeOrder: 1),
                Container: new ContainerStyleV2
                (
                    layout: new LayoutStyleV2
                    (
                        display: "flex",
                        flexDirection: null,
                        gridTemplateColumns: null,
                        gridTemplateRows: null,
                        gap: "0px",
                        aspectRatio: null,
                        columnGap: null,
                        justifyContent: "center",
                        alignItems: "center",
                        padding: "0px",
                        margin: "0px"
                    ),
                    sizing: new SizingStyleV2
                    (
                        width: "80px",
                        height: "",
                        minWidth: "",
                        maxWidth: "100%",
                        minHeight: "",
                        maxHeight: ""
                    ),
                    positionTransform: new PositionTransformStyleV2(position: "static"),
                    background: new BackgroundStyleV2
                    (
                        color: "transparent",
                        imageSrc: "none"
                    ),
                    border: new BorderStyleV2
                    (
                        color: "",
                        width: "",
                        style: "",
                        radius: ""
                    ),
                    shadow: new ShadowStyleV2(),
                    customCss: null
                ),
                Text: new TextStyleV2
                (
                    node: new StyleNodeMeta("bottomContent.gameTimer.text", "Timer Text", "text"),
                    color: "var(--lb-overlay-text-primary)",
                    fontFamily: "var(--lb-font-numeric)",
                    fontWeight: "600",
                    fontSize: "24px",
                    textAlign: "center"
                )
            ),
            RightTeam: new ObjectiveListV2
            (
                Node: new StyleNodeMeta("bottomContent.rightTeam", "Right Team", nodeOrder: 2),
                Container: new ContainerStyleV2
                (
                    layout: new LayoutStyleV2
                    (
                        display: "flex",
                        flexDirection: "row",
                        gridTemplateColumns: null,
                        gridTemplateRows: null,
                        gap: "4px",
                        aspectRatio: null,
                        columnGap: null,
                        justifyContent: "center",
                        alignItems: "center",
                        padding: "4px",
                        margin: "0px 0px 0px 16px"
                    ),
                    sizing: new SizingStyleV2
                    (
                        width: "100%",
                        height: "",
                        minWidth: "",
                        maxWidth: "32px",
                        minHeight: "",
                        maxHeight: ""
                    ),
                    positionTransform: new PositionTransformStyleV2(position: "static"),
                    background: new BackgroundStyleV2
                    (
                        color: "transparent",
                        imageSrc: "none"
                    ),
                    border: new BorderStyleV2
                    (
                        color: "",
                        width: "",
                        style: "",
                        radius: ""
                    ),
                    shadow: new ShadowStyleV2(),
                    customCss: null
                ),
                GrubIcon: new ImageStyleV2
                (
                    node: new StyleNodeMeta("bottomContent.rightTeam.grubIcon", "Grubs Icon", "image"),
                    sizing: new SizingStyleV2
                    (
                        width: "auto",
                        height: "",
                        minWidth: "",
                        maxWidth: "100%",
                        minHeight: "",
                        maxHeight: ""
                    ),
                    shadow: new ShadowStyleV2(),
                    objectFit: "cover",
                    objectPosition: "center",
                    content: new ImageContentStyleV2("/style/ingame/scoreboard/grubs.png")
                ),
                GrubText: new TextStyleV2
                (
                    node: new StyleNodeMeta("bottomContent.rightTeam.grubText", "Grubs Count", "text", 1),
                    color: "var(--lb-overlay-text-primary)",
                    fontFamily: "var(--lb-font-numeric)",
                    fontWeight: "600",
                    fontSize: "16px",
                    textAlign: "center"
                ),
                PlateIcon: new ImageStyleV2
                (
                    node: new StyleNodeMeta("bottomContent.rightTeam.plateIcon", "Plates Icon", "image", 2),
                    sizing: new SizingStyleV2
                    (
                        width: "auto",
                        height: "",
                        minWidth: "",
                        maxWidth: "100%",
                        minHeight: "",
                        maxHeight: ""
                    ),
                    shadow: new ShadowStyleV2(),
                    objectFit: "cover",
                    objectPosition: "center",
                    content: new ImageContentStyleV2("/style/ingame/scoreboard/towerPlate.png")
                ),
                PlateText: new TextStyleV2
                (
                    node: new StyleNodeMeta("bottomContent.rightTeam.plateText", "Plates Count", "text", 3),
                    color: "var(--lb-overlay-text-primary)",
                    fontFamily: "var(--lb-font-numeric)",
                    fontWeight: "600",
                    fontSize: "16px",
                    textAlign: "center"
                ),
                DragonIcons: new ImageStyleV2
                (
                    node: new StyleNodeMeta("bottomContent.rightTeam.dragonIcons", "Dragon Icon", "image", 4),
                    sizing: new SizingStyleV2
                    (
                        width: "auto",
                        height: "",
                        minWidth: "",
                        maxWidth: "100%",
                        minHeight: "",
                        maxHeight: ""
                    ),
                    shadow: new ShadowStyleV2(),
                    objectFit: "contain",
                    objectPosition: "center",
                    content:
                    [
                        new ImageContentStyleV2("/style/ingame/objectives/dragonpit/air.png"),
                        new ImageContentStyleV2("/style/ingame/objectives/dragonpit/chemtech.png"),
                        new ImageContentStyleV2("/style/ingame/objectives/dragonpit/earth.png"),
                        new ImageContentStyleV2("/style/ingame/objectives/dragonpit/elder.png"),
                        new ImageContentStyleV2("/style/ingame/objectives/dragonpit/fire.png"),
                        new ImageContentStyleV2("/style/ingame/objectives/dragonpit/hextech.png"),
                        new ImageContentStyleV2("/style/ingame/objectives/dragonpit/water.png")
                    ]
                )
            ),
            customCSS: null
        )
    )
    {
    }

    /// <summary>
    /// Leaves every property, FileVersion included, as it is for any value of previous, null
    /// included, because the body is empty and never reads the argument.
    /// </summary>
    public void UpdateFileVersion(Version previous)
    {
    }
}
