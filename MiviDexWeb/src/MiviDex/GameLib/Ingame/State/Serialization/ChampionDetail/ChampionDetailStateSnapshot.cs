namespace MiviDex.GameLib.Ingame.State.Serialization.ChampionDetail;

/// <summary>
/// The champion detail target at one moment: the mode, the pinned player (0 to 9), the player the
/// overlay shows and by which rule, whether the overlay shows, and the roster (game) it refers to.
/// </summary>
public sealed record ChampionDetailStateSnapshot(
    ChampionDetailMode Mode,
    int? ManualPlayerIndex,
    int? ResolvedPlayerIndex,
    string? ActiveRule,
    bool OverlayVisible,
    int RosterVersion);
