/*
 * Describes a post-game analysis overlay as a tree of style objects, with GameAnalysis at the root
 * holding a content container, a background color and a layout. The container groups four
 * sections: team names with the game timer, damage stats, match summary and gold graph, each built
 * from text, layout, border and color styles. The parameterless GameAnalysis constructor builds
 * the complete default tree. UpdateFileVersion moves an instance from an earlier file version
 * forward, either by resetting to those defaults or by patching single values step by step.
 */
using System;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;

namespace MiviDex.Web.Config.Style.Postgame.PostgameTypes;

using MiviDex.Common.Style.Shared;

/// <summary>
/// The ConfigFileVersion attribute names 1.7, the value the last step of UpdateFileVersion writes,
/// while a freshly built instance starts at 1.1 from the FileVersion initializer.
/// </summary>
[StyleVariant(OutDir = "postgame", TypeIdentifier = "GameAnalysis", Category = "Fullscreen Overlays", Uri = "/analysis/game")]
[ConfigFileVersion("1.7")]
public class GameAnalysis : IStyleVariant
{
    public ContentContainerStyle ContentContainer { get; set; }
    public ColorStyle Background { get; set; }
    public LayoutStyle Layout { get; set; }

    /// <summary>
    /// Stores the three parts by reference without null checks; FileVersion keeps its initializer
    /// value of 1.1.
    /// </summary>
    public GameAnalysis(ColorStyle background, LayoutStyle layout, ContentContainerStyle contentContainer)
    {
        this.ContentContainer = contentContainer;
        this.Background = background;
        this.Layout = layout;
    }

    /// <summary>
    /// Every nested style is created with new here, so two default instances never share
    /// sub-objects and editing one leaves the other unchanged.
    /// </summary>
    public GameAnalysis()
    {
        // The constructors take teams in different orders: TeamsAndTimerStyle takes blue then red,
        // while DamageStatsStyle and MatchSummaryStyle take red then blue. DamageBarStyle's
        // positional colors are background, physical, magic, then true damage. CurveStyle gets
        // only the two area colors, so both line colors stay null.
        this.ContentContainer = new ContentContainerStyle(
            new LayoutStyle("2% 2% 2% 2%", "", new BorderStyle("0px", "solid", "transparent", "10px"), "100%", "100%", ""),
            "#0E0F1999",
            new TeamsAndTimerStyle(new LayoutStyle("0px", "0px 0px 0px 0px", new BorderStyle("", "", "", ""), "10%", "", ""), new TimerTeamStyle(
                    new TextStyle("Roboto Flex", "bold", "48px", color: "#FFFFFF"),
                    new LayoutStyle("0px", "0px 0px 0px 0px", new BorderStyle("", "", "", ""), "100%", "auto", "")),
                new TimerTeamStyle(new TextStyle("Roboto Flex", "700", "48px", color: "#FFFFFF"),
                    new LayoutStyle("0px", "0px 0px 0px 0px", new BorderStyle("", "", "", ""), "100%", "auto", "")),
                new GameTimerStyle(new TextStyle("Roboto Flex", "700", "48px", color: "#FFFFFF"),
                    new TextStyle("Roboto Mono", "normal", "24px", color: "#FFFFFF"))),
           new DamageStatsStyle(new TextStyle("Roboto Flex", "700", "2.75vh", color: "#FFFFFF"),
                new TeamDamageStyle(new LayoutStyle("", "", new BorderStyle("", "", "", ""), "64px", "64px", ""),
                    new TextStyle("Roboto Mono", "normal", "16px", color: "#FFFFFF"), new DamageBarStyle(
                        new LayoutStyle("", "", new BorderStyle("", "", "", ""), "50%", "", ""),
                        "#FFFFFF",
                        "#C1121F",
                        "#003049",
                        "#FDF0D5",
                        new BorderStyle("", "", "", ""))),
                new TeamDamageStyle(new LayoutStyle("", "", new BorderStyle("", "", "", ""), "64px", "64px", ""),
                    new TextStyle("Roboto Mono", "normal", "16px", color: "#FFFFFF"), new DamageBarStyle(
                        new LayoutStyle("", "", new BorderStyle("", "", "", ""), "50%", "", ""),
                        "#FFFFFF",
                        "#C1121F",
                        "#003049",
                        "#FDF0D5",
                        new BorderStyle("", "", "", "")))),
            new MatchSummaryStyle(new TextStyle("Roboto Mono", "normal", "2vh", color: "#FFFFFF"),
                new LayoutStyle("0px", "0px 0px 0px 0px", new BorderStyle("", "", "", ""), "", "60%", ""),
                new TeamSummaryStyle(new TextStyle("Roboto Mono", "normal", "2vh", color: "#FFFFFF"),
                    new LayoutStyle("0px", "0px 0px 0px 0px", new BorderStyle("", "", "", ""), "41px", "", ""),
                    new LayoutStyle("0px", "0px 0px 0px 0px", new BorderStyle("", "", "", ""), "41px", "", "")),
                new TeamSummaryStyle(new TextStyle("Roboto Mono", "normal", "2vh", color: "#FFFFFF"),
                    new LayoutStyle("0px", "0px 0px 0px 0px", new BorderStyle("", "", "", ""), "41px", "", ""),
                    new LayoutStyle("0px", "0px 0px 0px 0px", new BorderStyle("", "", "", ""), "41px", "", ""))),
           new GoldGraphStyle(new TextStyle("Roboto Flex", "700", "2.75vh", color: "#FFFFFF"),
                new TextStyle("Roboto Mono", "", "", color: "#FFFFFF"), new CurveStyle(
                    new LayoutStyle("0px", "0px 0px 0px 0px", new BorderStyle("0px", "", "transparent", ""), "", "", ""),
                    blueAreaColor: "#6052FF",
                    redAreaColor: "#FFFFFF"))
            );
        this.Background = "#6052FF";
        this.Layout = new LayoutStyle("2% 2% 2% 2%", "0px 0px 0px 0px", new BorderStyle("4px", "solid", "#6052FF", "0px"),
            "100vh", "100%", "");
    }

