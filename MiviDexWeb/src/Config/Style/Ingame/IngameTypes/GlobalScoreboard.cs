/*
 * Holds the style of a scoreboard overlay: a tournament logo, left and right team sections, dragon
 * and baron objective timers and a game timer. One constructor takes all six parts as given, and
 * the parameterless one builds the defaults. In those defaults both team sections match except for
 * team colour (#00A2E8 left, #D13837 right) and the gold advantage layout and background.
 * UpdateFileVersion brings configs saved under older file versions up to 2.3, touching the nested
 * TeamScores and GoldAdvantage types.
 */
using System;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using MiviDex.Common.Utils;
using NordeTecIPC.LeagueBroadcast.Snapshot;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "GlobalScoreboard", Category = "Global", Format = StyleVariantFormat.Json)]
[ConfigFileVersion("2.3")]
public class GlobalScoreboard : IStyleVariant
{
    /// <summary>
    /// None of these six properties has an initializer; both constructors assign all of them.
    /// </summary>
    public TournamentLogo TournamentLogo { get; set; }
    public GlobalScoreboardSection LeftTeamSection { get; set; }
    public GlobalScoreboardSection RightTeamSection { get; set; }
    public ObjectiveTimer DragonPit { get; set; }
    public ObjectiveTimer BaronPit { get; set; }
    public GameTimer GameTimer { get; set; }

    /// <summary>
    /// 2.3 matches the ConfigFileVersion attribute and is the highest version that
    /// UpdateFileVersion checks against.
    /// </summary>
    public Version FileVersion { get; set; } = new(2,3);

    /// <summary>
    /// Stores each argument as given, without null checks, so the caller's instances become the
    /// scoreboard's parts.
    /// </summary>
    public GlobalScoreboard(
        GlobalScoreboardSection leftTeamSection,
        GlobalScoreboardSection rightTeamSection,
        TournamentLogo tournamentLogo,
        ObjectiveTimer dragonPit,
        ObjectiveTimer baronPit,
        GameTimer gameTimer)
    {
        LeftTeamSection = leftTeamSection;
        RightTeamSection = rightTeamSection;
        TournamentLogo = tournamentLogo;
        DragonPit = dragonPit;
        BaronPit = baronPit;
        GameTimer = gameTimer;
    }

    /// <summary>
    /// Builds the default style; each section and timer gets its own new objects, so editing one
    /// never changes another.
    /// </summary>
    public GlobalScoreboard()
    {
        TournamentLogo = new TournamentLogo(new LayoutStyle("0px", "0px", new BorderStyle("", "", "", ""), "100%", "auto"), new ColorStyle("#000000"));
        // TeamScores arguments follow its constructor: gold text (1.875rem), gold advantage, kills
        // text (3rem), tower text (1.875rem), layout and background. This section differs from the
        // right one only in its blue #00A2E8 text and indicator colour, its gold advantage layout
        // strings and ColorStyle(Team.Blue).
        this.LeftTeamSection = new(
            new TeamInfo(new LayoutStyle("0px", "0px", new BorderStyle("", "", "", ""), "4rem", "7rem"), new ColorStyle("#000000"), new TextStyle("Arial", "700", "24px", "center", "#FFFFFF"), new OptionalTextStyle(true, "Arial", "100", "1rem", "center", "#FFFFFF"), new OptionalTextStyle(true, "Arial", "100", "1rem", "center", "#FFFFFF")),
            new TeamIconStyle(new LayoutStyle("0.5rem", "0px", new BorderStyle("", "", "", ""), "4rem", "4rem"), new ColorStyle("#000000")),
            new TeamScores(new TextStyle("Arial", "400", "1.875rem", "center", "#00A2E8"),
                new GoldAdvantage(new TextStyle("Arial", "400", "1rem", "center", "#FFFFFF"), new LayoutStyle("0px 10px 0px 30px", "46px 30px 0px 0px", new BorderStyle("", "", "", ""), "1.1rem", "auto", "center"), new ColorStyle(Team.Blue)),
                new TextStyle("Arial", "400", "3rem", "center", "#00A2E8"),
                new TextStyle("Arial", "400", "1.875rem", "center", "#00A2E8"),
            new LayoutStyle("0px 1rem 0px 1rem", "0px", new BorderStyle("", "", "", ""), "4rem", "350px", "center"), new ColorStyle("#000000")),
            new ObjectiveList(new LayoutStyle("0px", "0px", new BorderStyle("", "", "", ""), "2rem", ""),
                new ColorStyle("linear-gradient(180deg, #000000 0%, #000000 50%, #00000000 100%)"), new TextStyle("Arial", "400", "1.25rem", "center", "#FFFFFF")),
                new GlobalScoreboardBooleanIndicator(new LayoutStyle("0.25rem", "0px", new BorderStyle("", "", "", ""), "100%", "1rem"),
                "0.25rem", "#00a2e8", "#6B7280", "#000000"));
        // Matches the left section but uses red #D13837 and ColorStyle(Team.Red). Its gold
        // advantage layout strings are "0px 30px 0px 10px" and "46px 0px 0px 40px", where the left
        // uses "0px 10px 0px 30px" and "46px 30px 0px 0px".
        this.RightTeamSection = new(
            new TeamInfo(new LayoutStyle("0px", "0px", new BorderStyle("", "", "", ""), "4rem", "7rem"), new ColorStyle("#000000"), new TextStyle("Arial", "700", "24px", "center", "#FFFFFF"), new OptionalTextStyle(true, "Arial", "100", "1rem", "center", "#FFFFFF"), new OptionalTextStyle(true, "Arial", "100", "1rem", "center", "#FFFFFF")),
            new TeamIconStyle(new LayoutStyle("0.5rem", "0px", new BorderStyle("", "", "", ""), "4rem", "4rem"), new ColorStyle("#000000")),
            new TeamScores(new TextStyle("Arial", "400", "1.875rem", "center", "#D13837"),
                new GoldAdvantage(new TextStyle("Arial", "400", "1rem", "center", "#FFFFFF"), new LayoutStyle("0px 30px 0px 10px", "46px 0px 0px 40px", new BorderStyle("", "", "", ""), "1.1rem", "auto", "center"), new ColorStyle(Team.Red)),
                new TextStyle("Arial", "400", "3rem", "center", "#D13837"),
                new TextStyle("Arial", "400", "1.875rem", "center", "#D13837"),
            new LayoutStyle("0px 1rem 0px 1rem", "0px", new BorderStyle("", "", "", ""), "4rem", "350px", "center"), new ColorStyle("#000000")),
            new ObjectiveList(new LayoutStyle("0px", "0px", new BorderStyle("", "", "", ""), "2rem", ""),
                new ColorStyle("linear-gradient(180deg, #000000 0%, #000000 50%, #00000000 100%)"), new TextStyle("Arial", "400", "1.25rem", "center", "#FFFFFF")),
                new GlobalScoreboardBooleanIndicator(new LayoutStyle("0.25rem", "0px", new BorderStyle("", "", "", ""), "100%", "1rem"),
                "0.25rem", "#d13837", "#6B7280", "#000000"));

        // Dragon and baron timers share identical values but get separate instances.
        this.DragonPit = new ObjectiveTimer(new TextStyle("Arial", "100", "1.2rem", "center", "#FFFFFF"),
            new TextStyle("Arial", "100", "1rem", "center", "#FFFFFF"),
            new LayoutStyle("0.5rem 0.8rem 0.5rem 0.8rem", "0px", new BorderStyle("4px", "solid", "#000000", "0px"), "4rem", "140px"), new ColorStyle("#000000"));

         this.BaronPit = new ObjectiveTimer(new TextStyle("Arial", "100", "1.2rem", "center", "#FFFFFF"),
            new TextStyle("Arial", "100", "1rem", "center", "#FFFFFF"),
            new LayoutStyle("0.5rem 0.8rem 0.5rem 0.8rem", "0px", new BorderStyle("4px", "solid", "#000000", "0px"), "4rem", "140px"), new ColorStyle("#000000"));

        // The target-typed third argument takes the same gradient string used by the objective
        // lists.
        this.GameTimer = new(
            new TextStyle("Arial", "400", "24px", "center", "#FFFFFF"),
            new LayoutStyle("0px", "0px", new BorderStyle("", "", "", ""), "2rem", "5rem"),
            new("linear-gradient(180deg, #000000 0%, #000000 50%, #00000000 100%)"));
    }


