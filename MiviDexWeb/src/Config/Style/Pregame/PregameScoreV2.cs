/*
 * Defines the default look of a pregame bottom-row overlay as serializable style objects. Four
 * small classes hold flat settings with fixed default colors and fonts. BottomRowV2 builds a tree
 * of V2 style nodes through its private factories Team, CreateCenter, Box and Text. Each node in
 * that tree is tagged with a dotted id such as bottomRow.blue.player.name. Team runs once per side
 * and mirrors the layout from its alignment argument, while BottomRowTeamStyleV2 and
 * BottomRowCenterStyleV2 only hold the parts those factories pass them.
 */
using System;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Pregame;

/// <summary>
/// Every property starts with its own fresh instance. A deserialized file that omits a field
/// therefore keeps a usable default instead of null.
/// </summary>
public class ScoreStyle
{
    /// <summary>
    /// This is the same gray that Team gives the V2 score pip, so the flat and V2 score styles
    /// start out matching.
    /// </summary>
    public ColorStyle BackgroundColor { get; set; } = new ColorStyle("#6B7280");
    public LayoutStyle Layout { get; set; } = new LayoutStyle();
    public TextStyle TextStyle { get; set; } = new TextStyle();
}

public class PlayerSlotPickingStyle
{
    public TextStyle TextStyle { get; set; } = new TextStyle();
    public ColorStyle BackgroundColor { get; set; } = new ColorStyle("#000000");
    public ColorStyle HoverColor { get; set; } = new ColorStyle("#C0C0C0");
}

public class PlayerSlotStyle
{
    public string NameTemplate { get; set; } = "{{playerName}}";
    /// <summary>
    /// This matches the #1F1F1F that the V2 defaults use for the player card, ban tile and team
    /// identity backgrounds.
    /// </summary>
    public ColorStyle BackgroundColor { get; set; } = new ColorStyle("#1f1f1f");
    public bool UseVideoBackground { get; set; } = false;
    public TextStyle TextStyle { get; set; } = new TextStyle();
    public LayoutStyle Layout { get; set; } = new LayoutStyle();
}

public class BottomRowTournamentData
{
    /// <summary>
    /// Show has no initializer, so it starts false, while ShowTournamentIcon starts true.
    /// </summary>
    public bool Show { get; set; }
    public LayoutStyle Layout { get; set; } = new LayoutStyle("0 0 1rem 0", "", new BorderStyle("", "", "", ""), "", "5vw", "");
    public bool ShowTournamentIcon { get; set; } = true;
    public ImageStyle Icon { get; set; } = new ImageStyle("", "", new BorderStyle("", "", "", ""), "", "", "", ObjectFit.Contain, 1f);
    /// <summary>
    /// MatchName and Patch carry identical font settings, and both start with Show set to false.
    /// They differ only in the flag passed to the OptionalTextStyle constructor.
    /// </summary>
    public OptionalTextStyle MatchName { get; set; } = new OptionalTextStyle(false)
    {
        FontFamily = "Arial",
        FontSize = "12px",
        FontWeight = "700",
        OverrideCommonFontFamily = false,
        Show = false,
        TextColor = "#FFFFFF",
        TextAlignment = "center"
    };
    public OptionalTextStyle Patch { get; set; } = new OptionalTextStyle(true)
    {
        FontFamily = "Arial",
        FontSize = "12px",
        FontWeight = "700",
        OverrideCommonFontFamily = false,
        Show = false,
        TextColor = "#FFFFFF",
        TextAlignment = "center"
    };
}

/// <summary>
/// These attributes describe the variant to the style system. The ConfigFileVersion of 1.1 is the
/// same version that the FileVersion property defaults to below.
/// </summary>
[StyleVariant(OutDir = "pregame", Format = StyleVariantFormat.Unknown, TypeIdentifier = "BottomRowV2", Category = "Base")]
[StyleEditorV2("Bottom Row", "BottomRow", ReleaseReady = true)]
[ConfigFileVersion("1.1")]
public class BottomRowV2 : IStyleVariant
{
    public MiviDex.Common.Style.HeroStatsDisplayMode HeroStats { get; set; }
    public MiviDex.Common.Style.HeroStatsValueDisplay HeroStatsValue { get; set; }
    public int HeroStatsMinSampleGames { get; set; } = 5;
    public double HeroStatDurationSeconds { get; set; } = 6;
    public bool ShowTournament { get; set; }

    public string? CustomCss { get; set; }

    /// <summary>
    /// new(1, 1) is version 1.1, which matches the ConfigFileVersion attribute on the class.
    /// </summary>
    public Version FileVersion { get; set; } = new(1, 1);

