/*
 * Defines the "MatchupOverview" fullscreen style variant, which the attribute registers under the
 * "postgame" output folder at "/matchup/current". The variant is split into a header, a team bar
 * with a versus badge, and per-game rows. The parameterless constructor builds the complete
 * default look. The five-argument constructor stores the given sections as they are.
 * UpdateFileVersion discards every section and reinstalls the defaults whenever the stored version
 * does not match. Text properties hold {{...}} template strings verbatim; this class never expands
 * them.
 */
using System;
using System.Collections.Generic;

using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using MiviDex.Common.Config;
using NordeTecIPC.LeagueBroadcast.Commands;
using System.Drawing;

namespace MiviDex.Web.Config.Style.Postgame.PostgameTypes;

/// <summary>
/// The declared "1.0" agrees with the FileVersion default of new(1, 0).
/// </summary>
[ConfigFileVersion("1.0")]
[StyleVariant(
    MinimumFeature = Feature.None,
    TypeIdentifier = "MatchupOverview",
    Category = "Fullscreen Overlays",
    OutDir = "postgame",
    Uri = "/matchup/current")]
public class MatchupOverview : IStyleVariant
{
    public LayoutStyle Layout { get; set; }

    public ColorStyle Background { get; set; }

    public MatchupOverviewHeaderStyle Header { get; set; }

    public MatchupOverviewTeamBarStyle TeamBar { get; set; }

    public MatchupOverviewGameRowStyle GameRow { get; set; }

    public void UpdateFileVersion(Version previous)
    {
        // Version compares by value, so a loaded 1.0 counts as equal and keeps the user's styles.
        // Any other version, older or newer, triggers a full reset, and so does a null previous,
        // because null != a Version is true.
        if (previous != FileVersion)
        {
            // Rebuild all styles from the defaults when the saved file version differs.
            MatchupOverview defaults = new();
            Layout = defaults.Layout;
            Background = defaults.Background;
            Header = defaults.Header;
            TeamBar = defaults.TeamBar;
            GameRow = defaults.GameRow;
            // Copied last so the object reports the current version after the reset. Otherwise the
            // next load would mismatch and reset again.
            FileVersion = defaults.FileVersion;
        }
    }

    /// <summary>
    /// The five-argument constructor does not set this property, so objects built that way also
    /// start at 1.0.
    /// </summary>
    public Version FileVersion { get; set; } = new(1, 0);

    public MatchupOverview()
    {
        // A two-stop linear gradient from opaque black at 0 to ARGB(255, 96, 81, 255) at 100. The
        // first argument is 35.
        Background = new ColorStyle(new ColorGradientData(
            35,
            GradientType.Linear,
            new List<ColorStop> { new(Color.FromArgb(255, 0, 0, 0), 0), new ColorStop(Color.FromArgb(255, 96, 81, 255), 100), }));

        Layout = new LayoutStyle("5vh 5vw", "0px", new BorderStyle("0px", "solid", "transparent", "0px"), "100vh", "100%", "");
        // The subtitle template combines three placeholders in one string. "#00000033" is CSS
        // eight-digit hex, meaning black with an alpha of 0x33.
        Header = new MatchupOverviewHeaderStyle(
            "{{seasonName}}",
            new TextStyle("Arial", "900", "5vh", "center", "#FFFFFF"),
            "{{matchName}} {{matchDate}} {{firstMatchTime24h15minBefore}}",
            new TextStyle("Arial", "700", "2.5vh", "center", "rgba(255,255,255,0.8)"),
            new ColorStyle("#00000033"),
            new LayoutStyle("3vh 3vw", "0px", new BorderStyle("0px", "solid", "transparent", "12px"), "auto", "100%", "center"));

        // "#00000000" has zero alpha, so the bar has no visible fill of its own. The versus badge
        // carries its own translucent background and the literal text "VS".
        TeamBar = new MatchupOverviewTeamBarStyle(
            new TextStyle("Arial", "800", "3.5vh", "center", "#FFFFFF"),
            "{{teamName}}",
            "6vh",
            new MatchupVersusStyle(
                new TextStyle("Arial", "700", "2vh", "center", "#FFFFFF"),
                new ColorStyle("rgba(255,255,255,0.15)"),
                new LayoutStyle("0.5vh 1.5vw", "0px 1.5vw", new BorderStyle("0px", "solid", "transparent", "4px"), "auto", "auto", ""),
                "VS"),
            new ColorStyle("#00000000"),
            new LayoutStyle("10vh 3vw 4vh 3vw", "0px", new BorderStyle("0px", "solid", "transparent", "0px"), "auto", "100%", "center"));

        // Arguments are positional and map to the primary constructor of
        // MatchupOverviewGameRowStyle. Several neighbours share a type (TextStyle, LayoutStyle,
        // ColorStyle), so swapping two of them still compiles but restyles the wrong part. In the
        // game label, {{#gameTime}}…{{/gameTime}} encloses the " - " separator and the time as one
        // block.
        GameRow = new MatchupOverviewGameRowStyle(
            new ColorStyle("#00000033"),
            new ColorStyle("#ffffff1a"),
            new LayoutStyle("1.5vh 2vw", "0px", new BorderStyle("0px", "solid", "transparent", "8px"), "auto", "100%", "center"),
            "3vh",
            new ChampionIconStyle("0px", "0px", new BorderStyle("0px", "solid", "transparent", "0px"), "5vh", "5vh", "", ObjectFit.Cover, 1.0f, ChampionIconType.Storage),
            "0.3vh",
            ContentAlign.CenterContent,
            new TextStyle("Arial", "700", "2.2vh", "center", "#FFFFFF"),
            new LayoutStyle("0px", "0px 0vw", new BorderStyle("", "", "", ""), "auto", "80px", "center"),
            new TextStyle("Arial", "700", "2.5vh", "center", "#FFFFFF"),
            new TextStyle("Arial", "900", "2.2vh", "center", "rgba(255,255,255,0.8)"),
            new LayoutStyle("0px", "0px 2vw", new BorderStyle("0px", "solid", "transparent", "0px"), "auto", "8vw", "center"),
            "GAME {{gameNumber}} {{#gameTime}} - {{gameTime}}{{/gameTime}}",
            new ColorStyle("#f1ff51ff"),
            new ColorStyle("rgba(255,255,255,0.4)"),
            true,
            new TextStyle("Arial", "500", "2vh", "center", "rgba(255,255,255,0.6)"),
            "{{time24h}}");
    }

