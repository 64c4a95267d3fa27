using System.Reactive.Subjects;
using MiviDex.Common.Config;
using MiviDex.Common.Data.AppState;
using MiviDex.Common.GameDataSource;
using MiviDex.GameLib.Ingame.Config;
using MiviDex.GameLib.Ingame.State;
using MiviDex.GameLib.Ingame.State.Event;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace MiviDex.GameLib.Ingame;

/// <summary>
/// Follows the game: when enabled it waits for the game data source to connect, builds the state of
/// the running game from its snapshots and reports the game's life (status, start, pause, rewind,
/// end). Mocking puts a simulated game in place of a real one.
/// </summary>
public sealed class IngameController : IDisposable
{
    private readonly IServiceProvider _services;
    private readonly IngameConfigFile _config;
    private readonly AppStateContext _appState;
    private readonly ILogger<IngameController> _logger;
    private readonly IGameDataSource? _dataSource;
    private readonly Lock _lock = new();
    private SynchronizationContext? _context;
    private IngameState? _state;
    private NordeTecIPC.LeagueBroadcast.Snapshot.GameInfo? _lastSnapshot;
    private IngameStateMocking? _mocking;
    private CancellationTokenSource? _loop;
    private bool _enabled;
    private float? _lastGameTime;
    private DateTime _lastClockMove;
    private bool _paused;

    public IngameController(IServiceProvider services, IngameConfigFile config, AppStateContext appState, ILogger<IngameController> logger)
    {
        _services = services;
        _config = config;
        _appState = appState;
        _logger = logger;
        _dataSource = services.GetService<IGameDataSource>();
    }

    public BehaviorSubject<GameState> CurrentGameStatus { get; } = new(GameState.None);

    public BehaviorSubject<IngameFailure?> CurrentGameFailure { get; } = new(null);

    public event EventHandler<GameStartedEventArgs>? GameStarted;
    public event EventHandler<GameEndedEventArgs>? GameEnded;
    public event EventHandler<float>? GamePaused;
    public event EventHandler<float>? GameResumed;
    public event EventHandler<GameRewindEventArgs>? GameRewind;

    public bool IsInGame
    {
        get
        {
            lock (_lock) return _state != null;
        }
    }