    public void UpdateFileVersion(Version previous) { }

    /// <summary>
    /// System.Text.Json writes and reads this property under the key _node, and the team and center
    /// classes use the same key for their nodes.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("bottomRow", "Bottom Row");
    /// <summary>
    /// The three grid rows are 5vh, 1vh and 25vh, which add up to the 31vh container height. They
    /// equal the heights of BanRow, TimerTrack and Draft in declaration order, so changing one row
    /// means changing the matching element and the total.
    /// </summary>
    public ContainerStyleV2 Container { get; set; } = StyleElementDefaultsV2.Container(
        new LayoutStyleV2("grid", gridTemplateRows: "5vh 1vh 25vh"),
        new SizingStyleV2("100%", height: "31vh"),
        new PositionTransformStyleV2("absolute", "", "", "0px", "0px"));
    public ContainerElementStyleV2 BanRow { get; set; } = Box("bottomRow.bans", "Ban Row", new LayoutStyleV2(), sizing: new SizingStyleV2("100%", height: "5vh"), position: new PositionTransformStyleV2("relative"));
    public ContainerElementStyleV2 TimerTrack { get; set; } = Box("bottomRow.timer", "Phase Timer", new LayoutStyleV2("flex", alignItems: "center"), new ColorStyleV2("#1F1F1F"), new SizingStyleV2("100%", height: "1vh"));
    /// <summary>
    /// The fill fills the 1vh track's full height and starts at full width. Its color is a CSS
    /// variable, so it follows whatever --lb-side-neutral resolves to in the page.
    /// </summary>
    public ContainerElementStyleV2 TimerFill { get; set; } = Box("bottomRow.timer.fill", "Timer Progress", new LayoutStyleV2(), new ColorStyleV2("var(--lb-side-neutral)"), new SizingStyleV2("100%", height: "100%"));
    /// <summary>
    /// The template 1fr auto 1fr gives two equal flexible columns on either side of an auto-sized
    /// middle column.
    /// </summary>
    public ContainerElementStyleV2 Draft { get; set; } = Box("bottomRow.draft", "Draft Row", new LayoutStyleV2("grid", gridTemplateColumns: "1fr auto 1fr"), sizing: new SizingStyleV2("100%", height: "25vh"));

    /// <summary>
    /// Blue passes alignment right and red passes left, and Team uses that value to flip the ban
    /// strip's direction and which side it is pinned to.
    /// </summary>
    public BottomRowTeamStyleV2 BlueTeam { get; set; } = Team("blue", "Blue Team", "var(--lb-side-blue)", "right");
    public BottomRowCenterStyleV2 Center { get; set; } = CreateCenter();
    public BottomRowTeamStyleV2 RedTeam { get; set; } = Team("red", "Red Team", "var(--lb-side-red)", "left");

    public double ActivePickWidthMultiplier { get; set; } = 1.5;

