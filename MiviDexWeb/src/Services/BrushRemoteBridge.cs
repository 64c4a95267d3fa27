/*
 * Connects a local brush tool to a remote room over the hub's RPC client. While a session is
 * active, incoming brush commands are subscribed for the room and queued in a bounded channel. A
 * background task takes them from the channel, runs them through the executor and schedules a
 * state publish after each one. Publishes are debounced by a one-shot timer and run one at a time
 * under a publish gate, and a publish is skipped when the serialized state matches the last one
 * sent. Session start, stop and room-rejoin handling share a separate gate, and a stop halts
 * command processing before it clears the server state.
 */
using MiviDex.Common.Config;
using MiviDex.Rpc;
using MiviDex.Rpc.Client;
using MiviDex.Rpc.Contracts;
using MiviDex.Rpc.Contracts.Generated;
using MiviDex.Web.Dtos;
using MiviDex.Web.Rpc;
using Farsight;
using Farsight.Auth;
using NordeTecIPC.LeagueBroadcast.Commands;
using Microsoft.Extensions.Hosting;

namespace MiviDex.Web.Services;

/// <summary>
/// Registered as a hosted service. StartAsync only wires up change events, and a remote session
/// exists only between StartSessionAsync and StopSessionAsync.
/// </summary>
public class BrushRemoteBridge : IHostedService, ICasterSessionController, IDisposable
{
    /// <summary>
    /// Quiet window for SchedulePublish: calls at 0, 100 and 200 ms restart the timer each time and
    /// produce a single publish at about 450 ms.
    /// </summary>
    private static readonly TimeSpan PublishDebounce = TimeSpan.FromMilliseconds(250);

    private readonly ILogger<BrushRemoteBridge> _logger;
    private readonly HubConnectionService _hubConnection;
    private readonly RoomSessionCoordinator _roomCoordinator;
    private readonly IRpcSerializerProvider _serializerProvider;
    private readonly BrushCommandExecutor _executor;
    private readonly IFeatureProvider _featureProvider;
    private readonly BrushPresetsConfig _presetsConfig;
    private readonly TelestratorConfig _telestratorConfig;
    /// <summary>
    /// Serializes StartSessionAsync, StopSessionAsync and OnRoomRejoinedAsync. It is not reentrant,
    /// so code that already holds it must call StopSessionCoreAsync and not StopSessionAsync.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);
    /// <summary>
    /// Guards creation, rescheduling and disposal of _publishTimer so Change is never called on a
    /// timer that Dispose has already released.
    /// </summary>
    private readonly object _lock = new();
    /// <summary>
    /// Allows only one publish or clear call in flight. StopSessionCoreAsync takes it too, so a
    /// clear cannot overlap a publish.
    /// </summary>
    private readonly SemaphoreSlim _publishGate = new(1, 1);
    private RpcClientSubscription<BrushCommandDto>? _commandSubscription;
    private System.Threading.Channels.Channel<BrushCommandDto>? _commandChannel;
    private CancellationTokenSource? _commandCts;
    private Task? _commandTask;
    private Timer? _publishTimer;
    private string? _roomName;
    /// <summary>
    /// Reset to 0 when a session starts and incremented only when a state is actually sent, so the
    /// first publish of a session carries revision 1.
    /// </summary>
    private long _revision;
    /// <summary>
    /// Serialized state from the last successful publish, taken before Revision is set, so two
    /// builds with the same content compare equal.
    /// </summary>
    private byte[]? _lastPublishedPayload;
    /// <summary>
    /// Greater than zero while BuildBrushStateAsync is reading executor properties. Any
    /// stroke-property event raised during that read is ignored, so it does not schedule another
    /// publish.
    /// </summary>
    private int _readingProperties;
    private bool _handlersAttached;
    /// <summary>
    /// Volatile because it is read without a lock by timer callbacks, event handlers and the
    /// subscription reader.
    /// </summary>
    private volatile bool _disposed;

    public BrushRemoteBridge(
        ILogger<BrushRemoteBridge> logger,
        HubConnectionService hubConnection,
        RoomSessionCoordinator roomCoordinator,
        IRpcSerializerProvider serializerProvider,
        BrushCommandExecutor executor,
        IFeatureProvider featureProvider,
        BrushPresetsConfig presetsConfig,
        TelestratorConfig telestratorConfig)
    {
        _logger = logger;
        _hubConnection = hubConnection;
        _roomCoordinator = roomCoordinator;
        _serializerProvider = serializerProvider;
        _executor = executor;
        _featureProvider = featureProvider;
        _presetsConfig = presetsConfig;
        _telestratorConfig = telestratorConfig;
    }

