using System.Collections.Concurrent;
using System.Threading.Channels;
using MiviDex.Common.Hotkey;
using MiviDex.GameLib.Ingame.State.Serialization;
using MiviDex.GameLib.PostGame;
using MiviDex.Rpc;
using MiviDex.Rpc.Client;
using MiviDex.Rpc.Contracts;
using MiviDex.Rpc.Contracts.Generated;
using Farsight.Auth;
using NordeTecIPC.LeagueBroadcast.Commands;
using Microsoft.Extensions.Hosting;

namespace MiviDex.Web.Services;

/// <summary>
/// Joins the local caster panel to a remote caster session: builds the caster panel state from the
/// caster-mode config and the live overlay state, hands it to local panel subscribers, publishes it
/// (once for the general remote visibility and once per access profile) to the server room, and
/// runs the remote casters' commands through <see cref="CasterCommandExecutor"/>.
/// </summary>
public class CasterRemoteBridge : IHostedService, ICasterSessionController, IDisposable
{
    /// <summary>
    /// Quiet period after the last change before a publish runs.
    /// </summary>
    private static readonly TimeSpan PublishDebounce = TimeSpan.FromMilliseconds(250);

    private readonly ILogger<CasterRemoteBridge> _logger;
    private readonly HubConnectionService _hubConnection;
    private readonly IRpcSerializerProvider _serializerProvider;
    private readonly CasterCommandExecutor _executor;
    private readonly IFeatureProvider _featureProvider;
    private readonly CastermodeConfig _config;
    private readonly CasterPageStateTracker _pageTracker;
    private readonly IngameSerializationManager _serializationManager;
    private readonly PostGameActiveViewService _postGameActiveView;
    /// <summary>
    /// _gate serializes session start and stop. _publishGate serializes publishes, so revisions go
    /// out in increasing order.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);
    private readonly SemaphoreSlim _publishGate = new(1, 1);
    /// <summary>
    /// Guards creation, rescheduling and disposal of the publish timer.
    /// </summary>
    private readonly object _lock = new();
    private readonly ConcurrentDictionary<Guid, Channel<CasterPanelStateDto>> _localSubscribers = new();
    private RpcClientSubscription<CasterCommandDto>? _commandSubscription;
    private Channel<CasterCommandDto>? _commandChannel;
    private CancellationTokenSource? _commandCts;
    private Task? _commandTask;
    private Timer? _publishTimer;
    private string? _roomName;
    private long _revision;
    /// <summary>
    /// Read from timer callbacks and subscription events without a lock.
    /// </summary>
    private volatile bool _disposed;

    public CasterRemoteBridge(
        ILogger<CasterRemoteBridge> logger,
        HubConnectionService hubConnection,
        IRpcSerializerProvider serializerProvider,
        CasterCommandExecutor executor,
        IFeatureProvider featureProvider,
        CastermodeConfig config,
        CasterPageStateTracker pageTracker,
        IngameSerializationManager serializationManager,
        PostGameActiveViewService postGameActiveView)
    {
        _logger = logger;
        _hubConnection = hubConnection;
        _serializerProvider = serializerProvider;
        _executor = executor;
        _featureProvider = featureProvider;
        _config = config;
        _pageTracker = pageTracker;
        _serializationManager = serializationManager;
        _postGameActiveView = postGameActiveView;
    }

    public bool IsSessionActive => _roomName != null;
    public string? CurrentRoomName => _roomName;

    /// <summary>
    /// Remote caster access is a Pro feature, the same one CasterRemoteRpcImpl checks.
    /// </summary>
    public Feature RequiredFeature => Feature.OBS;

    public Task StartAsync(CancellationToken cancellationToken)
    {
        HotkeyEventBus.CasterPageSwitchEvent += OnPageSwitched;
        return Task.CompletedTask;
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        // Set before stopping, so the SchedulePublish at the end of teardown and any late remote
        // command are ignored.
        _disposed = true;
        HotkeyEventBus.CasterPageSwitchEvent -= OnPageSwitched;
        await StopSessionAsync();
    }

    /// <summary>
    /// The page id is not used; any page switch only triggers a republish.
    /// </summary>
    private void OnPageSwitched(string pageId) => SchedulePublish();