    /// <summary>
    /// Builds one side's whole subtree. Only right and left are tested: right gives a row ban strip
    /// with 0px in the fifth position argument, left gives row-reverse with 0px in the third, and
    /// any other value gives row-reverse with both of those null. The results go to
    /// BottomRowTeamStyleV2 by position, so their order must follow its constructor.
    /// </summary>
    private static BottomRowTeamStyleV2 Team(string id, string label, string accent, string alignment)
    {
        // Every id below extends this prefix. For example, Team called with red gives the ban
        // image the id bottomRow.red.ban.image, so the two sides never share an id.
        string path = "bottomRow." + id;
        return new BottomRowTeamStyleV2(StyleElementDefaultsV2.Node(path, label), new ColorStyleV2(accent),
            Box($"{path}.bans", "Ban Slots", new LayoutStyleV2("flex", alignment == "right" ? "row" : "row-reverse"), null, new SizingStyleV2("50%", height: "100%"), new PositionTransformStyleV2("absolute", "", alignment == "left" ? "0px" : null, "", alignment == "right" ? "0px" : null)),
            StyleElementDefaultsV2.ImageElement(StyleElementDefaultsV2.Node($"{path}.ban", "Ban Portrait", "image"), StyleElementDefaultsV2.Image(StyleElementDefaultsV2.Node($"{path}.ban.image", "Ban Image", "image"), new SizingStyleV2("100%", height: "100%"), "contain", "center"), StyleElementDefaultsV2.Container(sizing: new SizingStyleV2("5vh", height: "5vh"), position: new PositionTransformStyleV2("relative"), background: new ColorStyleV2("#1F1F1F"))),
            Box($"{path}.ban.mark", "Ban Mark", new LayoutStyleV2(), new ColorStyleV2(accent), new SizingStyleV2("70%", height: "3px")),
            Box($"{path}.players", "Player Slots", new LayoutStyleV2("flex", "row"), sizing: new SizingStyleV2("100%", height: "100%")),
            Box($"{path}.player", "Player Card", new LayoutStyleV2("flex", "column", alignItems: "flex-end"), new ColorStyleV2("#1F1F1F"), new SizingStyleV2("0px", height: "100%"), new PositionTransformStyleV2("relative")),
            StyleElementDefaultsV2.ImageElement(StyleElementDefaultsV2.Node($"{path}.player.portrait", "Champion Portrait", "image"), StyleElementDefaultsV2.Image(StyleElementDefaultsV2.Node($"{path}.player.portrait.image", "Champion Image", "image"), new SizingStyleV2("100%", height: "100%"), "cover", "center")),
            Text($"{path}.player.name", "Player Name", "#FFFFFF", "400", "16px", "center", fontFamily: "Arial"),
            Box($"{path}.player.stats", "Champion Statistics", new LayoutStyleV2("flex", "column", alignItems: "flex-start", justifyContent: "flex-start"), new ColorStyleV2("#000000")),
            Text($"{path}.player.stats.title", "Statistics Title", "#FFFFFF", "400", "1rem", "left", fontFamily: "Arial"),
            Text($"{path}.player.stats.value", "Statistics Value", "#FFFFFF", "400", "1rem", "left", fontFamily: "Arial"),
            Box($"{path}.identity", "Team Identity", new LayoutStyleV2("flex", "column", alignItems: "flex-start", justifyContent: "center", padding: "4px 0 0"), new ColorStyleV2("#1F1F1F"), new SizingStyleV2(height: "100%")),
            StyleElementDefaultsV2.ImageElement(StyleElementDefaultsV2.Node($"{path}.identity.logo", "Team Logo", "image"), StyleElementDefaultsV2.Image(StyleElementDefaultsV2.Node($"{path}.identity.logo.image", "Logo Image", "image"), new SizingStyleV2("7vw", "", "7vw"), "contain", "center")),
            Text($"{path}.identity.name", "Team Name", "#FFFFFF", "700", "30px", "center", layout: new LayoutStyleV2(padding: "0 0 10%", margin: "auto 0 0"), fontFamily: "Arial", lineHeight: "1.6"),
            Box($"{path}.identity.score", "Match Score", new LayoutStyleV2("flex", "column", justifyContent: "center", alignItems: "center")),
            Box($"{path}.identity.score.pip", "Score Pip", new LayoutStyleV2(), new ColorStyleV2("#6B7280"), new SizingStyleV2("1.5vw", height: "1.5vw"), null, new BorderStyleV2(new ColorStyleV2("transparent"), "0px", "solid", "999px")),
            teamNameTemplate: "{{teamTag}}", playerNameTemplate: "{{playerName}}", useVideoBackground: false);
    }

    /// <summary>
    /// Uses fixed ids under bottomRow.center. The logo image's height is an empty string, so only
    /// its 100% width is set here. Match name and patch use the same 12px, weight 700 Arial as the
    /// flat BottomRowTournamentData defaults.
    /// </summary>
    private static BottomRowCenterStyleV2 CreateCenter() => new(StyleElementDefaultsV2.Node("bottomRow.center", "Tournament Center"),
        Box("bottomRow.center.container", "Tournament Details", new LayoutStyleV2("flex", "column", justifyContent: "center", alignItems: "center", margin: "0 0 1rem"), new ColorStyleV2("#1F1F1F"), new SizingStyleV2("5vw", height: "100%")),
        StyleElementDefaultsV2.ImageElement(StyleElementDefaultsV2.Node("bottomRow.center.logo", "Tournament Logo", "image"), StyleElementDefaultsV2.Image(StyleElementDefaultsV2.Node("bottomRow.center.logo.image", "Logo Image", "image"), new SizingStyleV2("100%", height: ""), "contain", "center")),
        Text("bottomRow.center.match", "Match Name", "#FFFFFF", "700", "12px", "center", fontFamily: "Arial"),
        Text("bottomRow.center.patch", "Patch", "#FFFFFF", "700", "12px", "center", fontFamily: "Arial"));

