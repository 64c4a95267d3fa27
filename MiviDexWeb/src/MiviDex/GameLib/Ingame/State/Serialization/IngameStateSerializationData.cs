using System.Reflection;

namespace MiviDex.GameLib.Ingame.State.Serialization;

/// <summary>
/// Which overlays show, one property an overlay. In an update a property left null leaves that
/// overlay as it is.
/// </summary>
public class IngameStateSerializationData
{
    private static readonly PropertyInfo[] OverlayProperties = typeof(IngameStateSerializationData)
        .GetProperties(BindingFlags.Instance | BindingFlags.Public)
        .Where(property => property.PropertyType == typeof(IngameStateSettingsWrapper))
        .ToArray();

    public IngameStateSettingsWrapper? Scoreboard { get; set; }
    public IngameStateSettingsWrapper? PlayerScoreboard { get; set; }
    public IngameStateSettingsWrapper? GlobalScoreboard { get; set; }
    public IngameStateSettingsWrapper? KillFeed { get; set; }
    public IngameStateSettingsWrapper? InhibitorTimer { get; set; }
    public IngameStateSettingsWrapper? ObjectiveTimer { get; set; }
    public IngameStateSettingsWrapper? SpawnTimer { get; set; }
    public IngameStateSettingsWrapper? GameTimer { get; set; }
    public IngameStateSettingsWrapper? TeamInfo { get; set; }
    public IngameStateSettingsWrapper? TournamentLogo { get; set; }
    public IngameStateSettingsWrapper? LFrame { get; set; }
    public IngameStateSettingsWrapper? Announcer { get; set; }
    public IngameStateSettingsWrapper? LevelXpTracker { get; set; }
    public IngameStateSettingsWrapper? RuneDisplay { get; set; }
    public IngameStateSettingsWrapper? SkinDisplay { get; set; }
    public IngameStateSettingsWrapper? SmiteReaction { get; set; }
    public IngameStateSettingsWrapper? KillParticipation { get; set; }
    public IngameStateSettingsWrapper? GoldGraph { get; set; }
    public IngameStateSettingsWrapper? GoldEfficiency { get; set; }
    public IngameStateSettingsWrapper? DamageGraph { get; set; }
    public IngameStateSettingsWrapper? DamageComposition { get; set; }
    public IngameStateSettingsWrapper? DamageFlow { get; set; }
    public IngameStateSettingsWrapper? DamageSplit { get; set; }
    public IngameStateSettingsWrapper? DamageRecap { get; set; }
    public IngameStateSettingsWrapper? ObjectiveDamagePerTeam { get; set; }
    public IngameStateSettingsWrapper? ObjectiveRecap { get; set; }
    public IngameStateSettingsWrapper? ObjectiveDps { get; set; }
    public IngameStateSettingsWrapper? TeamfightDamage { get; set; }
    public IngameStateSettingsWrapper? TeamfightTimeline { get; set; }
    public IngameStateSettingsWrapper? ChampionDetail { get; set; }
    public IngameStateSettingsWrapper? PlayerCamera { get; set; }
    public IngameStateSettingsWrapper? TwitchChatVote { get; set; }
    public IngameStateSettingsWrapper? TwitchPoll { get; set; }
    public IngameStateSettingsWrapper? TwitchPrediction { get; set; }
    public IngameStateSettingsWrapper? SideInfoCreepscore { get; set; }
    public IngameStateSettingsWrapper? SideInfoGold { get; set; }
    public IngameStateSettingsWrapper? SideInfoExp { get; set; }
    public IngameStateSettingsWrapper? SideInfoDamage { get; set; }
    public IngameStateSettingsWrapper? SideInfoRoleQuest { get; set; }
    public IngameStateSettingsWrapper? SideInfoTowerPlatings { get; set; }

    private IngameStateSerializationData? _beforeTeamfight;

    /// <summary>
    /// Whether the teamfight view is on.
    /// </summary>
    public bool IsTeamfight { get; set; }

    /// <summary>
    /// The game time from which the damage overlays count damage; null while no window is open.
    /// </summary>
    public float? DamageTrackingStart { get; set; }

    /// <summary>
    /// The game time the damage window ends at; null for a window that runs on.
    /// </summary>
    public float? DamageTrackingEnd { get; set; }

    /// <summary>
    /// Turns the teamfight view on: the overlays as they are now are kept to come back to, and the
    /// teamfight damage overlay shows.
    /// </summary>
    public void EnterTeamfight()
    {
        if (!IsTeamfight)
            _beforeTeamfight = Clone();
        IsTeamfight = true;
        TeamfightDamage = new IngameStateSettingsWrapper { Show = true };
    }

    /// <summary>
    /// Turns the teamfight view off and brings back the overlays as they were before it.
    /// </summary>
    public void ExitTeamfight()
    {
        if (!IsTeamfight)
            return;
        IsTeamfight = false;
        if (_beforeTeamfight is { } before)
        {
            foreach (var property in OverlayProperties)
                property.SetValue(this, property.GetValue(before) is IngameStateSettingsWrapper wrapper
                    ? new IngameStateSettingsWrapper { Show = wrapper.Show }
                    : null);
        }
        _beforeTeamfight = null;
    }

    /// <summary>
    /// Opens a damage window from the game time, up to the given end or running on.
    /// </summary>
    public void StartDamageTracking(float gameTime, float? customEndTime)
    {
        DamageTrackingStart = gameTime;
        DamageTrackingEnd = customEndTime;
    }

    public void StopDamageTracking()
    {
        DamageTrackingStart = null;
        DamageTrackingEnd = null;
    }

    /// <summary>
    /// Every overlay name, in the order that numbers them.
    /// </summary>
    public static IReadOnlyList<string> OverlayNames { get; } = OverlayProperties.Select(property => property.Name).ToArray();

    /// <summary>
    /// Names of the overlays set to show.
    /// </summary>
    public IEnumerable<string> GetActiveOverlays() =>
        OverlayProperties
            .Where(property => property.GetValue(this) is IngameStateSettingsWrapper { Show: true })
            .Select(property => property.Name);

    /// <summary>
    /// Takes every overlay that the update sets, leaving the others as they are.
    /// </summary>
    public void Apply(IngameStateSerializationData update)
    {
        foreach (var property in OverlayProperties)
        {
            if (property.GetValue(update) is IngameStateSettingsWrapper wrapper)
                property.SetValue(this, new IngameStateSettingsWrapper { Show = wrapper.Show });
        }
    }

    public IngameStateSerializationData Clone()
    {
        var copy = new IngameStateSerializationData
        {
            IsTeamfight = IsTeamfight,
            DamageTrackingStart = DamageTrackingStart,
            DamageTrackingEnd = DamageTrackingEnd
        };
        copy.Apply(this);
        return copy;
    }

    /// <summary>
    /// The setting of one overlay.
    /// </summary>
    public class IngameStateSettingsWrapper
    {
        public bool Show { get; set; }
    }
}
