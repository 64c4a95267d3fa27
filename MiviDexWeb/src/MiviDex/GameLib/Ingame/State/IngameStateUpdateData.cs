using MiviDex.GameLib.Ingame.State.Transition;

namespace MiviDex.GameLib.Ingame.State;

/// <summary>
/// One update for the overlays: the state and what happened since the previous one (null when
/// nothing did).
/// </summary>
public sealed record IngameStateUpdateData(IngameFrontendData State, TransitionEvents? Events);
