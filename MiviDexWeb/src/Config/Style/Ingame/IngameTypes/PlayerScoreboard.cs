/*
 * Defines the serializable style settings for an in-game player scoreboard: a root variant holding
 * a pair of player slots, a gold-comparison bar and a container, plus smaller style holders for
 * slot parts. The root's parameterless constructor fills all three sections with defaults.
 * UpdateFileVersion upgrades an instance loaded from an older file by overwriting settings that
 * later versions introduced, then stamps it as 1.5. The remaining types are property bags built
 * through constructors, and several expose a static Default that builds a fresh instance on every
 * access.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame",
    TypeIdentifier = "PlayerScoreboard",
    Category = "Global",
    Format = StyleVariantFormat.STYLE_STATES)]
[ConfigFileVersion("1.5")]
public class PlayerScoreboard : IStyleVariant
{
    public FullPlayerScoreboardSlots FullPlayerScoreboardSlots { get; set; }
    public PlayerScoreboardGoldComparison PlayerScoreboardGoldComparison { get; set; }
    public PlayerScoreboardContainer PlayerScoreboardContainer { get; set; }

    /// <summary>
    /// New instances start at 1.5, the same version named by ConfigFileVersion above and by the
    /// migration target below, so a freshly built scoreboard needs no upgrade.
    /// </summary>
    public Version FileVersion { get; set; } = new Version(1, 5);

    /// <summary>
    /// Expects FullPlayerScoreboardSlots, both of its slots and PlayerScoreboardGoldComparison to
    /// be non-null, since each branch writes through them. Traced: previous 1.3 runs all three
    /// blocks, 1.4 runs only the two 1.5 blocks, and 1.5 or later changes nothing, not even
    /// FileVersion.
    /// </summary>
    public void UpdateFileVersion(Version previous)
    {
        if (previous < new Version(1, 4))
        {
            // Both sides receive separate but identical RoleQuest layouts: a 2px border, 100%
            // width and height, and empty strings for every other field.
            FullPlayerScoreboardSlots.PlayerScoreboardSlotLeft.RoleQuest =
                new RoleQuestSlot(
                    new LayoutStyle("", "", new BorderStyle("2px", "", "#00A2E8", ""), "100%", "100%", ""));
            FullPlayerScoreboardSlots.PlayerScoreboardSlotRight.RoleQuest =
                new RoleQuestSlot(
                    new LayoutStyle("", "", new BorderStyle("2px", "", "#00A2E8", ""), "100%", "100%", ""));
        }

        if (previous < new Version(1, 5))
        {
            // These two flags match the defaults of both PlayerScoreboardGoldComparison
            // constructors.
            PlayerScoreboardGoldComparison.RecolorTriangleBasedOnLeadingTeam = false;
            PlayerScoreboardGoldComparison.RecolorBottomRectBasedOnLeadingTeam = true;
        }
        
        if (previous < new Version(1, 5))
        {
            // Leading colors are rebuilt from the team values, overwriting whatever the older file
            // held.
            PlayerScoreboardGoldComparison.LeftLeadingColor = new ColorStyle(NordeTecIPC.LeagueBroadcast.Snapshot.Team.BLUE);
            PlayerScoreboardGoldComparison.RightLeadingColor = new ColorStyle(NordeTecIPC.LeagueBroadcast.Snapshot.Team.RED);
            PlayerScoreboardGoldComparison.NeutralLeadingColor = new ColorStyle(NordeTecIPC.LeagueBroadcast.Snapshot.Team.NEUTRAL);

            PlayerScoreboardGoldComparison.ShowTriangle = true;
            PlayerScoreboardGoldComparison.ShowBottomRect = true;
            // The version is stamped only inside this branch, so an input already at 1.5 or newer
            // keeps its own FileVersion.
            FileVersion = new Version(1, 5);
        }
    }

    /// <summary>
    /// With two public constructors and none marked JsonConstructor, System.Text.Json builds this
    /// type through this parameterless one.
    /// </summary>
    public PlayerScoreboard()
    {
        // Default getters construct a new object on each read, so sections built here are not
        // shared with any other scoreboard.
        FullPlayerScoreboardSlots = FullPlayerScoreboardSlots.Default;
        PlayerScoreboardGoldComparison = new PlayerScoreboardGoldComparison();
        PlayerScoreboardContainer = PlayerScoreboardContainer.Default;
    }

    /// <summary>
    /// Arguments are stored as given, without null checks or copies.
    /// </summary>
    public PlayerScoreboard(FullPlayerScoreboardSlots fullPlayerScoreboardSlots,
        PlayerScoreboardGoldComparison playerScoreboardGoldComparison, PlayerScoreboardContainer playerScoreboardContainer)
    {
        FullPlayerScoreboardSlots = fullPlayerScoreboardSlots;
        PlayerScoreboardGoldComparison = playerScoreboardGoldComparison;
        PlayerScoreboardContainer = playerScoreboardContainer;
    }
}

public class PlayerScoreboardContainer(LayoutStyle LayoutStyle, ColorStyle BackgroundColor)
{
    public LayoutStyle LayoutStyle { get; set; } = LayoutStyle;
    public ColorStyle BackgroundColor { get; set; } = BackgroundColor;

    [JsonIgnore]
    public static PlayerScoreboardContainer Default => new PlayerScoreboardContainer(new LayoutStyle("0px", "0px", new BorderStyle("", "", "", ""), "23.2%", "40%", "center"),
        "#000000ee");
}

public class FullPlayerScoreboardSlots(PlayerScoreboardSlot PlayerScoreboardSlotLeft, PlayerScoreboardSlot PlayerScoreboardSlotRight)
{
    public PlayerScoreboardSlot PlayerScoreboardSlotLeft { get; set; } = PlayerScoreboardSlotLeft;
    public PlayerScoreboardSlot PlayerScoreboardSlotRight { get; set; } = PlayerScoreboardSlotRight;
    
    [JsonIgnore]
    public static FullPlayerScoreboardSlots Default => new FullPlayerScoreboardSlots(PlayerScoreboardSlot.Default, PlayerScoreboardSlot.Default);
}

/// <summary>
/// System.Text.Json picks the parameterless constructor here because neither public constructor is
/// marked JsonConstructor.
/// </summary>
public class PlayerScoreboardGoldComparison
{
    public LayoutStyle LayoutStyle { get; set; }
    public TextStyle TextStyle { get; set; }
    
    public ColorStyle NeutralLeadingColor { get; set; }
    public ColorStyle LeftLeadingColor { get; set; }
    public ColorStyle RightLeadingColor { get; set; }
    public bool ShowTriangle { get; set; }
    public bool ShowBottomRect { get; set; }
    
    public bool RecolorTriangleBasedOnLeadingTeam { get; set; }
    public bool RecolorBottomRectBasedOnLeadingTeam { get; set; }
    
    /// <summary>
    /// The optional recolor arguments default to the same values the parameterless constructor and
    /// the 1.5 migration set: triangle recoloring off, bottom-rect recoloring on.
    /// </summary>
    public PlayerScoreboardGoldComparison(LayoutStyle LayoutStyle, TextStyle TextStyle, ColorStyle NeutralLeadingColor, ColorStyle LeftLeadingColor, ColorStyle RightLeadingColor, bool ShowTriangle, bool ShowBottomRect, bool RecolorTriangleBasedOnLeadingTeam = false, bool RecolorBottomRectBasedOnLeadingTeam = true)
    {
        this.LayoutStyle = LayoutStyle;
        this.TextStyle = TextStyle;
        this.NeutralLeadingColor = NeutralLeadingColor;
        this.LeftLeadingColor = LeftLeadingColor;
        this.RightLeadingColor = RightLeadingColor;
        this.ShowTriangle = ShowTriangle;
        this.ShowBottomRect = ShowBottomRect;
        this.RecolorTriangleBasedOnLeadingTeam = RecolorTriangleBasedOnLeadingTeam;
        this.RecolorBottomRectBasedOnLeadingTeam = RecolorBottomRectBasedOnLeadingTeam;
    }

    public PlayerScoreboardGoldComparison()
    {
        // Full width, 4rem tall, centered, with zero offsets and an all-empty border.
        LayoutStyle = new LayoutStyle("0px", "0px", new BorderStyle("", "", "", ""), "100%", "4rem", "center");
        TextStyle = new TextStyle("Arial", "400", "1.3rem", "right", "#FFFFFF", null);
        NeutralLeadingColor = new ColorStyle(NordeTecIPC.LeagueBroadcast.Snapshot.Team.NEUTRAL);
        LeftLeadingColor = new ColorStyle(NordeTecIPC.LeagueBroadcast.Snapshot.Team.BLUE);
        RightLeadingColor = new ColorStyle(NordeTecIPC.LeagueBroadcast.Snapshot.Team.RED);
        
        // Both shapes are visible by default; only the bottom rectangle follows the leading team's
        // color.
        ShowTriangle = true;
        ShowBottomRect = true;
        RecolorTriangleBasedOnLeadingTeam = false;
        RecolorBottomRectBasedOnLeadingTeam = true;
    }
}

public class ItemSlot(ColorStyle CooldownBgColor, ColorStyle CooldownTimerColor, TextStyle VisionScoreText, TextStyle VisionScoreTextSmall, TextStyle VisionStackText)
{
    public ColorStyle CooldownBgColor { get; set; } = CooldownBgColor;
    public ColorStyle CooldownTimerColor { get; set; } = CooldownTimerColor;
    public TextStyle VisionScoreText { get; set; } = VisionScoreText;
    public TextStyle VisionScoreTextSmall { get; set; } = VisionScoreTextSmall;
    public TextStyle VisionStackText { get; set; } = VisionStackText;
}

public class RoleQuestSlot(LayoutStyle Layout)
{
    public LayoutStyle Layout { get; set; } = Layout;
}

public class PlayerKDA(TextStyle Shutdown, TextStyle LowShutdown, TextStyle Kda)
{
    public TextStyle Shutdown { get; set; } = Shutdown;
    public TextStyle LowShutdown { get; set; } = LowShutdown;
    public TextStyle Kda { get; set; } = Kda;
}

public class ScoreboardChampionSlot
{
    /// <summary>
    /// Marks the constructor the deserializer must call; each parameter name matches a property, so
    /// JSON values bind to it by name.
    /// </summary>
    [JsonConstructor]
    public ScoreboardChampionSlot(CreepScore CreepScore, RespawnTimer RespawnTimer, ChampionImage ChampionImage)
    {
        this.CreepScore = CreepScore;
        this.RespawnTimer = RespawnTimer;
        this.ChampionImage = ChampionImage;
    }

    public CreepScore CreepScore { get; set; }
    public RespawnTimer RespawnTimer { get; set; }
    public ChampionImage ChampionImage { get; set; }
}

/// <summary>
/// CreepScore and RespawnTimer have the same shape but stay separate types, so each can be styled
/// and serialized under its own name.
/// </summary>
public class CreepScore(TextStyle TextWithBorder)
{
    public TextStyle TextWithBorder { get; set; } = TextWithBorder;
}

public class RespawnTimer(TextStyle TextWithBorder)
{
    public TextStyle TextWithBorder { get; set; } = TextWithBorder;
}

public class ChampionImage(LayoutStyle LayoutStyle, ColorStyle BorderColor)
{
    public LayoutStyle LayoutStyle { get; set; } = LayoutStyle;
    public ColorStyle BorderColor { get; set; } = BorderColor;
}