    /// <summary>
    /// The first check compares previous with this instance's own FileVersion and rebuilds
    /// everything from defaults on any mismatch. The later checks compare only previous against
    /// fixed versions, so each patch runs whenever previous is older, whether or not a reset
    /// happened.
    /// </summary>
    public void UpdateFileVersion(Version? previous)
    {
        // Version's operators treat null as lower than any version, so a null previous fails this
        // equality test (FileVersion is never null here) and also passes every later less-than
        // check. A null previous therefore resets to defaults and then runs all four patches.
        if (previous != FileVersion)
        {
            GameAnalysis defaults = new GameAnalysis();
            this.ContentContainer = defaults.ContentContainer;
            this.Background = defaults.Background;
            this.Layout = defaults.Layout;
            // Copies the default 1.1, not the current version, so the patches below still have to
            // raise FileVersion. The parts are taken from a throwaway instance, so nothing is
            // shared.
            FileVersion = defaults.FileVersion;
        }

        // For files older than 1.3, replaces the champion image layout of both damage-stat teams
        // with the same 64px layout the defaults use.
        if (previous < new Version(1, 3))
        {
            
            ContentContainer.DamageStats.RedTeam.ChampionImage = new LayoutStyle("", "", new BorderStyle("", "", "", ""), "64px", "64px", "");

            ContentContainer.DamageStats.BlueTeam.ChampionImage = new LayoutStyle("", "", new BorderStyle("", "", "", ""), "64px", "64px", "");

            FileVersion = new Version(1, 3);
        }
        // Older than 1.5: resets both damage bars' layouts to the default 50% layout. Only Layout
        // is replaced; the bar colors and border already stored are kept.
        if (previous < new Version(1, 5))
        {
            
            ContentContainer.DamageStats.RedTeam.DamageBar.Layout = new LayoutStyle("", "", new BorderStyle("", "", "", ""), "50%", "", "");

            ContentContainer.DamageStats.BlueTeam.DamageBar.Layout = new LayoutStyle("", "", new BorderStyle("", "", "", ""), "50%", "", "");

            FileVersion = new Version(1, 5);
        }

        // Older than 1.6: sets the container background and the drake and champion image heights
        // in both match-summary teams to the default values, changing only those properties on the
        // existing layouts.
        if (previous < new Version(1, 6))
        {
            ContentContainer.Background = "#0E0F1999";

            ContentContainer.MatchSummary.BlueTeam.DrakeImage.Height = "41px";
            ContentContainer.MatchSummary.BlueTeam.ChampionImage.Height = "41px";
            ContentContainer.MatchSummary.RedTeam.DrakeImage.Height = "41px";
            ContentContainer.MatchSummary.RedTeam.ChampionImage.Height = "41px";

            FileVersion = new Version(1, 6);
        }
        
        // Example: previous 1.5 with FileVersion 1.5 skips the reset and the 1.3 and 1.5 steps,
        // then runs the 1.6 and 1.7 steps and ends at 1.7. Previous 1.5 with FileVersion 1.7
        // resets to defaults at 1.1, then the same two steps lift it to 1.7 again. Any template
        // already set on either team is overwritten.
        if(previous < new Version(1, 7)){            
            ContentContainer.TeamsAndTimer.BlueTeam.NameTemplate = "{{teamName}}";
            ContentContainer.TeamsAndTimer.RedTeam.NameTemplate = "{{teamName}}";
            FileVersion = new Version(1, 7);
        }

        
    }
    /// <summary>
    /// No constructor sets this, so each new instance reports 1.1 until UpdateFileVersion raises
    /// it.
    /// </summary>
    public Version FileVersion { get; set; } = new(1, 1);
}

