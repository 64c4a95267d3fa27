/*
 * Holds the stored settings for a champion-select overlay style, made of nested sections for
 * player slots, champion slots, pick/bans, phase timer, tournament data, team names, coaches and
 * center content. Each section class has a parameterless constructor that fills in defaults and a
 * full constructor that takes every value. UpdateFileVersion brings an older stored config up to
 * date by running version steps in ascending order, and later steps change objects that earlier
 * steps may have just created. Plain strings are assigned straight to ColorStyle members, so
 * ColorStyle must have an implicit conversion from string.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using LeagueBroadcast = NordeTecIPC.LeagueBroadcast;

namespace MiviDex.Web.Config.Style.Pregame;

[StyleVariant(OutDir = "pregame", TypeIdentifier = "ChampionSelectEU", Category =  "Base", Format = default, Uri = "/")]
[ConfigFileVersion("2.8")]
public class ChampionSelectEUStyle : IStyleVariant
{
    /// <summary>
    /// null! only silences the nullable warning, so this stays null until something assigns it.
    /// </summary>
    public Version FileVersion { get; set; } = null!;
    /// <summary>
    /// Each step runs when the stored version is strictly below the step's version, and the steps
    /// are separate ifs rather than else-ifs. A 2.3 file therefore runs the 2.4, 2.5 and 2.7 steps
    /// and skips 2.0, while a 1.x file runs all four.
    /// </summary>
    public void UpdateFileVersion(Version previous)
    {
        // Pre-2.0 files have every section replaced with fresh defaults, which discards their
        // stored values before the later steps adjust the new objects.
        if (previous < new Version("2.0"))
        {
            Layout = new LayoutStyle("", "", new("", "", "", ""), "25vh", "90vw", "");
            PlayerSlotLeft = new();
            PlayerSlotRight = new();
            // This constructor gives both champion slots the right team's Hover; the 2.5 step
            // later assigns the left team's Hover to the left slot. The right slot's 90deg
            // gradient here is replaced by a 270deg one in the 2.4 step.
            ChampionSlotLeft = new("linear-gradient(90deg, rgba(0,162,232,1) 0%, rgba(6,44,61,1) 100%)");
            ChampionSlotRight = new("linear-gradient(90deg, rgba(230,0,0,1) 0%, rgba(56,6,6,1) 100%)");
            // The two sides differ only in team corner color and in the string passed as the
            // container layout's second LayoutStyle argument.
            PickBansLeft = new(new(LeagueBroadcast.Snapshot.Team.Left), "10px 10px 0px 0px");
            PickBansRight = new(new(LeagueBroadcast.Snapshot.Team.Right), "10px 0px 0px 10px");
            TournamentData = new();
            TeamNameLeft = new();
            TeamNameRight = new();
            CoachSlotLeft = new();
            CoachSlotRight = new();
            PhaseTimer = new();
            CenterContent = new();
            HeroStats = HeroStatsDisplayMode.Overview;
            ShowCoaches = true;
        }

        // This step dereferences the player, champion and timer sections, so they must be non-null
        // here. For pre-2.0 files the step above has just created them.
        if (previous < new Version("2.4"))
        {
            // The PlayerSlot default already holds "16px", so this only changes files that stored
            // another size.
            PlayerSlotLeft.TextSizePicking = "16px";
            PlayerSlotRight.TextSizePicking = "16px";
            ChampionSlotLeft.Separator = "rgb(125, 185, 153)";
            ChampionSlotRight.Separator = "rgb(125, 185, 153)";
            ChampionSlotLeft.Background = "linear-gradient(90deg, rgba(0,162,232,1) 0%, rgba(6,44,61,1) 100%)";
            ChampionSlotRight.Background = "linear-gradient(270deg, rgba(230,0,0,1) 0%, rgba(56,6,6,1) 100%)";
            PhaseTimer.LeftColor = new(LeagueBroadcast.Snapshot.Team.Left);
            PhaseTimer.RightColor = new(LeagueBroadcast.Snapshot.Team.Right);
            PhaseTimer.NeutralColor = new(LeagueBroadcast.Snapshot.Team.Ignore);
            HeroStatDurationSeconds = 6;
        }
        if (previous < new Version("2.5"))
        {
            ChampionSlotLeft.Hover = new(LeagueBroadcast.Snapshot.Team.Left);
            ChampionSlotRight.Hover = new(LeagueBroadcast.Snapshot.Team.Right);
        }
        
        if (previous < new Version("2.7"))
        {
            // This replaces both TeamName objects outright, so any custom text style or background
            // from older files is lost. The {{...}} placeholders give a left-aligned "name | wins
            // - losses" and a right-aligned mirror with the name last.
            TeamNameLeft = new(new("Arial", "700", "36px", "left", "#FFFFFF"), "#FFFFFF00", "{{teamName}} | {{teamMatchWins}} - {{teamMatchLosses}}");
            TeamNameRight = new(new("Arial", "700", "36px", "right", "#FFFFFF"), "#FFFFFF00", "{{teamMatchWins}} - {{teamMatchLosses}} | {{teamName}}");
        }
    }
    public LayoutStyle Layout { get; set; }
    public PlayerSlot PlayerSlotLeft { get; set; }
    public PlayerSlot PlayerSlotRight { get; set; }
    
    public ChampionSlot ChampionSlotLeft { get; set; }
    public ChampionSlot ChampionSlotRight { get; set; }
    public PickBans PickBansLeft { get; set; }
    public PickBans PickBansRight { get; set; }
    public TournamentData TournamentData { get; set; }
    public TeamName TeamNameRight { get; set; }
    public TeamName TeamNameLeft { get; set; }
    public CoachSlot CoachSlotLeft { get; set; }
    public CoachSlot CoachSlotRight { get; set; }
    public PhaseTimer PhaseTimer { get; set; }
    public CenterContent CenterContent { get; set; }
    public HeroStatsDisplayMode HeroStats { get; set; }
    /// <summary>
    /// No migration step sets HeroStatsValue or HeroStatsMinSampleGames, so they keep the stored
    /// value or the type default (the enum's zero value and 0).
    /// </summary>
    public HeroStatsValueDisplay HeroStatsValue { get; set; }
    public int HeroStatsMinSampleGames { get; set; }
    public float HeroStatDurationSeconds { get; set; }
    public bool ShowCoaches { get; set; }
}

/// <summary>
/// The parameterless constructor uses the left team's Hover, and the background-only constructor
/// uses the right team's Hover.
/// </summary>
public class ChampionSlot
{
    public TextStyle TextStyle { get; set; }
    public ColorStyle Background { get; set; }
    public ColorStyle Separator { get; set; }
    public ColorStyle Hover { get; set; }
    public string SeparatorWidth { get; set; }

    /// <summary>
    /// Takes every member directly, with no defaults applied.
    /// </summary>
    public ChampionSlot(TextStyle textStyle, ColorStyle background, ColorStyle separator, string separatorWidth, ColorStyle hover)
    {
        TextStyle = textStyle;
        Background = background;
        Separator = separator;
        SeparatorWidth = separatorWidth;
        Hover = hover;
    }
    public ChampionSlot()
    {
        Hover = new(LeagueBroadcast.Snapshot.Team.Left);
        Background = "#04001a";
        // With hard stops at 5% and 80% along a 180deg gradient, this draws a translucent black
        // bar from 5% to 80% of the height and leaves both ends transparent.
        Separator = "linear-gradient(180deg, #00000000 5%, #00000077 5%, #00000077 80%, #00000000 80%)";
        SeparatorWidth = "1px";
        TextStyle = new("Arial", "200", "14px", "center", "#FFFFFF");
    }
    public ChampionSlot(ColorStyle defaultBackgroundColor)
    {
        TextStyle = new("Arial", "200", "14px", "center", "#FFFFFF");
        Background = defaultBackgroundColor;
        Separator = "linear-gradient(180deg, #00000000 5%, #00000077 5%, #00000077 80%, #00000000 80%)";
        SeparatorWidth = "1px";
        Hover = new(LeagueBroadcast.Snapshot.Team.Right);
    }
}

/// <summary>
/// NameTemplate comes from the property initializer and neither constructor assigns it, so both
/// constructors produce "{{playerName}}".
/// </summary>
public class PlayerSlot
{
    public TextStyle TextStyle { get; set; }
    public ColorStyle Background { get; set; }
    public string TextSizePicking { get; set; }
    public string TextPicking { get; set; }
    public string TextNoPicking { get; set; }
    public string NameTemplate { get; set; } = "{{playerName}}";

    public PlayerSlot() 
    {
        TextSizePicking = "16px";
        TextPicking = "5vh";
        TextNoPicking = "3vh";
        Background = "#04001a";
        TextStyle = new("Arial", "200", "10px", "center", "#FFFFFF");
    }
    /// <summary>
    /// Sets every member except NameTemplate, which keeps its initializer value.
    /// </summary>
    public PlayerSlot(TextStyle textStyle, ColorStyle background, string textSizePicking, string textPicking, string textNoPicking)
    {
        TextStyle = textStyle;
        Background = background;
        TextSizePicking = textSizePicking;
        TextPicking = textPicking;
        TextNoPicking = textNoPicking;
    }
}

/// <summary>
/// The ban layout is the same "3vw" square in both defaulting constructors. The container margin
/// and corner color are the only values that change between them.
/// </summary>
public class PickBans
{
    public LayoutStyle ContainerLayout { get; set; }
    public LayoutStyle BanLayout { get; set; }
    public ColorStyle CornerColor { get; set; }
    public PickBans()
    {
        ContainerLayout = new("0px", "0px", new("", "", "", ""), "auto", "full", "");
        BanLayout = new("2px 2px 2px 2px", "0px", new("", "", "", ""), "3vw", "3vw", "auto");
        // Team.Ignore is the same value the phase timer uses for its neutral color.
        CornerColor = new(LeagueBroadcast.Snapshot.Team.Ignore);
    }
    public PickBans(LayoutStyle containerLayout, LayoutStyle banLayout, ColorStyle cornerColor)
    {
        ContainerLayout = containerLayout;
        BanLayout = banLayout;
        CornerColor = cornerColor;
    }
    /// <summary>
    /// Used by the migration so that each side gets its own corner color and container margin.
    /// </summary>
    public PickBans(ColorStyle defaultCornerColor, string defaultMargin)
    {
        ContainerLayout = new("0px", defaultMargin, new("", "", "", ""), "auto", "full", "");
        BanLayout = new("2px 2px 2px 2px", "0px", new("", "", "", ""), "3vw", "3vw", "auto");
        CornerColor = defaultCornerColor;
    }
}

/// <summary>
/// The left and right colors are tied to the team values, and Team.Ignore supplies the neutral
/// color.
/// </summary>
public class PhaseTimer
{
    public ColorStyle BackgroundColor { get; set; }
    public ColorStyle LeftColor { get; set; }
    public ColorStyle RightColor { get; set; }
    public ColorStyle NeutralColor { get; set; }
    public LayoutStyle Layout { get; set; }
    public PhaseTimer()
    {
        BackgroundColor = "#04001a";
        LeftColor = new(LeagueBroadcast.Snapshot.Team.Left);
        RightColor = new(LeagueBroadcast.Snapshot.Team.Right);
        NeutralColor = new(LeagueBroadcast.Snapshot.Team.Ignore);
        Layout = new("", "", new("", "", "", ""), "16px", "100%", "");
    }
    public PhaseTimer(ColorStyle backgroundColor, ColorStyle leftColor, ColorStyle rightColor, ColorStyle neutralColor, LayoutStyle layout)
    {
        BackgroundColor = backgroundColor;
        LeftColor = leftColor;
        RightColor = rightColor;
        NeutralColor = neutralColor;
        Layout = layout;
    }
}

/// <summary>
/// The patch number and patch label use separate text styles, with the number at 2.2vh and the
/// label at 1.6vh.
/// </summary>
public class TournamentData
{
    public LayoutStyle LayoutStyle { get; set; }
    public TextStyle PatchNumber { get; set; }
    public TextStyle PatchText { get; set; }
    public ColorStyle Background { get; set; }

    public TournamentData() 
    { 
        LayoutStyle = new("0px", "0px", new("", "", "", ""), "7vh", "9vw", "center");
        Background = "#04001a";
        PatchNumber = new("Arial", "200", "2.2vh", "center", "#FFFFFF");
        PatchText = new("Arial", "200", "1.6vh", "center", "#FFFFFF");
    }
    public TournamentData(LayoutStyle layoutStyle, TextStyle patchNumber, TextStyle patchText, ColorStyle background)
    {
        LayoutStyle = layoutStyle;
        PatchNumber = patchNumber;
        PatchText = patchText;
        Background = background;
    }
}

/// <summary>
/// The parameterless default is left-aligned and shows only {{teamName}}, so a right-side or
/// record-showing name needs the full constructor, as the 2.7 step uses.
/// </summary>
public class TeamName
{
    public string NameTemplate { get; set; }
    public TextStyle TextStyle { get; set; }
    public ColorStyle Background { get; set; }
    public TeamName(TextStyle textStyle, ColorStyle background, string nameTemplate)
    {
        TextStyle = textStyle;
        Background = background;
        NameTemplate = nameTemplate;
    }

    public TeamName()
    {
        TextStyle = new("Arial", "700", "36px", "left", "#FFFFFF");
        Background = "#FFFFFF00";
        NameTemplate = "{{teamName}}";
    }
}

public class CoachSlot
{
    public LayoutStyle LayoutStyle { get; set; }
    public TextStyle TextStyle { get; set; }
    public ColorStyle Background { get; set; }
    /// <summary>
    /// The initializer and both constructors all assign Show, so the full constructor's argument
    /// always wins.
    /// </summary>
    public bool Show { get; set; } = true;

    public CoachSlot(LayoutStyle layoutStyle, TextStyle textStyle, ColorStyle background, bool show)
    {
        LayoutStyle = layoutStyle;
        TextStyle = textStyle;
        Background = background;
        Show = show;
    }

    public CoachSlot()
    {
        // The width string "min(auto, 100px)" is passed through unchanged to LayoutStyle.
        LayoutStyle = new("8px", "0px", new("", "", "", ""), "auto", "min(auto, 100px)", "center");
        TextStyle = new("Arial", "200", "10px", "center", "#FFFFFF");
        Background = "#04001a";
        Show = true;
    }
}

/// <summary>
/// The defaults are a "20px" padding on all four sides, full height, and "10%" for the fifth
/// LayoutStyle argument.
/// </summary>
public class CenterContent
{
    public LayoutStyle LayoutStyle { get; set; }
    public ColorStyle Background { get; set; }

    public CenterContent(LayoutStyle layoutStyle, ColorStyle background)
    {
        LayoutStyle = layoutStyle;
        Background = background;
    }

    public CenterContent()
    {
        LayoutStyle = new("20px 20px 20px 20px", "0px", new("", "", "", ""), "100%", "10%", "");
        Background = "#04001a";
    }
}
