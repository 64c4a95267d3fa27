using MiviDex.GameLib.Ingame.State.Event;
using MiviDex.GameLib.Ingame.State.Internal;

namespace MiviDex.GameLib.Ingame.State.Transition;

/// <summary>
/// What happened between two states handed to the overlays, for their transitions and for the
/// webhooks: the kills, the objectives taken and the team that took the first tower. Each is null
/// when nothing of its kind happened.
/// </summary>
public sealed class TransitionEvents
{
    public List<KillFeedEvent>? KillFeed { get; set; }

    public List<IngameObjectiveEvent>? Objective { get; set; }

    public byte? FirstTower { get; set; }

    public bool IsEmpty => KillFeed is null && Objective is null && FirstTower is null;
}
