namespace MiviDex.GameLib.Ingame.State.Serialization.ChampionDetail;

/// <summary>
/// How the champion detail overlay picks its player: not at all yet, on its own, or as the caster
/// pinned it.
/// </summary>
public enum ChampionDetailMode
{
    Hidden,
    Auto,
    Manual
}
