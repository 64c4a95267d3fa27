using Farsight;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.Common.GameDataSource;

/// <summary>
/// Reads the game running on this machine through the game's injected module (LeagueConnector).
/// </summary>
public sealed class LocalFarsightDataSource : IGameDataSource, IDisposable
{
    public LocalFarsightDataSource()
    {
        // These are static events, so they hold this instance. Dispose must run, or the instance
        // stays reachable and keeps raising Connected and Disconnected.
        LeagueConnector.GameStarted += OnGameStarted;
        LeagueConnector.GameEnded += OnGameEnded;
    }

    public bool IsConnected => LeagueConnector.IsConnected();

    public event EventHandler? Connected;

    public event EventHandler? Disconnected;

    /// <summary>
    /// WaitAsync cancels only the wait. The game-info request itself keeps running after
    /// cancellation.
    /// </summary>
    public Task<GameInfo?> GetGameInfoAsync(CancellationToken cancellationToken) =>
        LeagueConnector.RequestGameInfo().WaitAsync(cancellationToken);

    private void OnGameStarted(object? sender, NativeGameStartedEventArgs e) => Connected?.Invoke(this, EventArgs.Empty);

    private void OnGameEnded(object? sender, NativeGameEndedEventArgs e) => Disconnected?.Invoke(this, EventArgs.Empty);

    public void Dispose()
    {
        LeagueConnector.GameStarted -= OnGameStarted;
        LeagueConnector.GameEnded -= OnGameEnded;
    }
}
