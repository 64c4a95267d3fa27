using System.Collections.Concurrent;
using System.Drawing;
using System.Threading.Channels;
using NordeTecIPC.LeagueBroadcast.Commands;
using NordeTecIPC.LeagueBroadcast.Common;
using NordeTecIPC.LeagueBroadcast.Snapshot;
using MiviDex.Rpc;
using MiviDex.Rpc.Client;
using MiviDex.Rpc.Contracts;
using MiviDex.Rpc.Contracts.Generated;
using Farsight;
using Farsight.Auth;

namespace MiviDex.Web.Services;

/// <summary>
/// Bridges local drawing strokes from the League game to the server,
/// and applies remote drawing events from other players to the local game.
///
/// OWNERSHIP: Owns LeagueDrawingConnector subscription lifecycle. Holds _farsightLock
/// for remote event application. Retries enabling the connector when the game starts.
///
/// It wires the LeagueDrawingConnector stroke sync events to the
/// drawing RPC system, enabling strokes to appear for all team members.
/// </summary>
public class DrawingSyncBridge : IHostedService, IDisposable
{
    private readonly ILogger<DrawingSyncBridge> _logger;
    private readonly HubConnectionService _hubConnection;
    private readonly RoomSessionCoordinator _roomCoordinator;
    private readonly IRpcSerializerProvider _serializerProvider;
    private readonly IFeatureProvider _featureProvider;

    // --- RPC WIRING ---
    // Outgoing: local strokes sent via CallRawAsync("drawing.send_event", ...)
    // Subscription: remote events received via SubscribeAsync("drawing.subscribe_drawing_events")
    // ---

    // --- Subscription (outgoing local strokes + incoming remote events wired) ---
    private RpcClientSubscription<DrawingEventDto>? _subscription;

    private string? _currentRoomName;
    private bool _syncEnabled;

    // Handler tracking
    private bool _reconnectHandlerAttached;
    private bool _gameStartedHandlerAttached;

    // Disposal barrier — volatile so all threads see the write immediately.
    // Set in Dispose() (and StopAsync) before teardown.
    // All handlers check this first to prevent firing on a torn-down bridge.
    private volatile bool _disposed;

    // CAS guard: ensures Dispose() body runs exactly once even under concurrent calls.
    private int _disposeClaimed;

    // Track outgoing stroke IDs so we don't echo received strokes back
    private readonly ConcurrentDictionary<string, byte> _localStrokeIds = new();

    // --- Serialized Farsight access ---
    // LeagueDrawingConnector calls from ProcessRemoteEventsAsync and ApplyRemoteStateAsync
    // are serialized through this semaphore to prevent interleaving between event types.
    // DisableSyncAsync and Dispose do NOT take this lock.
    private readonly SemaphoreSlim _farsightLock = new(1, 1);

    // Remote event processing
    private Channel<DrawingEventDto>? _remoteEventChannel;
    private CancellationTokenSource? _remoteEventCts;
    private Task? _remoteEventTask;

    // Guard to prevent echo of remote actions (e.g. ctrl+z applied remotely
    // must not be re-sent as a remote action event)
    private bool _suppressActionEvents;

    public DrawingSyncBridge(
        ILogger<DrawingSyncBridge> logger,
        HubConnectionService hubConnection,
        RoomSessionCoordinator roomCoordinator,
        IRpcSerializerProvider serializerProvider,
        IFeatureProvider featureProvider)
    {
        _logger = logger;
        _hubConnection = hubConnection;
        _roomCoordinator = roomCoordinator;
        _serializerProvider = serializerProvider;
        _featureProvider = featureProvider;
    }

    public bool IsSyncEnabled => _syncEnabled;
    public string? CurrentRoomName => _currentRoomName;

    #region IHostedService

