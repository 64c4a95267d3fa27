namespace MiviDex.GameLib.Ingame;

/// <summary>
/// Where the current game is in its life, as the in-game controller reports it. Callers name some
/// phases by more than one name; those names share one value. Clients read the status as its number.
/// </summary>
public enum GameState
{
    None = 0,
    NONE = None,

    /// <summary>The players are matched and the lobby is forming.</summary>
    Matched = 1,
    PREGAME = Matched,

    ChampSelect = 2,
    CHAMPSELECT = ChampSelect,

    /// <summary>The game's module is connected and the game is loading.</summary>
    Starting = 3,
    IngameLoading = Starting,

    /// <summary>The game runs and sends snapshots.</summary>
    Running = 4,
    IngameActive = Running,
    Ingame = Running,
    INGAME = Running,
    CoreInGame = Running,

    /// <summary>The game is over; its end-of-game stats are awaited.</summary>
    PostGame = 5,
    WAITINGFORSTATS = PostGame,
    PostGameScoreboard = PostGame,

    Finished = 6,
    GameFinished = Finished,

    /// <summary>A mocked game feeds the overlays.</summary>
    Mock = 7
}
