namespace MiviDex.GameLib.Pregame.State;

/// <summary>
/// What PreGameController last read from the League client: whether it answers, and its
/// gameflow phase ("None", "Lobby", "ChampSelect", "GameStart", "InProgress", ...).
/// </summary>
public class LcuState
{
    public const string NoPhase = "None";

    public bool IsConnected { get; private set; }

    public string CurrentState { get; private set; } = NoPhase;

    public event EventHandler? Changed;

    public void Set(bool isConnected, string? phase)
    {
        var state = isConnected ? phase ?? NoPhase : NoPhase;
        if (IsConnected == isConnected && CurrentState == state)
        {
            return;
        }
        IsConnected = isConnected;
        CurrentState = state;
        Changed?.Invoke(this, EventArgs.Empty);
    }
}