/// <summary>
/// Groups the four content sections with their own layout and background. UpdateFileVersion reaches
/// into these sections directly, so none of them may be null when a patch step runs.
/// </summary>
public class ContentContainerStyle
{
    public ContentContainerStyle(LayoutStyle layout, ColorStyle background, TeamsAndTimerStyle teamsAndTimer, DamageStatsStyle damageStats, MatchSummaryStyle matchSummary, GoldGraphStyle goldGraph)
    {
        this.TeamsAndTimer = teamsAndTimer;
        this.DamageStats = damageStats;
        this.MatchSummary = matchSummary;
        this.GoldGraph = goldGraph;
        this.Layout = layout;
        Background = background;
    }

    public TeamsAndTimerStyle TeamsAndTimer { get; set; }
    public DamageStatsStyle DamageStats { get; set; }
    public MatchSummaryStyle MatchSummary { get; set; }
    public GoldGraphStyle GoldGraph { get; set; }
    public LayoutStyle Layout { get; set; }
    public ColorStyle Background { get; set; }
    /// <summary>
    /// No constructor sets this flag, so it starts false here and in every other section class that
    /// declares it.
    /// </summary>
    public bool UseCustomBackground { get; set; }
}

public class TeamsAndTimerStyle
{
    /// <summary>
    /// Blue comes before red in this constructor, unlike the damage and summary sections.
    /// </summary>
    public TeamsAndTimerStyle(LayoutStyle layout, TimerTeamStyle blueTeam, TimerTeamStyle redTeam, GameTimerStyle gameTimer)
    {
        Layout = layout;
        BlueTeam = blueTeam;
        RedTeam = redTeam;
        GameTimer = gameTimer;
    }

    public LayoutStyle Layout { get; set; }
    public TimerTeamStyle BlueTeam { get; set; }
    public TimerTeamStyle RedTeam { get; set; }
    public GameTimerStyle GameTimer { get; set; }
    public bool UseCustomBackground { get; set; }
}

public class TimerTeamStyle
{
    /// <summary>
    /// The default template contains only the {{teamName}} placeholder, the same value the 1.7
    /// patch writes into both teams.
    /// </summary>
    public TimerTeamStyle(TextStyle teamName, LayoutStyle layout, string nameTemplate = "{{teamName}}")
    {
        Teamname = teamName;
        Layout = layout;
        NameTemplate = nameTemplate;
    }

    public TextStyle Teamname { get; set; }
    public LayoutStyle Layout { get; set; }
    
    public string NameTemplate{get;set;}
}

public class GameTimerStyle
{
    public GameTimerStyle(TextStyle timerText, TextStyle timerLabel)
    {
        Timertext = timerText;
        Timerlabel = timerLabel;
    }

    public TextStyle Timertext { get; set; }
    public TextStyle Timerlabel { get; set; }
}

public class DamageStatsStyle
{
    /// <summary>
    /// Red comes before blue here; DamageByType defaults to false when left out.
    /// </summary>
    public DamageStatsStyle(TextStyle headline, TeamDamageStyle redTeam, TeamDamageStyle blueTeam,
        bool damageByType = false)
    {
        Headline = headline;
        DamageByType = damageByType;
        RedTeam = redTeam;
        BlueTeam = blueTeam;
    }

    public TextStyle Headline { get; set; }
    public bool DamageByType { get; set; }
    public TeamDamageStyle RedTeam { get; set; }
    public TeamDamageStyle BlueTeam { get; set; }
    public bool UseCustomBackground { get; set; }
}

public class TeamDamageStyle
{
    public TeamDamageStyle(LayoutStyle championImage,
        TextStyle damageText, DamageBarStyle damageBar)
    {
        ChampionImage = championImage;
        DamageText = damageText;
        DamageBar = damageBar;
    }