    /// <summary>
    /// Starts following the game. Events are raised through the given context when one is given.
    /// fromConfig marks a start that follows the saved setting, so the setting is not written again.
    /// </summary>
    public Task Enable(SynchronizationContext? context, bool fromConfig = false)
    {
        lock (_lock)
        {
            _context = context ?? _context;
            if (_enabled)
                return Task.CompletedTask;
            _enabled = true;
        }

        if (!fromConfig && !_config.ComponentEnabled)
        {
            _config.ComponentEnabled = true;
            ConfigUtils.SaveConfig(_config);
        }

        if (_dataSource == null)
        {
            _logger.LogWarning("No game data source in this server mode; in-game tracking cannot follow a game");
            CurrentGameFailure.OnNext(new IngameFailure(IngameFailureKind.DataSourceUnavailable,
                "No game data source is available in this server mode.", DateTimeOffset.UtcNow));
            return Task.CompletedTask;
        }

        CurrentGameFailure.OnNext(null);
        _dataSource.Connected += OnSourceConnected;
        _dataSource.Disconnected += OnSourceDisconnected;
        if (_dataSource.IsConnected)
            StartGame();
        EnsureLoop();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Stops following the game; a running real game ends. Mocking is left as it is. fromConfig
    /// marks a stop that is not the user's choice (a runtime mode change), so the setting is kept.
    /// </summary>
    public void Disable(bool fromConfig = false)
    {
        lock (_lock)
        {
            if (!_enabled)
                return;
            _enabled = false;
        }

        if (_dataSource != null)
        {
            _dataSource.Connected -= OnSourceConnected;
            _dataSource.Disconnected -= OnSourceDisconnected;
        }

        EndGame(GameEndCause.ComponentDisabled);
        if (!fromConfig && _config.ComponentEnabled)
        {
            _config.ComponentEnabled = false;
            ConfigUtils.SaveConfig(_config);
        }
    }

    /// <summary>
    /// Puts a mocked game in place of any running one.
    /// </summary>
    public void StartMocking()
    {
        IngameStateMocking mocking;
        lock (_lock)
        {
            if (_mocking != null)
                return;
        }

        EndGame(GameEndCause.Replaced);
        mocking = ActivatorUtilities.GetServiceOrCreateInstance<IngameStateMocking>(_services);
        lock (_lock)
        {
            _mocking = mocking;
            _state = mocking;
        }

        _appState.MockingIngame.OnNext(true);
        CurrentGameStatus.OnNext(GameState.Mock);
        Raise(() => GameStarted?.Invoke(this, new GameStartedEventArgs(true)));
        EnsureLoop();
    }

    /// <summary>
    /// Ends the mocked game; a real game that is connected is followed again.
    /// </summary>
    public void StopMocking()
    {
        lock (_lock)
        {
            if (_mocking == null)
                return;
            _mocking = null;
            _state = null;
        }

        _appState.MockingIngame.OnNext(false);
        CurrentGameStatus.OnNext(GameState.None);
        Raise(() => GameEnded?.Invoke(this, new GameEndedEventArgs(GameEndCause.MockStopped, true)));
        if (_enabled && _dataSource?.IsConnected == true)
            StartGame();
    }

    public bool TryGetState(out IStateDataSource? state)
    {
        lock (_lock) state = _state;
        return state != null;
    }

    public bool TryGetMocking(out IngameStateMocking? mocking)
    {
        lock (_lock) mocking = _mocking;
        return mocking != null;
    }

    private void OnSourceConnected(object? sender, EventArgs e) => StartGame();

    private void OnSourceDisconnected(object? sender, EventArgs e) => EndGame(GameEndCause.Disconnected);

    private void StartGame()
    {
        IngameState state;
        try
        {
            state = ActivatorUtilities.GetServiceOrCreateInstance<IngameState>(_services);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to create the in-game state");
            CurrentGameFailure.OnNext(new IngameFailure(IngameFailureKind.StateCreationFailed, ex.Message, DateTimeOffset.UtcNow));
            return;
        }

        lock (_lock)
        {
            // A mocked game keeps its place; the real one is taken up when mocking stops.
            if (_state != null)
                return;
            _state = state;
            _lastGameTime = null;
            _paused = false;
        }

        // GameStarted follows with the first snapshot, so a game that started has a clock.
        _logger.LogInformation("Game connected");
        CurrentGameStatus.OnNext(GameState.Starting);
    }

    private void EndGame(GameEndCause cause)
    {
        lock (_lock)
        {
            if (_state == null || _state == _mocking)
                return;
            _state = null;
        }

        _logger.LogInformation("Game ended ({Cause})", cause);
        // A game that never sent a snapshot was not reported as started, so its end is not either.
        var started = CurrentGameStatus.Value == GameState.Running;
        CurrentGameStatus.OnNext(GameState.None);
        if (started)
            Raise(() => GameEnded?.Invoke(this, new GameEndedEventArgs(cause, false, _lastSnapshot)));
    }

    private void EnsureLoop()
    {
        lock (_lock)
        {
            if (_loop != null)
                return;
            _loop = new CancellationTokenSource();
            _ = RunLoopAsync(_loop.Token);
        }
    }

    /// <summary>
    /// Every polling interval: runs the mocked clock on, or reads the real game's latest snapshot.
    /// </summary>
    private async Task RunLoopAsync(CancellationToken cancellationToken)
    {
        var interval = TimeSpan.FromMilliseconds(Math.Max(10, _config.PollingIntervalInMilliseconds));
        using var timer = new PeriodicTimer(interval);
        try
        {
            while (await timer.WaitForNextTickAsync(cancellationToken))
            {
                try
                {
                    await PollAsync(interval, cancellationToken);
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    _logger.LogError(ex, "Failed to read the game state");
                }
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    private async Task PollAsync(TimeSpan interval, CancellationToken cancellationToken)
    {
        IngameState? state;
        IngameStateMocking? mocking;
        lock (_lock)
        {
            state = _state;
            mocking = _mocking;
        }

        if (mocking != null)
        {
            mocking.Advance(interval);
            return;
        }

        if (state == null || _dataSource == null)
            return;

        var snapshot = await _dataSource.GetGameInfoAsync(cancellationToken);
        if (snapshot == null)
            return;

        lock (_lock)
        {
            // The game ended or was replaced while the snapshot was read.
            if (_state != state)
                return;
        }

        _lastSnapshot = snapshot;
        TrackClock(snapshot.GameTime);
        state.Update(snapshot);
        if (CurrentGameStatus.Value == GameState.Starting)
        {
            CurrentGameStatus.OnNext(GameState.Running);
            Raise(() => GameStarted?.Invoke(this, new GameStartedEventArgs(false)));
        }
    }

    /// <summary>
    /// Reports a clock that went back as a rewind, a clock that stood still for a second as a
    /// pause, and a clock that moves again after a pause as a resume.
    /// </summary>
    private void TrackClock(float gameTime)
    {
        var now = DateTime.UtcNow;
        var last = _lastGameTime;
        _lastGameTime = gameTime;
        if (last == null)
        {
            _lastClockMove = now;
            return;
        }

        if (gameTime < last.Value)
        {
            _lastClockMove = now;
            Raise(() => GameRewind?.Invoke(this, new GameRewindEventArgs(last.Value, gameTime)));
            return;
        }

        if (gameTime > last.Value)
        {
            _lastClockMove = now;
            if (_paused)
            {
                _paused = false;
                Raise(() => GameResumed?.Invoke(this, gameTime));
            }
            return;
        }

        if (!_paused && now - _lastClockMove >= TimeSpan.FromSeconds(1))
        {
            _paused = true;
            Raise(() => GamePaused?.Invoke(this, gameTime));
        }
    }

    private void Raise(Action raise)
    {
        var context = _context;
        if (context == null || SynchronizationContext.Current == context)
            raise();
        else
            context.Post(_ => raise(), null);
    }

    public void Dispose()
    {
        _loop?.Cancel();
        _loop?.Dispose();
        if (_dataSource != null)
        {
            _dataSource.Connected -= OnSourceConnected;
            _dataSource.Disconnected -= OnSourceDisconnected;
        }
    }
}