    public async Task<bool> StartSessionAsync(string roomName)
    {
        await _gate.WaitAsync();
        try
        {
            // A second start while a session runs returns true and keeps the existing room, even
            // for a different roomName.
            if (_roomName != null)
            {
                return true;
            }

            if (!_featureProvider.HasFeature(RequiredFeature))
            {
                _logger.LogWarning("[CasterBridge] Cannot start session: remote caster feature not active");
                return false;
            }

            var client = _hubConnection.RpcClient;
            if (client == null)
            {
                _logger.LogWarning("[CasterBridge] Cannot start session: not connected to server");
                return false;
            }

            // The room is set before subscribing so the failure path's StopSessionCoreAsync, which
            // returns early when no room is set, still tears down whatever was created.
            _roomName = roomName;
            // Revisions restart per session; the first publish sends revision 1.
            _revision = 0;
            try
            {
                var subscription = await client.SubscribeAsync<CasterCommandDto>("caster.subscribe_commands", roomName);
                _commandSubscription = subscription;
                // Once 256 commands are waiting, further ones are discarded instead of blocking
                // the subscription's event callback.
                var channel = Channel.CreateBounded<CasterCommandDto>(new BoundedChannelOptions(256)
                {
                    FullMode = BoundedChannelFullMode.DropWrite
                });
                _commandChannel = channel;
                _commandCts = new CancellationTokenSource();
                // The channel and its reader exist before the handler is attached, so every
                // command the handler sees has a queue to go to.
                _commandTask = ProcessCommandsAsync(channel, _commandCts.Token);
                subscription.EventReceived += OnRemoteCommand;

                // Sends the room its state at once. Publish failures are logged inside
                // PublishAsync and do not fail the start.
                await PublishAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "[CasterBridge] Failed to start caster session for room {RoomName}", roomName);
                await StopSessionCoreAsync();
                return false;
            }

            _logger.LogInformation("[CasterBridge] Remote caster session STARTED for room {RoomName}", roomName);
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
    /// Callers must hold _gate.
    /// </summary>
    private async Task StopSessionCoreAsync()
    {
        var roomName = _roomName;
        if (roomName == null) return;
        // The room is cleared first, so IsSessionActive and concurrent publishes already see no
        // session during teardown.
        _roomName = null;

        var subscription = Interlocked.Exchange(ref _commandSubscription, null);
        if (subscription != null)
        {
            // Unhooked before disposing, so no command lands in a channel that is being completed.
            subscription.EventReceived -= OnRemoteCommand;
            try
            {
                // Disposal gets at most one second; on timeout teardown carries on without it.
                await subscription.DisposeAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(1));
            }
            catch (Exception ex) when (ex is TimeoutException or OperationCanceledException)
            {
            }
        }

        // Completing the writer and cancelling the token both end the processor loop. Awaiting it
        // below means no command runs after stop returns.
        Interlocked.Exchange(ref _commandChannel, null)?.Writer.TryComplete();
        var commandCts = Interlocked.Exchange(ref _commandCts, null);
        if (commandCts != null)
        {
            await commandCts.CancelAsync();
            commandCts.Dispose();
        }

        var commandTask = Interlocked.Exchange(ref _commandTask, null);
        if (commandTask != null)
        {
            try { await commandTask; }
            catch (OperationCanceledException) { }
        }

        try
        {
            var client = _hubConnection.RpcClient;
            if (client != null)
            {
                // Failure to clear the server-side state is only logged; the local session is
                // already stopped.
                await client.CallAsync("caster.clear_panel_state", roomName);
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "[CasterBridge] Failed to clear panel state for room {RoomName}", roomName);
        }

        _logger.LogInformation("[CasterBridge] Remote caster session STOPPED (was room {RoomName})", roomName);
        // Tells local subscribers the session ended. The room is null now, so nothing is sent
        // remotely.
        SchedulePublish();
    }