    public LayoutStyle ChampionImage { get; set; }
    public TextStyle DamageText { get; set; }
    public DamageBarStyle DamageBar { get; set; }
    public bool UseCustomBackground { get; set; }
}

public class DamageBarStyle
{
    public ColorStyle MagicDamageBackground { get; set; }
    public ColorStyle PhysicalDamageBackground { get; set; }
    public ColorStyle TrueDamageBackground { get; set; }
    public ColorStyle? Background { get; set; }
    public BorderStyle? Border { get; set; }

    public LayoutStyle Layout { get; set; }


    /// <summary>
    /// Every color and the border are optional and stay null when omitted; only layout is required.
    /// The nullable annotations on Background and Border match that, but the three damage-type
    /// colors can also end up null.
    /// </summary>
    public DamageBarStyle(LayoutStyle layout, ColorStyle background = null,
        ColorStyle physicalDamageBackground = null, ColorStyle magicDamageBackground = null,
        ColorStyle trueDamageBackground = null, BorderStyle border = null)
    {
        MagicDamageBackground = magicDamageBackground;
        PhysicalDamageBackground = physicalDamageBackground;
        TrueDamageBackground = trueDamageBackground;
        Background = background;
        Border = border;
        Layout = layout;
    }
}

public class MatchSummaryStyle
{
    /// <summary>
    /// Red comes before blue here, the same as in DamageStatsStyle.
    /// </summary>
    public MatchSummaryStyle(TextStyle labeling, LayoutStyle layout, TeamSummaryStyle redTeam,
        TeamSummaryStyle blueTeam)
    {
        Labeling = labeling;
        Layout = layout;
        RedTeam = redTeam;
        BlueTeam = blueTeam;
    }

    public TextStyle Labeling { get; set; }
    public LayoutStyle Layout { get; set; }
    public TeamSummaryStyle RedTeam { get; set; }
    public TeamSummaryStyle BlueTeam { get; set; }
    public bool UseCustomBackground { get; set; }
}

public class TeamSummaryStyle
{
    /// <summary>
    /// Holds one team's summary text and two image layouts; the 1.6 patch changes the Height of
    /// both image layouts in place.
    /// </summary>
    public TeamSummaryStyle(TextStyle text,
        LayoutStyle drakeImage, LayoutStyle championImage)
    {
        Text = text;
        DrakeImage = drakeImage;
        ChampionImage = championImage;
    }

    public TextStyle Text { get; set; }
    public LayoutStyle DrakeImage { get; set; }
    public LayoutStyle ChampionImage { get; set; }
    public bool UseCustomBackground { get; set; }
}

public class GoldGraphStyle
{
    /// <summary>
    /// Both separator colors are fixed to #FFFFFF here rather than passed in, so they can only be
    /// changed afterward through their setters.
    /// </summary>
    public GoldGraphStyle(TextStyle headline, TextStyle axis, CurveStyle curve)
    {
        Headline = headline;
        Axis = axis;
        VerticalSeparator = "#FFFFFF";
        HorizontalSeparator = "#FFFFFF";
        Curve = curve;
    }

    public TextStyle Headline { get; set; }
    public TextStyle Axis { get; set; }
    public ColorStyle VerticalSeparator { get; set; }
    public ColorStyle HorizontalSeparator { get; set; }
    public CurveStyle Curve { get; set; }
    public bool UseCustomBackground { get; set; }
}

public class CurveStyle
{
    public ColorStyle? BlueLineColor { get; set; }
    public ColorStyle? BlueAreaColor { get; set; }
    public ColorStyle? RedLineColor { get; set; }
    public ColorStyle? RedAreaColor { get; set; }
    public LayoutStyle Layout { get; set; }

    /// <summary>
    /// Sets only the layout, with the same values the default tree passes in; all four curve colors
    /// remain null.
    /// </summary>
    public CurveStyle()
    {
        Layout = new LayoutStyle("0px", "0px 0px 0px 0px", new BorderStyle("0px", "", "transparent", ""), "", "", "");
    }

    /// <summary>
    /// Each color defaults to null when omitted, so callers name only the ones they set, as the
    /// default tree does with the two area colors.
    /// </summary>
    public CurveStyle(LayoutStyle layout, ColorStyle? blueLineColor = null, ColorStyle? blueAreaColor = null,
        ColorStyle? redLineColor = null, ColorStyle? redAreaColor = null)
    {
        BlueLineColor = blueLineColor;
        BlueAreaColor = blueAreaColor;
        RedLineColor = redLineColor;
        RedAreaColor = redAreaColor;
        Layout = layout;
    }
}
