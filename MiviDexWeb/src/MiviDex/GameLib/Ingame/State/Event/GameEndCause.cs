namespace MiviDex.GameLib.Ingame.State.Event;

/// <summary>
/// Why a game ended. Sent to webhook receivers as its number.
/// </summary>
public enum GameEndCause
{
    /// <summary>The game closed or its module disconnected.</summary>
    Disconnected = 0,

    /// <summary>Mocking was stopped.</summary>
    MockStopped = 1,

    /// <summary>The in-game component was disabled.</summary>
    ComponentDisabled = 2,

    /// <summary>A mocked game replaced the running one.</summary>
    Replaced = 3
}