    /// <summary>
    /// Publishes the panel state 250 ms after the last of a burst of changes, to local panel
    /// subscribers and, during a session, to the room.
    /// </summary>
    public void SchedulePublish()
    {
        if (_disposed) return;

        lock (_lock)
        {
            // Checked again under the lock because Dispose may have run since the first check.
            if (_disposed) return;
            // The timer is created once, disabled. Each call restarts the countdown, so calls at
            // 0, 100 and 200 ms give a single publish at 450 ms.
            _publishTimer ??= new Timer(_ => _ = PublishAsync(), null, Timeout.Infinite, Timeout.Infinite);
            _publishTimer.Change(PublishDebounce, Timeout.InfiniteTimeSpan);
        }
    }

    /// <summary>
    /// The unfiltered panel state for the local caster panel: the current state first, then one
    /// for every publish.
    /// </summary>
    public RpcSubscription<CasterPanelStateDto> SubscribeLocalPanelState()
    {
        var subscriptionId = Guid.NewGuid();
        // A slow local reader loses the oldest states and keeps the 16 newest.
        var channel = Channel.CreateBounded<CasterPanelStateDto>(new BoundedChannelOptions(16)
        {
            FullMode = BoundedChannelFullMode.DropOldest
        });
        _localSubscribers[subscriptionId] = channel;
        // The subscriber gets the current state at once, without waiting for the next publish.
        channel.Writer.TryWrite(BuildPanelState());
        return RpcSubscription<CasterPanelStateDto>.Create("caster_mode.local_panel_state",
            () => ReadLocalAsync(channel, subscriptionId));
    }

    private async IAsyncEnumerable<CasterPanelStateDto> ReadLocalAsync(Channel<CasterPanelStateDto> channel, Guid subscriptionId,
        [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken ct = default)
    {
        try
        {
            await foreach (var state in channel.Reader.ReadAllAsync(ct))
            {
                yield return state;
            }
        }
        finally
        {
            // Removes the subscriber whenever enumeration ends, including on cancellation, so
            // publishes stop writing to it.
            _localSubscribers.TryRemove(subscriptionId, out _);
        }
    }

    private void OnRemoteCommand(CasterCommandDto cmd)
    {
        if (_disposed) return;
        var channel = _commandChannel;
        if (channel != null && !channel.Writer.TryWrite(cmd))
        {
            _logger.LogWarning("[CasterBridge] Command channel full — dropping {CommandType} from {Sender}",
                cmd.CommandType, cmd.SenderName);
        }
    }

    /// <summary>
    /// An error in one command is logged and the loop moves on. Only cancellation of ct ends it
    /// early.
    /// </summary>
    private async Task ProcessCommandsAsync(Channel<CasterCommandDto> channel, CancellationToken ct)
    {
        try
        {
            await foreach (var cmd in channel.Reader.ReadAllAsync(ct))
            {
                try
                {
                    var result = await _executor.ExecuteAsync(cmd, "remote");
                    if (!result.Ok)
                    {
                        _logger.LogWarning("[CasterBridge] Remote command rejected: {Error} (type={CommandType} from {Sender})",
                            result.Error, cmd.CommandType, cmd.SenderName);
                    }
                    // Republishes after rejected commands too.
                    SchedulePublish();
                }
                catch (OperationCanceledException) when (ct.IsCancellationRequested)
                {
                    return;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "[CasterBridge] Unhandled error applying remote command {CommandType}", cmd.CommandType);
                }
            }
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested)
        {
        }
    }

    private async Task PublishAsync()
    {
        if (_disposed) return;
        await _publishGate.WaitAsync();
        try
        {
            // Local subscribers get the unfiltered state even when no session is running.
            var local = BuildPanelState();
            foreach (var subscriber in _localSubscribers.Values)
            {
                subscriber.Writer.TryWrite(local);
            }

            // The room is read once, so every state in this round carries the same room.
            var roomName = _roomName;
            var client = _hubConnection.RpcClient;
            if (roomName == null || client == null) return;

            // One revision is shared by the general state and every profile state of this publish.
            var revision = Interlocked.Increment(ref _revision);
            var remoteStates = new List<CasterPanelStateDto>
            {
                CasterPanelFilter.FilterForRemote(BuildPanelState(), _config, _config.ResolveRemoteVisibility(null))
            };
            // Missing profiles count as none; only the general state is sent.
            foreach (var profile in _config.RemoteProfiles ?? [])
            {
                var state = CasterPanelFilter.FilterForRemote(BuildPanelState(), _config, _config.ResolveRemoteVisibility(profile.AccessKey));
                state.AccessKey = profile.AccessKey;
                remoteStates.Add(state);
            }

            foreach (var state in remoteStates)
            {
                state.RoomName = roomName;
                state.Revision = revision;
                var payload = _serializerProvider.Serialize(new PublishPanelState_Args { State = state }).ToArrayAndDispose();
                // States go out one at a time. A failing call skips the rest of this round and is
                // logged below.
                await client.CallRawAsync("caster.publish_panel_state", payload);
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "[CasterBridge] Failed to publish panel state for room {RoomName}", _roomName);
        }
        finally
        {
            _publishGate.Release();
        }
    }

