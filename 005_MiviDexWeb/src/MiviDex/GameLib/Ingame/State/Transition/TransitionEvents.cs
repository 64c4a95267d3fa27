namespace MiviDex.GameLib.Ingame.State.Transition;

/// <summary>
/// What happened between two states handed to the overlays, for their transitions: the heroes
/// (by network id) that died or came back to life.
/// </summary>
public sealed class TransitionEvents
{
    public List<uint> HeroDeaths { get; } = new();

    public List<uint> HeroRespawns { get; } = new();

    public bool IsEmpty => HeroDeaths.Count == 0 && HeroRespawns.Count == 0;
}