    /// <summary>
    /// Prefers the URL derived from the champion alias and falls back to the target's own image URL
    /// when that result is null or empty.
    /// </summary>
    private static string? ChampionIconUrl(DrawingAnchorTargetDto target)
    {
        var remoteUrl = DrawingAnchorTargetDto.RemoteChampionIconUrl(target.ChampionAlias);
        return string.IsNullOrEmpty(remoteUrl) ? target.ChampionImageUrl : remoteUrl;
    }

    /// <summary>
    /// A session counts as active as soon as _roomName is set, which StartSessionAsync does before
    /// subscribing, so this reads true during setup.
    /// </summary>
    public bool IsSessionActive => _roomName != null;
    public string? CurrentRoomName => _roomName;

    public NordeTecIPC.LeagueBroadcast.Commands.Feature RequiredFeature
        => NordeTecIPC.LeagueBroadcast.Commands.Feature.Strokes_Remote;

    public Task StartAsync(CancellationToken cancellationToken)
    {
        AttachHandlers();
        return Task.CompletedTask;
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        // Mark disposed so any in-flight or scheduled publish short-circuits
        // before the host calls Dispose().
        _disposed = true;

        DetachHandlers();
        await StopSessionAsync();
    }

    /// <summary>
    /// Returns true when a session is already active and when setup succeeds. Returns false when
    /// the feature is missing, there is no RPC client, or setup throws.
    /// </summary>
    public async Task<bool> StartSessionAsync(string roomName)
    {
        await _gate.WaitAsync();
        try
        {
            // Only checks whether any room is set, so a call for a different room name also
            // returns true and keeps the current room.
            if (_roomName != null)
            {
                _logger.LogWarning(
                    "[BrushBridge] Session already active for room {RoomName}", _roomName);
                return true;
            }

            if (!_featureProvider.HasFeature(RequiredFeature))
            {
                _logger.LogWarning(
                    "[BrushBridge] Cannot start session: Strokes_Remote not active");
                return false;
            }

            var client = _hubConnection.RpcClient;
            if (client == null)
            {
                _logger.LogWarning(
                    "[BrushBridge] Cannot start session: not connected to server");
                return false;
            }

            // Set before subscribing because PublishBrushStateAsync needs it, and because
            // StopSessionCoreAsync does nothing when it is null, which would skip the failure
            // cleanup.
            _roomName = roomName;
            _revision = 0;
            _lastPublishedPayload = null;

            // Any failure here takes the same cleanup path as StopSessionAsync, so
            // _roomName is not left set.
            try
            {
                // Subscribe to incoming brush commands.
                var commandSubscription = await client.SubscribeAsync<BrushCommandDto>(
                    "brush.subscribe_brush_commands",
                    roomName);
                _commandSubscription = commandSubscription;

                // Decouple WebSocket reading from command execution. SubscribeAsync's
                // WebSocket reader delivers events into a channel; we drain it on a
                // dedicated task so long-running command handling can't stall the reader.
                var commandChannel = System.Threading.Channels.Channel.CreateBounded<BrushCommandDto>(
                    new System.Threading.Channels.BoundedChannelOptions(256)
                    {
                        FullMode = System.Threading.Channels.BoundedChannelFullMode.DropWrite
                    });
                _commandChannel = commandChannel;
                _commandCts = new CancellationTokenSource();
                // Started without awaiting. The task lives until the writer is completed or the
                // token is cancelled, and StopSessionCoreAsync awaits it.
                _commandTask = ProcessCommandsAsync(commandChannel, _commandCts.Token);

                // Attached only after the channel and processor exist, so the first event already
                // finds a channel to write into.
                commandSubscription.EventReceived += OnRemoteCommand;

                // Publish initial state.
                await PublishBrushStateAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex,
                    "[BrushBridge] Failed to start brush session for room {RoomName}", roomName);
                // Calls the core method directly because _gate is already held here;
                // StopSessionAsync would wait on the same semaphore forever.
                await StopSessionCoreAsync();
                return false;
            }

            _logger.LogInformation(
                "[BrushBridge] Remote brush session STARTED for room {RoomName}", roomName);
            return true;
        }
        finally
        {
            _gate.Release();
        }
    }

    public async Task StopSessionAsync()
    {
        await _gate.WaitAsync();
        try
        {
            await StopSessionCoreAsync();
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// Assumes the caller holds _gate. The order is: clear the room name, unsubscribe, stop command
    /// processing, then clear the server state under the publish gate.
    /// </summary>
    private async Task StopSessionCoreAsync()
    {
        var roomName = _roomName;
        if (roomName == null) return;

        // Once this is null, SchedulePublish returns early and PublishBrushStateAsync bails at its
        // first check or at its recheck under the publish gate.
        _roomName = null;
        _lastPublishedPayload = null;

        // Unsubscribe
        var sub = Interlocked.Exchange(ref _commandSubscription, null);
        if (sub != null)
        {
            sub.EventReceived -= OnRemoteCommand;
            try
            {
                // Waits at most one second for unsubscribe; on timeout the dispose keeps running
                // unobserved and the stop proceeds.
                using var disposeCts = new CancellationTokenSource(TimeSpan.FromSeconds(1));
                await sub.DisposeAsync().AsTask().WaitAsync(disposeCts.Token);
            }
            catch (Exception ex) when (ex is TimeoutException or OperationCanceledException)
            {
            }
        }

        // Tear down the command-processing task before clearing server state, so we
        // don't have a late command land after the clear and re-publish stale state.
        var channel = Interlocked.Exchange(ref _commandChannel, null);
        // Completing the writer makes later TryWrite calls fail. The cancellation below then ends
        // the read loop even if commands are still queued.
        channel?.Writer.TryComplete();

        var commandCts = Interlocked.Exchange(ref _commandCts, null);
        if (commandCts != null)
        {
            await commandCts.CancelAsync();
            commandCts.Dispose();
        }

        var commandTask = Interlocked.Exchange(ref _commandTask, null);
        if (commandTask != null)
        {
            // Awaiting the task means a command that is already executing has finished or been
            // cancelled before the clear is sent.
            try { await commandTask; }
            catch (OperationCanceledException) { }
        }

        // Clear server state. The publish gate is held so an in-flight publish finishes before
        // the clear is sent and none can follow it.
        await _publishGate.WaitAsync();
        try
        {
            // Without a connected client the clear is skipped, and a failed clear is only logged,
            // so a stop always completes locally.
            var client = _hubConnection.RpcClient;
            if (client != null)
            {
                await client.CallAsync(
                    "brush.clear_brush_state",
                    roomName);
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex,
                "[BrushBridge] Failed to clear brush state for room {RoomName}", roomName);
        }
        finally
        {
            _publishGate.Release();
        }

        _logger.LogInformation(
            "[BrushBridge] Remote brush session STOPPED (was room {RoomName})", roomName);
    }

    /// <summary>
    /// Called by every change handler and after each remote command. The timer is created once, on
    /// first use, and reused.
    /// </summary>
    public void SchedulePublish()
    {
        // Unlocked pre-check as a cheap early exit. _disposed is checked again under the lock
        // because Dispose releases the timer inside the same lock.
        if (_disposed || _roomName == null)
            return;

        lock (_lock)
        {
            if (_disposed)
                return;
            if (_publishTimer == null)
            {
                _publishTimer = new Timer(_ =>
                {
                    // Fire-and-forget: failures inside the gated part of PublishBrushStateAsync
                    // are caught and logged there.
                    _ = PublishBrushStateAsync();
                }, null, Timeout.Infinite, Timeout.Infinite);
            }
            // An infinite period makes the timer one-shot, and each call pushes the due time back
            // by the full debounce.
            _publishTimer.Change(PublishDebounce, Timeout.InfiniteTimeSpan);
        }
    }

    private void AttachHandlers()
    {
        // Repeated StartAsync calls do not subscribe the handlers twice.
        if (_handlersAttached) return;
        _handlersAttached = true;

        _roomCoordinator.RoomRejoined += OnRoomRejoinedAsync;
        _presetsConfig.PresetsChanged += OnPresetsChanged;
        _telestratorConfig.ConfigChanged += OnTelestratorConfigChanged;

        // Farsight-side state changes trigger a publish so remote clients see the
        // updated state.
        LeagueDrawingConnector.StrokePropertiesChanged += OnStrokePropertiesChanged;
        LeagueConnector.GameStarted += OnGameConnectionChanged;
        LeagueConnector.GameEnded += OnGameConnectionChanged;
    }

    /// <summary>
    /// Called from both StopAsync and Dispose; the flag makes the second call a no-op.
    /// </summary>
    private void DetachHandlers()
    {
        if (!_handlersAttached) return;
        _handlersAttached = false;

        _roomCoordinator.RoomRejoined -= OnRoomRejoinedAsync;
        _presetsConfig.PresetsChanged -= OnPresetsChanged;
        _telestratorConfig.ConfigChanged -= OnTelestratorConfigChanged;
        LeagueDrawingConnector.StrokePropertiesChanged -= OnStrokePropertiesChanged;
        LeagueConnector.GameStarted -= OnGameConnectionChanged;
        LeagueConnector.GameEnded -= OnGameConnectionChanged;
    }

    private void OnPresetsChanged(object? sender, BrushPresetsChangedEventArgs e)
        => SchedulePublish();

    private void OnGameConnectionChanged(object? sender, EventArgs e)
        => SchedulePublish();

    private void OnTelestratorConfigChanged(object? sender, TelestratorConfigChangedEventArgs e)
        => SchedulePublish();

    private void OnStrokePropertiesChanged(object? sender, PartialStrokeProperties e)
    {
        if (Volatile.Read(ref _readingProperties) > 0)
            return;
        SchedulePublish();
    }

    /// <summary>
    /// Acts only when a session is active for the same room. The new subscription is made before
    /// the old one is dropped, so if subscribing throws, the old subscription stays in place and
    /// the error is logged.
    /// </summary>
    private async Task OnRoomRejoinedAsync(string roomName)
    {
        if (_disposed)
            return;

        await _gate.WaitAsync();
        try
        {
            if (_roomName == null || _roomName != roomName)
                return;

            var client = _hubConnection.RpcClient;
            if (client == null)
                return;

            _logger.LogInformation(
                "[BrushBridge] Room rejoined — re-subscribing commands for room {RoomName}", _roomName);

            // Keep the current subscription in place until the replacement is live,
            // then dispose it with a bounded wait.
            var old = _commandSubscription;

            var sub = await client.SubscribeAsync<BrushCommandDto>(
                "brush.subscribe_brush_commands",
                _roomName);
            // Assigned before the old subscription is disposed, so a later StopSessionCoreAsync
            // tears down the new one.
            _commandSubscription = sub;
            sub.EventReceived += OnRemoteCommand;

            if (old != null)
            {
                old.EventReceived -= OnRemoteCommand;
                try
                {
                    using var disposeCts = new CancellationTokenSource(TimeSpan.FromSeconds(1));
                    await old.DisposeAsync().AsTask().WaitAsync(disposeCts.Token);
                }
                catch (Exception)
                {
                }
            }

            // Re-publish unconditionally: clearing the fingerprint forces the next build to publish.
            _lastPublishedPayload = null;
            await PublishBrushStateAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex,
                "[BrushBridge] Failed to re-establish brush session after rejoin for room {RoomName}",
                roomName);
        }
        finally
        {
            _gate.Release();
        }
    }

    private void OnRemoteCommand(BrushCommandDto cmd)
    {
        if (_disposed)
            return;

        // Do NOT run the command here. The subscription's WebSocket reader also services
        // the connection's heartbeat; long-running commands would stall it.
        //
        // Hand off to a dedicated processor task; the reader exits quickly and the
        // socket continues to be serviced.
        var channel = _commandChannel;
        // A null channel means no session, or a stop has already taken it, and the command is
        // silently ignored. A failed write is logged as a dropped command.
        if (channel != null && !channel.Writer.TryWrite(cmd))
        {
            _logger.LogWarning(
                "[BrushBridge] Command channel full — dropping {CommandType} from {Sender}",
                cmd.CommandType, cmd.SenderName);
        }
    }

    /// <summary>
    /// Runs one command at a time in arrival order. A publish is scheduled after each command,
    /// whether or not the executor accepted it.
    /// </summary>
    private async Task ProcessCommandsAsync(
        System.Threading.Channels.Channel<BrushCommandDto> channel,
        CancellationToken ct)
    {
        try
        {
            await foreach (var cmd in channel.Reader.ReadAllAsync(ct))
            {
                try
                {
                    var result = await _executor.ExecuteAsync(cmd);
                    if (!result.Ok)
                    {
                        _logger.LogWarning(
                            "[BrushBridge] Remote command rejected: {Error} (type={CommandType} from {Sender})",
                            result.Error, cmd.CommandType, cmd.SenderName);
                    }
                    SchedulePublish();
                }
                catch (OperationCanceledException) when (ct.IsCancellationRequested)
                {
                    return;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex,
                        "[BrushBridge] Unhandled error applying remote command {CommandType}",
                        cmd.CommandType);
                }
            }
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested)
        {
            // normal shutdown path
        }
    }

    /// <summary>
    /// The room name is captured once and checked again under the publish gate, so a stop that ran
    /// while this call was waiting makes it return without sending.
    /// </summary>
    private async Task PublishBrushStateAsync()
    {
        var roomName = _roomName;
        if (_disposed || roomName == null) return;

        var client = _hubConnection.RpcClient;
        if (client == null) return;

        await _publishGate.WaitAsync();
        try
        {
            if (_roomName != roomName) return;

            var state = await BuildBrushStateAsync(roomName);

            // Serialized before Revision is assigned, so the revision counter alone never makes
            // two otherwise identical states differ.
            var fingerprint = _serializerProvider.Serialize(new PublishBrushState_Args { State = state }).ToArrayAndDispose();
            var lastPublished = _lastPublishedPayload;
            if (lastPublished != null && fingerprint.AsSpan().SequenceEqual(lastPublished))
                return;

            // Only changed states reach this point. For example, the first send is revision 1, an
            // unchanged rebuild is skipped, and the next real change is revision 2.
            state.Revision = Interlocked.Increment(ref _revision);
            var payload = _serializerProvider.Serialize(new PublishBrushState_Args { State = state }).ToArrayAndDispose();

            await client.CallRawAsync(
                "brush.publish_brush_state",
                payload);

            // Recorded only after the call succeeds, so a failed send is retried by the next
            // publish; the failed attempt still consumes a revision number.
            _lastPublishedPayload = fingerprint;
            _logger.LogDebug(
                "[BrushBridge] Published brush state rev={Revision} for room {RoomName}",
                state.Revision, roomName);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex,
                "[BrushBridge] Failed to publish brush state for room {RoomName}", roomName);
        }
        finally
        {
            _publishGate.Release();
        }
    }

    /// <summary>
    /// The counter is raised across the await and lowered in finally, so it returns to its previous
    /// value even if the read throws.
    /// </summary>
    internal async Task<BrushStateDto> BuildBrushStateAsync(string roomName)
    {
        Interlocked.Increment(ref _readingProperties);
        DrawingPropertiesDto current;
        try
        {
            current = await _executor.GetPropertiesAsync();
        }
        finally
        {
            Interlocked.Decrement(ref _readingProperties);
        }

        // Combines the properties snapshot with tool, fill color, outline and line style, which
        // are read directly from the executor.
        var state = new BrushStateDto
        {
            RoomName = roomName,
            SessionActive = true,
            Active = current.Active,
            Tool = _executor.Tool,
            Color = current.Color,
            FillColor = _executor.FillColor,
            HasOutline = _executor.HasOutline,
            Width = current.Width,
            Layer = current.Layer,
            StartTip = current.StartTip,
            EndTip = current.EndTip,
            LineStyle = _executor.LineStyle,
            VanishTime = current.VanishTime,
            TimeMode = current.TimeMode,
            AnchorMode = current.AnchorMode,
            SelectedAnchorNetworkId = current.SelectedAnchorNetworkId,
            CameraLockNetworkId = current.CameraLockNetworkId,
            AnchorTargets = current.AnchorTargets
                .Select(target => new BrushAnchorTargetDto
                {
                    NetworkId = target.NetworkId,
                    Team = target.Team,
                    Slot = target.Slot,
                    DisplayName = target.DisplayName,
                    ChampionName = target.ChampionName,
                    ChampionImageUrl = ChampionIconUrl(target),
                    IsAlive = target.IsAlive,
                })
                .ToArray(),
        };

        var presets = new List<BrushPresetDto>();
        // Presets are sent in configuration order, each converted by DrawingConfigRpcImpl.ToDto.
        presets.AddRange(_presetsConfig.Presets.Select(DrawingConfigRpcImpl.ToDto));
        state.Presets = presets;

        // Encoded as 1 when the drawing connector reports a connection and 2 otherwise.
        state.GameConnected = LeagueDrawingConnector.IsConnected ? 1 : 2;

        return state;
    }

    /// <summary>
    /// Synchronous teardown: it cancels the command processor without awaiting it. The remote clear
    /// happens only through StopSessionCoreAsync.
    /// </summary>
    public void Dispose()
    {
        _disposed = true;
        DetachHandlers();

        lock (_lock)
        {
            _publishTimer?.Dispose();
            _publishTimer = null;
        }

        var channel = Interlocked.Exchange(ref _commandChannel, null);
        channel?.Writer.TryComplete();
        var commandCts = Interlocked.Exchange(ref _commandCts, null);
        if (commandCts != null)
        {
            commandCts.Cancel();
            commandCts.Dispose();
        }

        GC.SuppressFinalize(this);
    }
}
