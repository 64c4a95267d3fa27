namespace MiviDex.GameLib.Ingame.State.Data;

/// <summary>
/// How the damage recap overlay shows an event: the damage summed up, or as a timeline.
/// </summary>
public enum ObjectiveRecapDisplayMode
{
    Summary = 0,
    Timeline = 1
}
