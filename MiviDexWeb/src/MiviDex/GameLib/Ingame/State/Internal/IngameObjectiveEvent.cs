namespace MiviDex.GameLib.Ingame.State.Internal;

/// <summary>
/// A team took an objective (dragon, baron, herald, tower, inhibitor) at a game time.
/// </summary>
public class IngameObjectiveEvent
{
    public string Objective { get; init; } = string.Empty;

    public byte Team { get; init; }

    public float GameTime { get; init; }
}
