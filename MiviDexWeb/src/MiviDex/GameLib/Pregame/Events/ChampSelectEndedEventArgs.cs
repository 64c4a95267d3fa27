using MiviDex.GameLib.Pregame.State;

namespace MiviDex.GameLib.Pregame.Events;

public class ChampSelectEndedEventArgs : EventArgs
{
    public ChampSelectEndedEventArgs(ChampSelectStateData? state, bool champSelectCompleted, bool isMock)
    {
        State = state;
        ChampSelectCompleted = champSelectCompleted;
        IsMock = isMock;
    }

    /// <summary>
    /// The last state before the end, null if none was known.
    /// </summary>
    public ChampSelectStateData? State { get; }

    /// <summary>
    /// True when champion select ended with the game starting, false when it was left or
    /// dodged (or the mock stopped).
    /// </summary>
    public bool ChampSelectCompleted { get; }

    public bool IsMock { get; }
}