    internal CasterPanelStateDto BuildPanelState()
    {
        var buttons = _config.IngameOverlayConfigs;
        // Page-switch buttons are always available, whatever features are active.
        bool Allowed(CastermodeConfig.OverlayButtonConfig button) =>
            button.ActionType == "page-switch" ||
            CasterFeatureGate.IsAllowed(_featureProvider, CasterFeatureGate.GetRequiredFeature(button));

        // AllowTeams is false for an overlay missing from the catalog. An active overlay maps to
        // the first button with the same overlay name (ordinal), or "" if none. DisabledOverlays
        // lists each overlay name once.
        return new CasterPanelStateDto
        {
            RoomName = _roomName ?? "",
            SessionActive = _roomName != null,
            IngameButtons = buttons.Select(button => new CasterButtonDto
            {
                ButtonId = button.Id,
                Name = button.Name,
                Label = button.Label,
                OverlayName = button.OverlayName,
                BackgroundColor = button.BackgroundColor,
                HasSettings = button.HasSettings,
                AllowSinglePlayers = button.AllowSinglePlayers,
                AllowTimePeriod = button.AllowTimePeriod,
                AllowTeams = CasterActionCatalog.ByOverlayName.TryGetValue(button.OverlayName, out var action) && action.AllowTeams,
                Available = Allowed(button),
                PageId = button.PageId,
                Position = button.Position,
                ActionType = button.ActionType,
                TargetPageId = button.TargetPageId ?? "",
            }).ToArray(),
            PostgameButtons = _config.PostgameOverlayConfigs.Select(button => new CasterPostgameButtonDto
            {
                Id = button.Id,
                Name = button.Name,
                ComponentName = button.ComponentName,
                BackgroundColor = button.BackgroundColor,
                AllowPlayers = button.AllowPlayers,
                AllowTeams = button.AllowTeams,
                AllowStats = button.AllowStats,
                RequiresCompletedGame = button.RequiresCompletedGame,
                Available = CasterFeatureGate.IsAllowed(_featureProvider, button.MinFeature),
                PageId = button.PageId,
                Position = button.Position,
            }).ToArray(),
            ActiveOverlays = _serializationManager.Common.GetActiveOverlays()
                .Select(overlayName => new CasterActiveOverlayDto
                {
                    OverlayName = overlayName,
                    ButtonId = buttons.FirstOrDefault(b => string.Equals(b.OverlayName, overlayName, StringComparison.Ordinal))?.Id ?? "",
                })
                .ToArray(),
            DisabledOverlays = buttons.Where(button => !Allowed(button)).Select(button => button.OverlayName).Distinct().ToArray(),
            Pages = _config.IngamePages.Select(ToPageState).ToArray(),
            ActivePageId = _pageTracker.ActivePageId,
            PostgamePages = _config.PostgamePages.Select(ToPageState).ToArray(),
            ActivePostgameComponent = _postGameActiveView.ActiveComponentName ?? "",
        };
    }

    private static CasterPageStateDto ToPageState(CastermodeConfig.CasterPageConfig page) =>
        new() { PageId = page.PageId, Name = page.Name, Order = page.Order };

    /// <summary>
    /// _disposed is set first so late timer callbacks and commands return early. The timer is
    /// disposed under the lock so SchedulePublish cannot recreate it afterwards.
    /// </summary>
    public void Dispose()
    {
        _disposed = true;
        lock (_lock)
        {
            _publishTimer?.Dispose();
            _publishTimer = null;
        }
        _gate.Dispose();
        _publishGate.Dispose();
    }
}
