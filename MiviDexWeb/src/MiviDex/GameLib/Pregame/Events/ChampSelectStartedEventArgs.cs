namespace MiviDex.GameLib.Pregame.Events;

public class ChampSelectStartedEventArgs : EventArgs
{
    public ChampSelectStartedEventArgs(bool isMock)
    {
        IsMock = isMock;
    }

    /// <summary>
    /// True when the champion select is the mock's, not the League client's.
    /// </summary>
    public bool IsMock { get; }
}
