namespace MiviDex.GameLib.Ingame.State.Event;

/// <summary>
/// The game clock jumped back (a replay was rewound) from FromTime to ToTime.
/// </summary>
public class GameRewindEventArgs : EventArgs
{
    public GameRewindEventArgs(float fromTime, float toTime)
    {
        FromTime = fromTime;
        ToTime = toTime;
    }

    public float FromTime { get; }

    public float ToTime { get; }
}
