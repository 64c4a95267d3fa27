using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.GameLib.Ingame.State.Event;

public class GameEndedEventArgs : EventArgs
{
    public GameEndedEventArgs(GameEndCause cause, bool isMock, GameInfo? lastSnapshot = null)
    {
        LastSnapshot = lastSnapshot;
        Cause = cause;
        IsMock = isMock;
    }

    public GameEndCause Cause { get; }

    public bool IsMock { get; }

    /// <summary>The last snapshot the ended game sent; null for a mocked game.</summary>
    public GameInfo? LastSnapshot { get; }
}
