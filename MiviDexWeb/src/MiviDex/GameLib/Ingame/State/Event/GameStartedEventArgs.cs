namespace MiviDex.GameLib.Ingame.State.Event;

/// <summary>
/// A game started; IsMock marks a mocked game rather than a real one.
/// </summary>
public class GameStartedEventArgs : EventArgs
{
    public GameStartedEventArgs(bool isMock)
    {
        IsMock = isMock;
    }

    public bool IsMock { get; }
}