    /// <summary>
    /// Box takes background before sizing, but it passes its parts on to Container in the order
    /// layout, sizing, position, background, border. Any optional part the caller leaves out is
    /// handed on as null.
    /// </summary>
    private static ContainerElementStyleV2 Box(string id, string label, LayoutStyleV2 layout, ColorStyleV2? background = null, SizingStyleV2? sizing = null, PositionTransformStyleV2? position = null, BorderStyleV2? border = null) =>
        StyleElementDefaultsV2.ContainerElement(StyleElementDefaultsV2.Node(id, label), StyleElementDefaultsV2.Container(layout, sizing, position, background, border));

    /// <summary>
    /// Wraps a text node inside an element node, appending .text to the inner id and Text to its
    /// label. For example, bottomRow.center.patch gets an inner node bottomRow.center.patch.text
    /// labelled Patch Text. Font family defaults to the var(--lb-global-font) variable and line
    /// height to 1, though every call in this class passes Arial.
    /// </summary>
    private static TextElementStyleV2 Text(string id, string label, string color, string weight, string size, string alignment, ColorStyleV2? background = null, LayoutStyleV2? layout = null, string fontFamily = "var(--lb-global-font)", string lineHeight = "1") =>
        StyleElementDefaultsV2.TextElement(StyleElementDefaultsV2.Node(id, label), StyleElementDefaultsV2.Text(StyleElementDefaultsV2.Node($"{id}.text", $"{label} Text", "text"), new ColorStyleV2(color), fontFamily, weight, size, alignment, lineHeight), StyleElementDefaultsV2.Container(layout: layout, background: background));
}

/// <summary>
/// The primary constructor copies each parameter into a settable property so editors can replace
/// parts later. Many parameters share the types ContainerElementStyleV2 or TextElementStyleV2, so a
/// swapped positional argument still compiles and only shows up as misplaced styling.
/// </summary>
public class BottomRowTeamStyleV2(StyleNodeMeta node, ColorStyleV2 accent, ContainerElementStyleV2 bans, ImageElementStyleV2 ban, ContainerElementStyleV2 banMark,
    ContainerElementStyleV2 players, ContainerElementStyleV2 player, ImageElementStyleV2 portrait, TextElementStyleV2 playerName, ContainerElementStyleV2 statistics, TextElementStyleV2 statisticsTitle, TextElementStyleV2 statisticsValue, ContainerElementStyleV2 identity, ImageElementStyleV2 logo, TextElementStyleV2 teamName, ContainerElementStyleV2 score, ContainerElementStyleV2 scorePip, string teamNameTemplate, string playerNameTemplate, bool useVideoBackground)
{
    [System.Text.Json.Serialization.JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;
    public ColorStyleV2 Accent { get; set; } = accent;
    public ContainerElementStyleV2 Bans { get; set; } = bans;
    public ImageElementStyleV2 Ban { get; set; } = ban;
    public ContainerElementStyleV2 BanMark { get; set; } = banMark;
    public ContainerElementStyleV2 Players { get; set; } = players;
    public ContainerElementStyleV2 Player { get; set; } = player;
    public ImageElementStyleV2 Portrait { get; set; } = portrait;
    public TextElementStyleV2 PlayerName { get; set; } = playerName;
    public string PlayerNameTemplate { get; set; } = playerNameTemplate;
    public ContainerElementStyleV2 Statistics { get; set; } = statistics;
    public TextElementStyleV2 StatisticsTitle { get; set; } = statisticsTitle;
    public TextElementStyleV2 StatisticsValue { get; set; } = statisticsValue;
    public ContainerElementStyleV2 Identity { get; set; } = identity;
    public ImageElementStyleV2 Logo { get; set; } = logo;
    public TextElementStyleV2 TeamName { get; set; } = teamName;
    public string TeamNameTemplate { get; set; } = teamNameTemplate;
    public ContainerElementStyleV2 Score { get; set; } = score;
    public ContainerElementStyleV2 ScorePip { get; set; } = scorePip;
    public bool UseVideoBackground { get; set; } = useVideoBackground;
}

/// <summary>
/// Holds the four pieces that CreateCenter builds, received in the same positional order and
/// exposed as settable properties.
/// </summary>
public class BottomRowCenterStyleV2(StyleNodeMeta node, ContainerElementStyleV2 container, ImageElementStyleV2 logo, TextElementStyleV2 matchName, TextElementStyleV2 patch)
{
    [System.Text.Json.Serialization.JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;
    public ContainerElementStyleV2 Container { get; set; } = container;
    public ImageElementStyleV2 Logo { get; set; } = logo;
    public TextElementStyleV2 MatchName { get; set; } = matchName;
    public TextElementStyleV2 Patch { get; set; } = patch;
}
