namespace MiviDex.GameLib.Ingame.State.Event;

public class GameEndedEventArgs : EventArgs
{
    public GameEndedEventArgs(GameEndCause cause, bool isMock)
    {
        Cause = cause;
        IsMock = isMock;
    }

    public GameEndCause Cause { get; }

    public bool IsMock { get; }
}
