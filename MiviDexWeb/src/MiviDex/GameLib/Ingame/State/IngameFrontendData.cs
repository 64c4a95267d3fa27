using MiviDex.GameLib.Ingame.State.Data;

namespace MiviDex.GameLib.Ingame.State;

/// <summary>
/// The state handed to the in-game overlays: the game clock, the ten players, the overlays to show
/// and, for a mocked game, which mocked features are on.
/// </summary>
public class IngameFrontendData
{
    public float GameTime { get; set; }

    public List<TabPlayer> Players { get; set; } = new();

    /// <summary>
    /// Names of the overlays that are showing, as named in IngameStateSerializationData.
    /// </summary>
    public List<string> Overlays { get; set; } = new();

    public MockingConfiguration? Mocking { get; set; }

    /// <summary>Whether the teamfight view is on, and the damage window the damage overlays count.</summary>
    public bool IsTeamfight { get; set; }

    public float? DamageTrackingStart { get; set; }

    public float? DamageTrackingEnd { get; set; }

    /// <summary>The pages of the side info panel.</summary>
    public List<IngameSideInfoPage> InfoPages { get; set; } = new();

    /// <summary>The event the damage recap shows, and how.</summary>
    public DamageEventHistoryEntry? DamageRecap { get; set; }

    public ObjectiveRecapDisplayMode? DamageRecapDisplayMode { get; set; }

    /// <summary>The objective the objective damage overlay shows.</summary>
    public DamageEventHistoryEntry? ObjectiveDps { get; set; }

    /// <summary>The tracked teamfight the teamfight timeline shows.</summary>
    public DamageEventHistoryEntry? TeamfightTimeline { get; set; }

    /// <summary>The player (0 to 9) the caster pinned the champion detail overlay to.</summary>
    public int? ChampionDetailPlayerIndex { get; set; }
}
