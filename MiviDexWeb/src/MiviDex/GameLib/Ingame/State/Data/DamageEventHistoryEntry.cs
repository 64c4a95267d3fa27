namespace MiviDex.GameLib.Ingame.State.Data;

/// <summary>
/// One recorded damage event: what happened, from when to when (in game time) and to whom.
/// </summary>
public class DamageEventHistoryEntry
{
    public int Id { get; init; }

    public DamageEventType EventType { get; init; }

    public float GameTime { get; init; }

    /// <summary>
    /// When a tracked teamfight ended; null for an event at one moment.
    /// </summary>
    public float? EndGameTime { get; init; }

    /// <summary>
    /// The hero the event is about (the one who died), when there is one.
    /// </summary>
    public uint? NetworkId { get; init; }

    public string? Name { get; init; }

    /// <summary>
    /// The heroes that died during a tracked teamfight.
    /// </summary>
    public List<uint> Deaths { get; init; } = new();
}