    /// <summary>
    /// Null sections are accepted and stored as given; no defaults are filled in.
    /// </summary>
    public MatchupOverview(
        LayoutStyle layout,
        ColorStyle background,
        MatchupOverviewHeaderStyle header,
        MatchupOverviewTeamBarStyle teamBar,
        MatchupOverviewGameRowStyle gameRow)
    {
        Layout = layout;
        Background = background;
        Header = header;
        TeamBar = teamBar;
        GameRow = gameRow;
    }
}

/// <summary>
/// A plain mutable holder: each primary-constructor parameter seeds a settable property of the same
/// meaning.
/// </summary>
public class MatchupOverviewHeaderStyle(
    string titleText,
    TextStyle title,
    string subtitleText,
    TextStyle subtitle,
    ColorStyle background,
    LayoutStyle layout)
{
    public string TitleText { get; set; } = titleText;
    public TextStyle Title { get; set; } = title;
    public string SubtitleText { get; set; } = subtitleText;
    public TextStyle Subtitle { get; set; } = subtitle;
    public ColorStyle Background { get; set; } = background;
    public LayoutStyle Layout { get; set; } = layout;
}

/// <summary>
/// TeamNameTemplate is the placeholder string, default "{{teamName}}". TeamNameText is only its
/// text styling, and IconSize is a CSS length string.
/// </summary>
public class MatchupOverviewTeamBarStyle(
    TextStyle teamNameText,
    string teamNameTemplate,
    string iconSize,
    MatchupVersusStyle versus,
    ColorStyle background,
    LayoutStyle layout)
{
    public TextStyle TeamNameText { get; set; } = teamNameText;
    public string TeamNameTemplate { get; set; } = teamNameTemplate;
    public string IconSize { get; set; } = iconSize;
    public MatchupVersusStyle Versus { get; set; } = versus;
    public ColorStyle Background { get; set; } = background;
    public LayoutStyle Layout { get; set; } = layout;
}

/// <summary>
/// Template strings and their TextStyle live in separate properties: GameTimeLabelText is styled by
/// GameTimeText, and UnplayedScoreRowLabelText by UnplayedScoreRow.
/// </summary>
public class MatchupOverviewGameRowStyle(
    ColorStyle background,
    ColorStyle activeBackground,
    LayoutStyle layout,
    string gap,
    ChampionIconStyle championIcon,
    string championIconGap,
    ContentAlign championsAlign,
    TextStyle kdaText,
    LayoutStyle kdaLayout,
    TextStyle gameTimeText,
    TextStyle scoreText,
    LayoutStyle scoreLayout,
    string gameTimeLabelText,
    ColorStyle winnerColor,
    ColorStyle loserColor,
    bool showDifferentTextWhenUnplayed,
    TextStyle unplayedScoreRow,
    string unplayedScoreRowLabelText)
{
    public ColorStyle Background { get; set; } = background;
    public ColorStyle ActiveBackground { get; set; } = activeBackground;
    public LayoutStyle Layout { get; set; } = layout;
    public string Gap { get; set; } = gap;
    public ChampionIconStyle ChampionIcon { get; set; } = championIcon;
    public string ChampionIconGap { get; set; } = championIconGap;
    public ContentAlign ChampionsAlign { get; set; } = championsAlign;
    public TextStyle KdaText { get; set; } = kdaText;
    public LayoutStyle KdaLayout { get; set; } = kdaLayout;
    public TextStyle GameTimeText { get; set; } = gameTimeText;
    public TextStyle ScoreText { get; set; } = scoreText;
    public LayoutStyle ScoreLayout { get; set; } = scoreLayout;
    public string GameTimeLabelText { get; set; } = gameTimeLabelText;
    public ColorStyle WinnerColor { get; set; } = winnerColor;
    public ColorStyle LoserColor { get; set; } = loserColor;
    public bool ShowDifferentTextWhenUnplayed { get; set; } = showDifferentTextWhenUnplayed;
    public TextStyle UnplayedScoreRow { get; set; } = unplayedScoreRow;
    public string UnplayedScoreRowLabelText { get; set; } = unplayedScoreRowLabelText;
}
