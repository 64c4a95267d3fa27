namespace MiviDex.GameLib.Ingame.State.Transition;

/// <summary>
/// What a team holds across the game that the overlays show: the dragons it took, by kind.
/// </summary>
public class TeamTransitionData
{
    public List<string> Dragons { get; set; } = new();
}
