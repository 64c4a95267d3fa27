using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.Common.GameDataSource;

/// <summary>
/// Where the in-game component reads a running game from: whether a game is connected, when it
/// connects and disconnects, and its latest snapshot.
/// </summary>
public interface IGameDataSource
{
    bool IsConnected { get; }

    event EventHandler? Connected;

    event EventHandler? Disconnected;

    /// <summary>
    /// The latest snapshot of the game, or null while none is connected or it has sent none yet.
    /// </summary>
    Task<GameInfo?> GetGameInfoAsync(CancellationToken cancellationToken);
}