    public Task StartAsync(CancellationToken cancellationToken)
        => Task.CompletedTask; // Sync is enabled/disabled dynamically

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        _disposed = true; // volatile write before teardown
        await DisableSyncAsync();
    }

    #endregion

    #region Sync Enable/Disable

    /// <summary>
    /// Enable drawing sync for the specified room.
    /// Called when the client joins a room via Strokes_Sync feature toggle.
    /// </summary>
    public async Task<bool> EnableSyncAsync(string roomName)
    {
        _logger.LogInformation("[SyncBridge] EnableSyncAsync called: room={RoomName} alreadyEnabled={AlreadyEnabled}", roomName, _syncEnabled);

        // The flag is set before any await below. A second call made during setup returns true
        // even if that setup later fails and rolls back.
        if (_syncEnabled)
        {
            _logger.LogWarning("[SyncBridge] EnableSyncAsync: sync already enabled, returning true");
            return true;
        }

        if (!_featureProvider.HasFeature(Feature.Strokes_Sync))
        {
            _logger.LogInformation("[SyncBridge] Cannot enable sync: Strokes_Sync not active");
            return false;
        }

        var client = _hubConnection.RpcClient;
        if (client == null)
        {
            _logger.LogWarning("[SyncBridge] Cannot enable sync: not connected to server (RpcClient is null)");
            return false;
        }

        _currentRoomName = roomName;
        _syncEnabled = true;

        // Enable the Farsight drawing connector with sync flag
        _logger.LogInformation("[SyncBridge] Calling LeagueDrawingConnector.SetSyncEnabledAsync(true)...");
        // A false result does not abort enabling. The subscription is still made, and
        // OnGameStarted retries the connector later.
        var drawingEnabled = await LeagueDrawingConnector.SetSyncEnabledAsync(true);
        if (drawingEnabled)
        {
            _logger.LogInformation("[SyncBridge] LeagueDrawingConnector sync enabled — local strokes will be sent");
            LeagueDrawingConnector.LocalStrokeSyncEvent += OnLocalStrokeSyncEvent;
            LeagueDrawingConnector.StrokeActionPerformed += OnLocalStrokeActionPerformed;
        }
        else
        {
            _logger.LogWarning("[SyncBridge] LeagueDrawingConnector sync FAILED — will retry when game starts");
        }

        // Wire GameStarted for retry: handles the case where SetSyncEnabledAsync
        // was called before the game finished initializing
        EnsureGameStartedHandler();

        // Wire reconnect handler (once per bridge lifetime)
        if (!_reconnectHandlerAttached)
        {
            _roomCoordinator.RoomRejoined += OnRoomRejoinedAsync;
            _reconnectHandlerAttached = true;
        }

        // Subscribe to drawing events for this room
        try
        {
            _logger.LogInformation("[SyncBridge] Subscribing to drawing events for room {RoomName}...", roomName);
            _subscription = await client.SubscribeAsync<DrawingEventDto>(
                "drawing.subscribe_drawing_events", roomName);
            _logger.LogInformation("[SyncBridge] Subscribed to drawing events for room {RoomName}", roomName);

            // Create bounded channel and start sequential processor
            _remoteEventChannel = Channel.CreateBounded<DrawingEventDto>(
                new BoundedChannelOptions(2048) { FullMode = BoundedChannelFullMode.DropWrite });
            _remoteEventCts = new CancellationTokenSource();
            // The processor starts before EventReceived is wired, so it is already reading when
            // events arrive. It captures the token of this CTS, not the field.
            _remoteEventTask = ProcessRemoteEventsAsync(_remoteEventCts.Token);

            // Wire up the event handler
            _subscription.EventReceived += OnRemoteDrawingEvent;

            // Get initial state (strokes already in progress)
            _logger.LogInformation("[SyncBridge] Fetching initial drawing state for room {RoomName}...", roomName);
            var state = await client.CallAsync<DrawingStateDto>(
                "drawing.get_state", roomName);

            if (state != null)
            {
                _logger.LogInformation("[SyncBridge] Received initial state: {CompletedCount} completed, {InProgressCount} in-progress strokes",
                    state.CompletedStrokes?.Length ?? 0,
                    state.InProgressStrokes?.Length ?? 0);
                // Initial state is applied after the subscription is live, so events that arrive
                // meanwhile queue in the channel. Both paths take _farsightLock, so state
                // application and event application never interleave.
                await ApplyRemoteStateAsync(state);
                _logger.LogInformation("[SyncBridge] Applied initial state successfully");
            }
            else
            {
                _logger.LogInformation("[SyncBridge] No initial state returned (null) for room {RoomName}", roomName);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "[SyncBridge] Failed to subscribe to drawing events for room {RoomName}", roomName);
            // Clean up channel and processor on failure
            await StopRemoteEventProcessingAsync();

            // Clean up the drawing connector and events
            await LeagueDrawingConnector.SetSyncEnabledAsync(false);
            LeagueDrawingConnector.LocalStrokeSyncEvent -= OnLocalStrokeSyncEvent;
            LeagueDrawingConnector.StrokeActionPerformed -= OnLocalStrokeActionPerformed;
            RemoveGameStartedHandler();

            _syncEnabled = false;
            _currentRoomName = null;
            return false;
        }

        _logger.LogInformation("[SyncBridge] Drawing sync ENABLED for room {RoomName}", roomName);
        return true;
    }

    /// <summary>
    /// Disable drawing sync. Called when the client leaves the room.
    /// </summary>
    public async Task DisableSyncAsync()
    {
        // Idempotency guard: this may be called more than once (e.g. by StopAsync after an
        // explicit disable). Without the guard, LeagueDrawingConnector.SetSyncEnabledAsync(false)
        // would fire twice.
        if (!_syncEnabled)
            return;

        _logger.LogInformation("[SyncBridge] DisableSyncAsync: disabling sync for room {RoomName}", _currentRoomName);

        // Remove handlers, including the game started handler so OnGameStarted cannot fire after disable.
        RemoveGameStartedHandler();

        LeagueDrawingConnector.LocalStrokeSyncEvent -= OnLocalStrokeSyncEvent;
        LeagueDrawingConnector.StrokeActionPerformed -= OnLocalStrokeActionPerformed;

        // Unsubscribe with a bounded wait to avoid hanging on network stalls.
        await StopRemoteEventProcessingAsync();
        if (_subscription != null)
        {
            try
            {
                using var unsubscribeCts = new CancellationTokenSource(TimeSpan.FromSeconds(1));
                // WaitAsync stops waiting after 1 second but does not cancel DisposeAsync. The
                // unsubscribe may still finish in the background.
                await _subscription.DisposeAsync().AsTask().WaitAsync(unsubscribeCts.Token);
            }
            catch (TimeoutException)
            {
                // DisposeAsync timed out — subscription will be GC'd, server-side cleanup is best-effort
                _logger.LogWarning("[SyncBridge] Timed out waiting for subscription dispose");
            }
            catch (OperationCanceledException)
            {
                // Expected on shutdown
            }
            _subscription = null;
        }

        // Disable Farsight connector sync with timeout — SetSyncEnabledAsync(false)
        // may hang if the native game side is unresponsive. We cap the wait (2s)
        // so shutdown can never block indefinitely. If the timeout fires, the game's
        // connector instance may stay alive, but the local client has stopped sending.
        try
        {
            using var connectorDisableCts = new CancellationTokenSource(TimeSpan.FromSeconds(2));
            // The wait is capped at 2 seconds. On timeout the native call keeps running, but this
            // method continues and marks sync disabled.
            await LeagueDrawingConnector.SetSyncEnabledAsync(false)
                .WaitAsync(connectorDisableCts.Token);
        }
        catch (TimeoutException)
        {
            _logger.LogWarning("[SyncBridge] Timed out waiting for SetSyncEnabledAsync(false)");
        }
        catch (OperationCanceledException)
        {
            // Expected on shutdown
        }

        // Once sync is disabled no local stroke is in flight, so the echo-filter set is emptied. A
        // later enable then starts with no stale IDs.
        _localStrokeIds.Clear();

        var previousRoom = _currentRoomName;
        _currentRoomName = null;
        _syncEnabled = false;

        _logger.LogInformation("[SyncBridge] Drawing sync DISABLED (was room {RoomName})", previousRoom);
    }

    #endregion

    #region Reconnect

    /// <summary>
    /// Handles room rejoin after RPC reconnect.
    /// Disposes the stale subscription (dead connection from before reconnect),
    /// creates a fresh subscription, re-wires event handler, and re-fetches
    /// drawing state via drawing.get_state RPC. Local strokes are preserved in
    /// native memory and resync via the re-enabled LeagueDrawingConnector.
    /// </summary>
    private async Task OnRoomRejoinedAsync(string roomName)
    {
        // Check disposal flag first — prevents an older in-flight task from reopening
        // a torn-down bridge when Dispose() has already run.
        if (_disposed)
            return;

        // The room is compared by exact string. A rejoin of a room other than the one enabled here
        // is ignored.
        if (!_syncEnabled || _currentRoomName != roomName)
            return;

        _logger.LogInformation("[SyncBridge] Room rejoined — re-enabling sync for room {RoomName}", _currentRoomName);

        try
        {
            var client = _hubConnection.RpcClient;
            if (client == null)
                return;

            // Snapshot old subscription so we can clean it up after the new one is live.
            // Keeping the old subscription alive if the new subscribe fails avoids a silent drop.
            var old = _subscription;

            _subscription = await client.SubscribeAsync<DrawingEventDto>(
                "drawing.subscribe_drawing_events", roomName);

            // Wire new subscription BEFORE disposing old.
            _subscription.EventReceived += OnRemoteDrawingEvent;

            // Clean up the stale subscription now that the new one is ready to receive events.
            if (old != null)
            {
                old.EventReceived -= OnRemoteDrawingEvent;
                try
                {
                    using var disposeCts = new CancellationTokenSource(TimeSpan.FromSeconds(1));
                    await old.DisposeAsync().AsTask().WaitAsync(disposeCts.Token);
                }
                catch (Exception)
                {
                    // Best-effort — subscription is already replaced
                }
            }

            // Re-fetch accumulated drawing state from server — server preserves it
            var state = await client.CallAsync<DrawingStateDto>(
                "drawing.get_state", _currentRoomName!);

            if (state != null)
            {
                await ApplyRemoteStateAsync(state);
                _logger.LogInformation("[SyncBridge] Applied remote state after reconnect: {CompletedCount} completed, {InProgressCount} in-progress",
                    state.CompletedStrokes?.Length ?? 0, state.InProgressStrokes?.Length ?? 0);
            }

            // Re-enable local stroke sending after subscription is live.
            var drawingEnabled = await LeagueDrawingConnector.SetSyncEnabledAsync(true);
            if (drawingEnabled)
            {
                // Reattach handlers to protect against a concurrent DisableSyncAsync that may
                // have removed them during the drawingEnabled window (shared-arm TOCTOU).
                LeagueDrawingConnector.LocalStrokeSyncEvent -= OnLocalStrokeSyncEvent;
                LeagueDrawingConnector.LocalStrokeSyncEvent += OnLocalStrokeSyncEvent;
                LeagueDrawingConnector.StrokeActionPerformed -= OnLocalStrokeActionPerformed;
                LeagueDrawingConnector.StrokeActionPerformed += OnLocalStrokeActionPerformed;
                _logger.LogInformation("[SyncBridge] RPC reconnect — local stroke sync re-enabled for room {RoomName}", _currentRoomName);
            }
            else
            {
                _logger.LogWarning("[SyncBridge] RPC reconnect — failed to re-enable local stroke sync for room {RoomName}", _currentRoomName);
            }

            _logger.LogInformation("[SyncBridge] Drawing sync re-established after reconnect for room {RoomName}", _currentRoomName);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "[SyncBridge] Failed to re-establish sync after reconnect for room {RoomName}", _currentRoomName);
        }
    }

    #endregion

    #region Diagnostic: Game Started Retry

    /// <summary>
    /// Retry LeagueDrawingConnector.SetSyncEnabledAsync when the game starts.
    /// The initial SetSyncEnabledAsync() call may fire before the game finishes
    /// initializing its drawing module.
    /// We register once and keep the handler active until DisableSyncAsync,
    /// because the game may reinitialize its plugin mid-session.
    /// </summary>
    private async void OnGameStarted(object? sender, EventArgs e)
    {
        // Guard against TOCTOU race with Dispose — check the volatile flag first.
        if (_disposed)
            return;

        if (!_syncEnabled || _currentRoomName == null)
            return;

        // Yield the current SynchronizationContext before running async init logic.
        // The game fires this event on its own thread; yielding moves us to the thread pool.
        await Task.Yield();

        // Now running on a ThreadPool thread — safe to call async Farsight methods
        var retryEnabled = await LeagueDrawingConnector.SetSyncEnabledAsync(true);
        if (retryEnabled)
        {
            // Reattach handlers to protect against a concurrent DisableSyncAsync that may
            // have removed them during the retryEnabled window (shared-arm TOCTOU).
            LeagueDrawingConnector.LocalStrokeSyncEvent -= OnLocalStrokeSyncEvent;
            LeagueDrawingConnector.LocalStrokeSyncEvent += OnLocalStrokeSyncEvent;
            LeagueDrawingConnector.StrokeActionPerformed -= OnLocalStrokeActionPerformed;
            LeagueDrawingConnector.StrokeActionPerformed += OnLocalStrokeActionPerformed;
            _logger.LogInformation("[SyncBridge] Game started — local stroke sync enabled for room {RoomName}", _currentRoomName);

            // Union arm: replay any remote strokes accumulated while drawing was disabled.
            // The game's drawing module only becomes ready after the game loads its native
            // plugin, which may be seconds after C# connects to the server.
            try
            {
                var client = _hubConnection.RpcClient;
                if (client != null)
                {
                    // State is fetched again here because remote strokes that arrived before the
                    // native drawing module was ready could not be applied then.
                    var state = await client.CallAsync<DrawingStateDto>(
                        "drawing.get_state", _currentRoomName!);
                    if (state != null)
                    {
                        await ApplyRemoteStateAsync(state);
                        _logger.LogInformation("[SyncBridge] Game started — applied initial state: {CompletedCount} completed, {InProgressCount} in-progress",
                            state.CompletedStrokes?.Length ?? 0, state.InProgressStrokes?.Length ?? 0);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "[SyncBridge] Game started — failed to apply initial state for room {RoomName}", _currentRoomName);
            }
        }
        else
        {
            _logger.LogError("[SyncBridge] Game started — failed to enable local stroke sync for room {RoomName}", _currentRoomName);
        }
    }

    /// <summary>
    /// Registers the GameStarted retry handler if not already registered.
    /// </summary>
    private void EnsureGameStartedHandler()
    {
        if (_gameStartedHandlerAttached)
            return;

        LeagueConnector.GameStarted += OnGameStarted;
        _gameStartedHandlerAttached = true;
    }

    /// <summary>
    /// Unregisters the game-started retry handler during sync teardown.
    /// </summary>
    private void RemoveGameStartedHandler()
    {
        if (!_gameStartedHandlerAttached)
            return;

        LeagueConnector.GameStarted -= OnGameStarted;
        _gameStartedHandlerAttached = false;
    }

    #endregion

    #region Local → Remote (Outgoing local strokes to server)

    private void OnLocalStrokeSyncEvent(object? sender, StrokeSyncEventArgs e)
    {
        if (_disposed)
            return;

        if (_currentRoomName == null)
            return;

        var client = _hubConnection.RpcClient;
        if (client == null)
            return;

        _logger.LogDebug("[SyncBridge] LocalStrokeSyncEvent: type={EventType} strokeId={StrokeId} points={PointCount}",
            e.EventType, e.StrokeId, e.Points?.Count ?? 0);

        // Track local strokes
        TrackLocalStroke(e.EventType, e.StrokeId);

        // Convert Farsight event args to our DTO
        var dto = new DrawingEventDto
        {
            RoomName = _currentRoomName,
            EventType = e.EventType.ToString().ToLower(),
            StrokeId = e.StrokeId,
            Color = e.Color != null ? $"#{e.Color.R:X2}{e.Color.G:X2}{e.Color.B:X2}{e.Color.A:X2}" : "",
            IsArea = e.IsArea,
            HasOutline = e.HasOutline,
            FillColor = e.FillColor != null ? $"#{e.FillColor.R:X2}{e.FillColor.G:X2}{e.FillColor.B:X2}{e.FillColor.A:X2}" : "",
            AnchorNetworkId = e.AnchorNetworkId,
            Width = e.Width ?? 10.0f,
            Layer = (int)(byte)(e.Layer ?? StrokeLayer.Drawing),
            VanishTime = e.VanishTime ?? 0f,
            TimeMode = (int)e.TimeMode.GetValueOrDefault(),
            PointGameTimes = e.PointGameTimes == null ? Array.Empty<float>() : e.PointGameTimes.ToArray(),
            StartTip = (int)e.StartTip.GetValueOrDefault(),
            EndTip = (int)e.EndTip.GetValueOrDefault(),
            LineStyle = (int)e.LineStyle.GetValueOrDefault(),
            Points = ConvertPoints(e.Points),
            Pressures = e.Pressures == null ? Array.Empty<float>() : e.Pressures.ToArray(),
        };

        // Fire-and-forget: send drawing event to server via RPC
        var sendArg = new SendEvent_Args { Evt = dto };
        var sendRequest = _serializerProvider.Serialize(sendArg);
        // The payload is copied to an array and the serializer buffer is released here, before the
        // asynchronous send starts.
        var sendPayload = sendRequest.ToArrayAndDispose();
        // The send is not awaited, so the game's event thread never waits on the network. Failures
        // surface only through the logged continuation.
        client.CallRawAsync("drawing.send_event", sendPayload)
            .ContinueWith(t =>
            {
                if (t.IsFaulted && t.Exception != null)
                {
                    _logger.LogError(t.Exception, "[SyncBridge] Failed to send drawing event to room {RoomName}: type={EventType} strokeId={StrokeId}",
                        _currentRoomName, dto.EventType, dto.StrokeId);
                }
                else if (!t.IsFaulted)
                {
                    _logger.LogDebug("[SyncBridge] Drawing event sent: type={EventType} strokeId={StrokeId}",
                        dto.EventType, dto.StrokeId);
                }
            }, TaskContinuationOptions.OnlyOnFaulted);
    }

    /// <summary>
    /// Handles local undo/redo/clear actions from the NativeAPI.
    /// Sends a drawing action event to the server so remote players
    /// see the stroke removal/restoration.
    /// </summary>
    private void OnLocalStrokeActionPerformed(object? sender, StrokeActionEventArgs e)
    {
        if (_disposed)
            return;

        if (_currentRoomName == null)
            return;

        // While a remote undo/redo/clear is being applied locally,
        // don't echo it back to the server
        if (_suppressActionEvents)
        {
            _logger.LogDebug("[SyncBridge] Suppressing local stroke action event (remote-originated)");
            return;
        }

        var client = _hubConnection.RpcClient;
        if (client == null)
            return;

        var eventType = e.ActionType switch
        {
            StrokeActionType.Undo => "undo",
            StrokeActionType.Redo => "redo",
            StrokeActionType.Clear => "clear",
            _ => "",
        };

        if (string.IsNullOrEmpty(eventType))
            return;

        _logger.LogInformation("[SyncBridge] Local stroke action: {Action} — sending to server", eventType);

        var dto = new DrawingEventDto
        {
            RoomName = _currentRoomName,
            EventType = eventType,
            StrokeId = "",
        };

        var sendArg = new SendEvent_Args { Evt = dto };
        var sendRequest = _serializerProvider.Serialize(sendArg);
        var sendPayload = sendRequest.ToArrayAndDispose();
        client.CallRawAsync("drawing.send_event", sendPayload)
            .ContinueWith(t =>
            {
                if (t.IsFaulted && t.Exception != null)
                {
                    _logger.LogError(t.Exception, "[SyncBridge] Failed to send stroke action to room {RoomName}: {Action}",
                        _currentRoomName, eventType);
                }
            }, TaskContinuationOptions.OnlyOnFaulted);
    }

    #endregion

    #region Remote → Local (Incoming remote events applied to local game)

    private void OnRemoteDrawingEvent(DrawingEventDto dto)
    {
        // Disposal barrier — RPC subscription may continue firing for a short window
        // after Dispose() begins teardown; drop these rather than writing to a disposed channel.
        if (_disposed)
            return;

        // Enqueue event to bounded channel — drops on overflow
        var channel = _remoteEventChannel;
        if (channel != null && !channel.Writer.TryWrite(dto))
        {
            _logger.LogWarning("[SyncBridge] Remote event channel full — dropping event: {EventType} stroke={StrokeId}",
                dto.EventType, dto.StrokeId);
        }
    }

    /// <summary>
    /// Sequential processor for remote events via bounded channel.
    /// Events are processed in FIFO order. On cancellation, completes any
    /// in-flight event before exiting.
    /// </summary>
    private async Task ProcessRemoteEventsAsync(CancellationToken ct)
    {
        try
        {
            await foreach (var dto in _remoteEventChannel!.Reader.ReadAllAsync(ct))
            {
                try
                {
                    await ProcessSingleRemoteEventAsync(dto);
                }
                catch (OperationCanceledException) when (ct.IsCancellationRequested)
                {
                    // Expected during shutdown — complete in-flight, exit loop
                    break;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "[SyncBridge] Unhandled error processing remote drawing event: {EventType} for stroke {StrokeId}",
                        dto.EventType, dto.StrokeId);
                    // Continue processing next event
                }
            }
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested)
        {
            // Expected during shutdown
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "[SyncBridge] ProcessRemoteEventsAsync terminated unexpectedly");
        }
    }

    /// <summary>
    /// Process a single remote drawing event. All actions (undo/redo/erase/clear)
    /// are handled inline — no channel or background thread for actions.
    ///
    /// Processing flow per event type:
    ///   - undo/redo/clear: apply locally via LeagueDrawingConnector, suppress local action echo
    ///   - erase: apply the remote erase locally
    ///   - stroke events (begin/points/end/cancel): skip if locally-originated (echo prevention),
    ///     otherwise convert DTO to native arg and apply via ApplyRemoteSyncEventAsync
    ///
    /// Concurrency: each event acquires _farsightLock before any Farsight call.
    /// </summary>
    private async Task ProcessSingleRemoteEventAsync(DrawingEventDto dto)
    {
        _logger.LogDebug("[SyncBridge] Remote drawing event received: type={EventType} strokeId={StrokeId} roomName={RoomName}",
            dto.EventType, dto.StrokeId, dto.RoomName);

        // Matching is case-insensitive. Anything not recognised as an action falls into the stroke
        // branch.
        var eventTypeLower = dto.EventType.ToLower();

        // All operations serialized through _farsightLock
        await _farsightLock.WaitAsync();
        try
        {
            // Handle undo/redo/clear actions inline — these must serialize with
            // stroke-apply operations so the C# side sees a consistent native state.
            switch (eventTypeLower)
            {
                case "undo":
                    _logger.LogInformation("[SyncBridge] Remote undo received — applying locally");
                    // The flag is raised only for the duration of the native call, so that
                    // OnLocalStrokeActionPerformed drops the action event the game raises for this
                    // remote undo instead of sending it back to the server. The finally block
                    // clears it even if the call throws.
                    _suppressActionEvents = true;
                    try { await LeagueDrawingConnector.UndoLastStrokeAsync(); }
                    finally { _suppressActionEvents = false; }
                    break;

                case "redo":
                    _logger.LogInformation("[SyncBridge] Remote redo received — applying locally");
                    _suppressActionEvents = true;
                    try { await LeagueDrawingConnector.RedoLastStrokeAsync(); }
                    finally { _suppressActionEvents = false; }
                    break;

                case "clear":
                    _logger.LogInformation("[SyncBridge] Remote clear received — applying locally");
                    _suppressActionEvents = true;
                    try { await LeagueDrawingConnector.ClearAllDrawingsAsync(); }
                    finally { _suppressActionEvents = false; }
                    break;

                case "erase":
                    _logger.LogInformation("[SyncBridge] Remote erase received for stroke {StrokeId} — applying locally", dto.StrokeId);
                    await LeagueDrawingConnector.EraseRemoteStrokeAsync(dto.StrokeId);
                    break;

                default:
                    // Skip stroke (begin/points/end/cancel) events for strokes we originated
                    if (_localStrokeIds.ContainsKey(dto.StrokeId))
                    {
                        _logger.LogDebug("[SyncBridge] Skipping remote event for locally-originated stroke {StrokeId}", dto.StrokeId);
                        break;
                    }

                    var args = new StrokeSyncEventArgs
                    {
                        EventType = ParseEventType(dto.EventType),
                        StrokeId = dto.StrokeId,
                        Color = ParseColorRGBA(dto.Color),
                        IsArea = dto.IsArea,
                        HasOutline = dto.HasOutline,
                        FillColor = ParseColorRGBA(dto.FillColor),
                        AnchorNetworkId = dto.AnchorNetworkId,
                        Width = dto.Width,
                        Layer = (StrokeLayer)(byte)dto.Layer,
                        StartTip = (StrokeTipStyle)(byte)dto.StartTip,
                        EndTip = (StrokeTipStyle)(byte)dto.EndTip,
                        LineStyle = (StrokeLineStyle)(byte)dto.LineStyle,
                        VanishTime = dto.VanishTime,
                        TimeMode = (StrokeTimeMode)(byte)dto.TimeMode,
                        PointGameTimes = dto.PointGameTimes,
                        Points = ConvertFromDtoPoints(dto.Points),
                        Pressures = NullIfEmpty(dto.Pressures),
                    };

                    var success = await LeagueDrawingConnector.ApplyRemoteSyncEventAsync(args);
                    if (!success)
                    {
                        _logger.LogWarning("[SyncBridge] Failed to apply remote sync event: {EventType} for stroke {StrokeId}",
                            dto.EventType, dto.StrokeId);
                    }
                    break;
            }
        }
        finally
        {
            _farsightLock.Release();
        }
    }

    /// <summary>
    /// Stop remote event processing task and complete the channel.
    /// </summary>
    private async Task StopRemoteEventProcessingAsync()
    {
        // Detaching here as well as in DisableSyncAsync ensures that no event can reach the
        // channel after it is completed below.
        if (_subscription != null)
        {
            _subscription.EventReceived -= OnRemoteDrawingEvent;
        }

        // Exchanging the channel to null first makes OnRemoteDrawingEvent skip the write from then
        // on, and completing the writer lets ReadAllAsync end once the queued events are drained.
        var channel = Interlocked.Exchange(ref _remoteEventChannel, null);
        channel?.Writer.TryComplete();

        var cts = Interlocked.Exchange(ref _remoteEventCts, null);
        var task = Interlocked.Exchange(ref _remoteEventTask, null);

        if (cts != null)
            await cts.CancelAsync();

        if (task != null)
        {
            try
            {
                await task;
            }
            catch (OperationCanceledException)
            {
                // Expected
            }
        }

        cts?.Dispose();
    }

    /// <summary>
    /// Track locally-originated stroke IDs. Called BEFORE the RPC send so that
    /// remote event processing sees the ID before the server could broadcast an echo.
    /// The ID is tracked from "begin" and released on "end" or "cancel".
    /// </summary>
    private void TrackLocalStroke(StrokeSyncEventType eventType, string strokeId)
    {
        if (string.IsNullOrEmpty(strokeId))
            return;

        switch (eventType)
        {
            case StrokeSyncEventType.Begin:
                // TryAdd makes a repeated Begin for the same ID a no-op. The dictionary value is
                // unused, and only key presence matters.
                _localStrokeIds.TryAdd(strokeId, 0);
                break;
            case StrokeSyncEventType.End:
            case StrokeSyncEventType.Cancel:
                // Points events leave the set unchanged. An ID whose End or Cancel never arrives
                // stays tracked until DisableSyncAsync or Dispose clears the set.
                _localStrokeIds.TryRemove(strokeId, out _);
                break;
        }
    }

    private async Task ApplyRemoteStateAsync(DrawingStateDto state)
    {
        // Convert the remote state DTO to native Farsight sync state
        var syncState = new StrokeSyncState
        {
            CompletedStrokes = state.CompletedStrokes.Select(s => new CompletedStrokeData
            {
                StrokeId = s.StrokeId,
                Color = ParseColor(s.Color),
                IsArea = s.IsArea,
                HasOutline = s.HasOutline,
                FillColor = ParseColorNullable(s.FillColor),
                AnchorNetworkId = s.AnchorNetworkId,
                Width = s.Width,
                Layer = (StrokeLayer)(byte)s.Layer,
                StartTip = (StrokeTipStyle)(byte)s.StartTip,
                EndTip = (StrokeTipStyle)(byte)s.EndTip,
                LineStyle = (StrokeLineStyle)(byte)s.LineStyle,
                VanishTime = s.VanishTime,
                TimeMode = (StrokeTimeMode)(byte)s.TimeMode,
                PointGameTimes = s.PointGameTimes,
                Points = ConvertFromDtoPoints(s.Points) ?? new List<Vector3>(),
                Pressures = NullIfEmpty(s.Pressures),
            }).ToList(),
            InProgressStrokes = state.InProgressStrokes.Select(s => new InProgressStrokeData
            {
                StrokeId = s.StrokeId,
                Color = ParseColor(s.Color),
                IsArea = s.IsArea,
                HasOutline = s.HasOutline,
                FillColor = ParseColorNullable(s.FillColor),
                AnchorNetworkId = s.AnchorNetworkId,
                Width = s.Width,
                Layer = (StrokeLayer)(byte)s.Layer,
                StartTip = (StrokeTipStyle)(byte)s.StartTip,
                EndTip = (StrokeTipStyle)(byte)s.EndTip,
                LineStyle = (StrokeLineStyle)(byte)s.LineStyle,
                VanishTime = s.VanishTime,
                TimeMode = (StrokeTimeMode)(byte)s.TimeMode,
                PointGameTimes = s.PointGameTimes,
                Points = ConvertFromDtoPoints(s.Points) ?? new List<Vector3>(),
                Pressures = NullIfEmpty(s.Pressures),
            }).ToList(),
        };

        // Serialize with _farsightLock
        await _farsightLock.WaitAsync();
        try
        {
            var success = await LeagueDrawingConnector.ApplySyncStateAsync(syncState);
            if (!success)
            {
                _logger.LogWarning("Failed to apply remote state");
            }
        }
        finally
        {
            _farsightLock.Release();
        }
    }

    #endregion

    #region Type Conversions

    private static Vector3Dto[] ConvertPoints(IReadOnlyList<Vector3> points)
    {
        if (points == null || points.Count == 0)
            return Array.Empty<Vector3Dto>();

        // The array is sized once from Count and filled by index.
        var dtoPoints = new Vector3Dto[points.Count];
        for (int i = 0; i < points.Count; i++)
            dtoPoints[i] = new Vector3Dto { X = points[i].X, Y = points[i].Y, Z = points[i].Z };

        return dtoPoints;
    }

    private static List<Vector3>? ConvertFromDtoPoints(Vector3Dto[] points)
    {
        if (points == null || points.Length == 0)
            return null;

        var result = new List<Vector3>(points.Length);
        foreach (var p in points)
            result.Add(new Vector3 { X = p.X, Y = p.Y, Z = p.Z });

        return result;
    }

    private static IReadOnlyList<float>? NullIfEmpty(float[]? values)
        => values != null && values.Length > 0 ? values : null;

    private static StrokeSyncEventType ParseEventType(string eventType) => eventType.ToLower() switch
    {
        "begin" => StrokeSyncEventType.Begin,
        "points" => StrokeSyncEventType.Points,
        "end" => StrokeSyncEventType.End,
        "cancel" => StrokeSyncEventType.Cancel,
        _ => StrokeSyncEventType.Cancel
    };

    private static ColorRGBA? ParseColorRGBA(string? colorStr)
    {
        if (string.IsNullOrEmpty(colorStr))
            return null;

        // Parse hex color format "#RRGGBBAA"
        if (colorStr.StartsWith('#') && colorStr.Length == 9)
        {
            // Convert.ToByte with base 16 throws FormatException for non-hex digits. For example,
            // "#GG000000" throws rather than returning null.
            var r = Convert.ToByte(colorStr.Substring(1, 2), 16);
            var g = Convert.ToByte(colorStr.Substring(3, 2), 16);
            var b = Convert.ToByte(colorStr.Substring(5, 2), 16);
            var a = Convert.ToByte(colorStr.Substring(7, 2), 16);

            return new ColorRGBA { R = r, G = g, B = b, A = a };
        }

        // Legacy format "#RRGGBB" — use full opacity
        if (colorStr.StartsWith('#') && colorStr.Length == 7)
        {
            var r = Convert.ToByte(colorStr.Substring(1, 2), 16);
            var g = Convert.ToByte(colorStr.Substring(3, 2), 16);
            var b = Convert.ToByte(colorStr.Substring(5, 2), 16);
            // Default to opaque (255) if no alpha channel
            return new ColorRGBA { R = r, G = g, B = b, A = 255 };
        }

        // Any other length or a missing '#' yields null, meaning no color.
        return null;
    }

    private static Color? ParseColorNullable(string? colorStr)
        => !string.IsNullOrEmpty(colorStr) ? ParseColor(colorStr) : null;

    private static Color ParseColor(string colorStr)
    {
        if (string.IsNullOrEmpty(colorStr))
            return Color.White;

        // Parse hex color format "#RRGGBBAA" (with alpha) or "#RRGGBB" (without)
        if (colorStr.StartsWith('#') && colorStr.Length == 9)
        {
            var r = Convert.ToByte(colorStr.Substring(1, 2), 16);
            var g = Convert.ToByte(colorStr.Substring(3, 2), 16);
            var b = Convert.ToByte(colorStr.Substring(5, 2), 16);
            var a = Convert.ToByte(colorStr.Substring(7, 2), 16);
            // FromArgb takes alpha first. For example, "#FF000080" becomes alpha 128 with red 255,
            // green 0 and blue 0.
            return Color.FromArgb(a, r, g, b);
        }

        if (colorStr.StartsWith('#') && colorStr.Length == 7)
        {
            var r = Convert.ToByte(colorStr.Substring(1, 2), 16);
            var g = Convert.ToByte(colorStr.Substring(3, 2), 16);
            var b = Convert.ToByte(colorStr.Substring(5, 2), 16);
            // The three-argument overload sets full opacity, so "#00FF00" becomes opaque green.
            return Color.FromArgb(r, g, b);
        }

        // Unrecognised formats fall back to white rather than null, unlike ParseColorRGBA.
        return Color.White;
    }

    #endregion

    #region IDisposable

    public void Dispose()
    {
        // CAS ensures the Dispose body runs exactly once even under concurrent calls.
        // Falls through as a no-op on the loser thread so the caller still returns normally.
        if (Interlocked.Exchange(ref _disposeClaimed, 1) != 0)
            return;

        // Disposal barrier: set before teardown so handlers firing mid-dispose drop their event.
        _disposed = true;

        RemoveGameStartedHandler();

        LeagueDrawingConnector.LocalStrokeSyncEvent -= OnLocalStrokeSyncEvent;
        LeagueDrawingConnector.StrokeActionPerformed -= OnLocalStrokeActionPerformed;

        // Swap out subscription first so any handler still firing sees null and skips.
        var subscription = Interlocked.Exchange(ref _subscription, null);
        if (subscription != null)
        {
            subscription.EventReceived -= OnRemoteDrawingEvent;
            // The dispose task is not awaited, so Dispose stays synchronous and returns without
            // waiting for the server-side unsubscribe.
            subscription.DisposeAsync().AsTask();
        }

        var channel = Interlocked.Exchange(ref _remoteEventChannel, null);
        channel?.Writer.TryComplete();

        var cts = Interlocked.Exchange(ref _remoteEventCts, null);
        var task = Interlocked.Exchange(ref _remoteEventTask, null);

        cts?.Cancel();

        // Stop processing task before disposing semaphore
        var taskStopped = true;
        if (task != null)
        {
            try
            {
                // This is a blocking wait of at most 2 seconds. The semaphore is disposed below
                // only if the processor is confirmed stopped within that time.
                taskStopped = task.Wait(TimeSpan.FromSeconds(2));
                if (!taskStopped)
                    _logger.LogWarning("[SyncBridge] Remote event task did not complete within timeout during dispose");
            }
            catch (OperationCanceledException) { }
            catch (AggregateException ex) when (ex.InnerException is OperationCanceledException) { }
        }
        cts?.Dispose();

        // Only dispose the semaphore if the remote event task is confirmed
        // stopped. Disposing a semaphore that the task might still be using
        // (WaitAsync / Release) is a use-after-dispose race. If the task
        // timed out, leave the semaphore alive and let it be GC'd naturally —
        // the alternative is ObjectDisposedException in the task continuation.
        if (taskStopped)
        {
            _farsightLock.Dispose();
        }

        if (_reconnectHandlerAttached)
        {
            // This is the only place that detaches RoomRejoined.
            _roomCoordinator.RoomRejoined -= OnRoomRejoinedAsync;
            _reconnectHandlerAttached = false;
        }

        _currentRoomName = null;
        _syncEnabled = false;
        _localStrokeIds.Clear();

        // No finalizer is declared in this type, so the call only affects derived types that add
        // one.
        GC.SuppressFinalize(this);
    }

    #endregion
}
