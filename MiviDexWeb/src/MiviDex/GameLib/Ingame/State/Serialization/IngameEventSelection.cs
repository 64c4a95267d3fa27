using MiviDex.GameLib.Ingame.State.Data;

namespace MiviDex.GameLib.Ingame.State.Serialization;

/// <summary>
/// The damage events the caster picked for the damage recap, the objective damage overlay and the
/// teamfight timeline, and the player the champion detail overlay is pinned to; null where none is
/// picked.
/// </summary>
public sealed record IngameEventSelection(
    int? DamageRecapEventId = null,
    ObjectiveRecapDisplayMode? DamageRecapDisplayMode = null,
    int? ObjectiveDpsEventId = null,
    int? TeamfightEventId = null,
    int? ChampionDetailPlayerIndex = null);