    /// <summary>
    /// Steps run in ascending order, and each checks previous on its own, so an old file passes
    /// every step it is behind on. For example, previous 2.1 runs both blocks, 2.2 runs only the
    /// gold advantage step, and 2.3 or later runs neither.
    /// </summary>
    public void UpdateFileVersion(Version previous)
    {
        if(previous < new Version(2, 2))
        {
            // Files older than 2.2 are not patched field by field; instead a fresh default
            // instance is built and passed with this object to ReflectionUtils.CopyProperties.
            GlobalScoreboard newConfig = new();
            ReflectionUtils.CopyProperties(newConfig, this);
        }
        // Also runs after the 2.2 step, so a file older than 2.2 gets these gold advantage values
        // written a second time.
        if(previous < new Version(2, 3))
        {
            // These values repeat the ones in the parameterless constructor, so changing the
            // defaults there needs the same edit here or migrated files keep these values.
            LeftTeamSection.TeamScores.GoldAdvantage = new GoldAdvantage(new TextStyle("Arial", "400", "1rem", "center", "#FFFFFF"),
                new LayoutStyle("0px 10px 0px 30px", "46px 30px 0px 0px", new BorderStyle("", "", "", ""), "1.1rem", "auto", "center"), new ColorStyle(Team.Blue));
            RightTeamSection.TeamScores.GoldAdvantage = new GoldAdvantage(new TextStyle("Arial", "400", "1rem", "center", "#FFFFFF"),
                new LayoutStyle("0px 30px 0px 10px", "46px 0px 0px 40px", new BorderStyle("", "", "", ""), "1.1rem", "auto", "center"), new ColorStyle(Team.Red));
        }
    }

}

/// <summary>
/// Each property is initialised from the constructor parameter of the same name. Positions matter
/// because the defaults pass the arguments unnamed.
/// </summary>
public class TeamScores(
    TextStyle GoldText,
    GoldAdvantage GoldAdvantage,
    TextStyle KillsText,
    TextStyle TowerText,
    LayoutStyle Layout,
    ColorStyle Background)
{
    public TextStyle GoldText { get; set; } = GoldText;
    public GoldAdvantage GoldAdvantage { get; set; } = GoldAdvantage;
    public TextStyle KillsText { get; set; } = KillsText;
    public TextStyle TowerText { get; set; } = TowerText;
    public LayoutStyle Layout { get; set; } = Layout;
    public ColorStyle Background { get; set; } = Background;
}

/// <summary>
/// Style of the gold advantage box: text, layout and background, each settable after construction.
/// </summary>
public class GoldAdvantage(TextStyle Text, LayoutStyle Layout, ColorStyle Background)
{
    public TextStyle Text { get; set; } = Text;
    public LayoutStyle Layout { get; set; } = Layout;
    public ColorStyle Background { get; set; } = Background;
}
