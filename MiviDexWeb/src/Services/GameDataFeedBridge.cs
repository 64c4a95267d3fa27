/*
 * Relays game-flow state from the in-game, champion-select and post-game controllers to a server
 * room over RPC, for casters watching that room. StartSessionAsync binds a room name and
 * subscribes to controller events and streams. Each handler turns an event into a websocket
 * message and passes it to PublishAsync, which serializes it to JSON, stamps it with a rising
 * revision and a UTC millisecond time, and calls "gamedata.publish". Snapshot messages are kept
 * per message type so that a room rejoin can resend them with fresh revisions. StopSessionAsync
 * unsubscribes, drops the samplers and the kept snapshots, and asks the server to clear the room
 * through "gamedata.clear".
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using MiviDex.Common.Config;
using MiviDex.Common.Database;
using MiviDex.Common.Http;
using MiviDex.Common.Http.WS;
using MiviDex.Common.JsonConverters;
using MiviDex.Common.Utils;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.State;
using MiviDex.GameLib.Ingame.State.Event;
using MiviDex.GameLib.Pregame.Events;
using MiviDex.GameLib.Pregame.State;
using MiviDex.GameLib.PostGame;
using MiviDex.GameLib.PostGame.State;
using MiviDex.Rpc;
using MiviDex.Rpc.Client;
using MiviDex.Web.Dtos;
using MiviDex.Web.Rpc;
using MiviDex.Web.Utils;
using MiviDex.Web.Websocket.Messages.ChampionSelect;
using MiviDex.Web.Websocket.Messages.Ingame;
using MiviDex.Web.Websocket.Messages.PostGame;
using MiviDex.Web.Websocket.Messages.UI;
using NordeTecIPC.LeagueBroadcast.Commands;
using Farsight.Auth;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services;

/// <summary>
/// StartAsync does nothing, so no session begins when the host starts. _roomName is set only by
/// StartSessionAsync, and the host's StopAsync ends whatever session is open.
/// </summary>
public class GameDataFeedBridge : IHostedService, ICasterSessionController, IDisposable
{
    /// <summary>
    /// Both samplers use this interval. At 500 ms, each of the ingame and pregame feeds sends at
    /// most about two sampled updates per second, and ingame updates that carry events skip the
    /// sampler entirely.
    /// </summary>
    private static readonly TimeSpan SampleInterval = TimeSpan.FromMilliseconds(500);
    /// <summary>
    /// With 5 attempts and 2 s between them, the post-game fetch waits through at most four delays,
    /// about 8 s plus fetch time, before giving up. No delay follows the last attempt.
    /// </summary>
    private static readonly TimeSpan PostGameRetryDelay = TimeSpan.FromSeconds(2);
    private const int PostGameMaxAttempts = 5;

    private readonly ILogger<GameDataFeedBridge> _logger;
    private readonly HubConnectionService _hubConnection;
    private readonly IRpcSerializerProvider _serializerProvider;
    private readonly IFeatureProvider _featureProvider;
    /// <summary>
    /// Built once in the constructor from the feature provider and reused for every payload
    /// serialization in PublishAsync.
    /// </summary>
    private readonly JsonSerializerOptions _serializationOptions;

    private readonly IngameController _ingameController;
    private readonly ChampSelectState _champSelectState;
    private readonly PostGameController _postGameController;
    private readonly PostGameMockController _postGameMockController;
    private readonly GameDatabase _gameDatabase;
    private readonly RoomSessionCoordinator _roomCoordinator;

    // Last published snapshot per message type, keyed off "MessageType".
    // Lets us re-seed dashboards on room (re)join without re-running the game
    // flow. Cleared on session stop.
    private readonly ConcurrentDictionary<string, GameDataMessageDto> _lastPublished = new();

    // High-frequency state updates are sampled; the latest value wins.
    private LatestWinsSampler<IngameStateUpdateData>? _ingameSampler;
    private LatestWinsSampler<ChampSelectStateData>? _pregameSampler;

    // The ingame-state snapshot is held via SerialDisposable-equivalent
    // pattern: subscribe/dispose around game start/end.
    private IDisposable? _gameStateSubscription;
    private IDisposable? _gameStatusSubscription;
    private IDisposable? _mockEnabledSubscription;

    private string? _roomName;
    /// <summary>
    /// A per-session counter that is reset to 0 when a session starts. Interlocked.Increment gives
    /// each published or republished message the next value, so the first message of a session
    /// carries revision 1.
    /// </summary>
    private long _revision;
    /// <summary>
    /// Keeps attach and detach from running twice in a row, so event handlers are never added twice
    /// or removed twice.
    /// </summary>
    private bool _handlersAttached;
    /// <summary>
    /// Set by StopAsync and Dispose, and read by fire-and-forget publish tasks and the post-game
    /// retry loop. It is volatile so those tasks see the new value promptly and return early.
    /// </summary>
    private volatile bool _disposed;

    public string? CurrentRoomName => _roomName;
    public Feature RequiredFeature => Feature.CasterWindow;

    public GameDataFeedBridge(
        ILogger<GameDataFeedBridge> logger,
        HubConnectionService hubConnection,
        IRpcSerializerProvider serializerProvider,
        IFeatureProvider featureProvider,
        IngameController ingameController,
        ChampSelectState champSelectState,
        PostGameController postGameController,
        PostGameMockController postGameMockController,
        GameDatabase gameDatabase,
        RoomSessionCoordinator roomCoordinator)
    {
        _logger = logger;
        _hubConnection = hubConnection;
        _serializerProvider = serializerProvider;
        _featureProvider = featureProvider;
        _ingameController = ingameController;
        _champSelectState = champSelectState;
        _postGameController = postGameController;
        _postGameMockController = postGameMockController;
        _gameDatabase = gameDatabase;
        _roomCoordinator = roomCoordinator;

        _serializationOptions = JsonSerializerOptionsFactory.Create(_featureProvider);
    }

    public Task StartAsync(CancellationToken cancellationToken) => Task.CompletedTask;

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        // Marked before stopping so that fire-and-forget publishes and post-game retries still in
        // flight drop out instead of sending during shutdown.
        _disposed = true;
        await StopSessionAsync();
    }

    public async Task<bool> StartSessionAsync(string roomName)
    {
        // A second start returns true without changing anything, even when roomName names a
        // different room. Switching rooms needs StopSessionAsync first.
        if (_roomName != null)
        {
            _logger.LogWarning("[GameDataFeed] Session already active for room {RoomName}", _roomName);
            return true;
        }

        var client = _hubConnection.RpcClient;
        // Without an RPC client nothing is changed and false is returned, so the caller can try
        // again later.
        if (client == null)
        {
            _logger.LogWarning("[GameDataFeed] Cannot start session: not connected to server");
            return false;
        }

        // Room and revision are set before handlers attach, because handlers can fire as soon as
        // they are attached and PublishAsync drops every message while _roomName is null.
        _roomName = roomName;
        _revision = 0;
        _lastPublished.Clear();

        try
        {
            AttachHandlers(client);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "[GameDataFeed] Failed to start game-data feed for room {RoomName}", roomName);
            // _roomName is already set at this point, so StopSessionAsync detaches whatever was
            // attached and also sends the clear call for this room.
            await StopSessionAsync();
            return false;
        }

        _logger.LogInformation("[GameDataFeed] Game-data feed STARTED for room {RoomName}", roomName);
        return true;
    }

    public async Task StopSessionAsync()
    {
        // The room is captured first because the field is nulled right away, which makes publishes
        // stop. The clear call and the log line still need the name.
        var room = _roomName;
        if (room == null)
        {
            return;
        }

        _roomName = null;
        DetachHandlers();

        _ingameSampler?.Dispose();
        _ingameSampler = null;
        _pregameSampler?.Dispose();
        _pregameSampler = null;

        // Disposed here separately because DetachHandlers does not touch the game-state
        // subscription.
        _gameStateSubscription?.Dispose();
        _gameStateSubscription = null;

        _lastPublished.Clear();

        // Clear client-side cache so a fresh caster doesn't see stale data.
        try
        {
            var client = _hubConnection.RpcClient;
            if (client != null)
            {
                var clearArgs = new GameDataClearArgs { RoomName = room };
                var clearBytes = _serializerProvider.Serialize(clearArgs).ToArrayAndDispose();
                await client.CallRawAsync("gamedata.clear", clearBytes);
            }
        }
        catch (Exception ex)
        {
            // A failed clear is only logged, because local teardown has already finished and the
            // session counts as stopped either way.
            _logger.LogWarning(ex, "[GameDataFeed] Failed to clear game-data feed for room {RoomName}", room);
        }

        _logger.LogInformation("[GameDataFeed] Game-data feed STOPPED (was room {RoomName})", room);
    }

    /// <summary>
    /// Creates both samplers and subscribes to every source. The status and mock-mode subscriptions
    /// are kept so DetachHandlers can dispose them, while plain events are removed with -=. Expects
    /// _roomName to be set already.
    /// </summary>
    private void AttachHandlers(RpcClient client)
    {
        if (_handlersAttached)
        {
            return;
        }
        _handlersAttached = true;

        _ingameSampler = new LatestWinsSampler<IngameStateUpdateData>(
            SampleInterval,
            PublishIngameState);
        // On each tick the sampled champion-select state goes straight to PublishAsync on the
        // "pre" feed as a snapshot, while ingame ticks go through PublishIngameState.
        _pregameSampler = new LatestWinsSampler<ChampSelectStateData>(
            SampleInterval,
            state => PublishAsync("pre", new MiviDex.Web.Websocket.Messages.ChampionSelect.ChampSelectStateMessage(state), isSnapshot: true));

        _ingameController.GameStarted += OnGameStarted;
        _ingameController.GameEnded += OnGameEnded;
        _gameStatusSubscription = _ingameController.CurrentGameStatus.Subscribe(OnGameStatusChanged);

        _champSelectState.Updated += OnChampSelectUpdated;
        _champSelectState.Ended += OnChampSelectEnded;
        _champSelectState.Action += OnChampSelectAction;

        // DistinctUntilChanged lets only the first value and each real change reach
        // OnMockEnabledChanged, so repeated true values do not republish the mock overview.
        _mockEnabledSubscription = _postGameMockController.Enabled
            .DistinctUntilChanged()
            .Subscribe(OnMockEnabledChanged);

        _roomCoordinator.RoomRejoined += OnRoomRejoinedAsync;

        // If game flow is already in-progress when we attach, attach the
        // ingame-state subscription immediately rather than waiting for the
        // next start event.
        var status = _ingameController.CurrentGameStatus.Value;
        if (status is GameState.IngameLoading or GameState.IngameActive)
        {
            OnGameStarted(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Undoes AttachHandlers' subscriptions but leaves the samplers and the game-state subscription
    /// for StopSessionAsync and Dispose to release.
    /// </summary>
    private void DetachHandlers()
    {
        if (!_handlersAttached)
        {
            return;
        }
        _handlersAttached = false;

        _ingameController.GameStarted -= OnGameStarted;
        _ingameController.GameEnded -= OnGameEnded;
        _gameStatusSubscription?.Dispose();
        _gameStatusSubscription = null;

        _champSelectState.Updated -= OnChampSelectUpdated;
        _champSelectState.Ended -= OnChampSelectEnded;
        _champSelectState.Action -= OnChampSelectAction;

        _mockEnabledSubscription?.Dispose();
        _mockEnabledSubscription = null;

        _roomCoordinator.RoomRejoined -= OnRoomRejoinedAsync;
    }

    /// <summary>
    /// Subscribes to the live game's update stream. If no state is available, the error is logged
    /// and no ingame state flows until the next start event.
    /// </summary>
    private void OnGameStarted(object? sender, EventArgs e)
    {
        // Replace prior subscription if any (defensive — shouldn't happen).
        _gameStateSubscription?.Dispose();
        _gameStateSubscription = null;

        if (!_ingameController.TryGetState(out var state))
        {
            _logger.LogError("[GameDataFeed] Failed to get ingame state on game start");
            return;
        }

        _gameStateSubscription = state.GameUpdate.Subscribe(OnGameStateUpdated);
    }

    /// <summary>
    /// Stops the state stream, then starts the post-game publish without awaiting it, so the event
    /// raiser is not held up by retries and delays. The mock path is chosen when the ending game is
    /// a mock or mock mode is on.
    /// </summary>
    private void OnGameEnded(object? sender, GameEndedEventArgs e)
    {
        _gameStateSubscription?.Dispose();
        _gameStateSubscription = null;

        if (e.IsMock || _postGameMockController.Enabled.Value)
        {
            _ = PublishMockPostGameOverviewAsync();
        }
        else
        {
            _ = PublishPostGameOverviewAsync();
        }
    }

    private void OnGameStateUpdated(IngameStateUpdateData data)
    {
        // The sampler keeps only the latest value, so an update with events could be overwritten
        // by a later update without events. Sending such updates directly keeps every transition.
        if (data.Events != null)
        {
            // Send transition events immediately instead of waiting for the next sampler tick.
            PublishIngameState(data);
            return;
        }

        _ingameSampler?.Push(data);
    }

    private void PublishIngameState(IngameStateUpdateData data)
    {
        var message = new IngameStateMessage(data.State, data.Events);
        // The task is discarded because PublishAsync catches and logs its own failures.
        _ = PublishAsync("in", message, isSnapshot: true);
    }

    private void OnGameStatusChanged(GameState state)
    {
        // Status changes are sent as snapshots, so the latest status is among the messages resent
        // when the room is rejoined.
        var message = new GameStatusMessage(state);
        _ = PublishAsync("in", message, isSnapshot: true);
    }

    /// <summary>
    /// Makes up to five attempts. A null current game, a null overview or an exception each count
    /// as a failed attempt and wait 2 s before the next. For example, success on attempt 3
    /// publishes after two delays, about 4 s.
    /// </summary>
    private async Task PublishPostGameOverviewAsync()
    {
        for (var attempt = 1; attempt <= PostGameMaxAttempts; attempt++)
        {
            // Checked on every attempt so that a session stopped during a delay ends the loop
            // early instead of querying the database again.
            if (_disposed || _roomName == null)
            {
                return;
            }

            try
            {
                var game = await _gameDatabase.GetCurrentGameAsync();
                if (game != null)
                {
                    var overview = await _postGameController.GetGameOverview(game.GameId);
                    if (overview != null)
                    {
                        await PublishAsync("post", new PostGameOverviewMessage(overview), isSnapshot: true);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "[GameDataFeed] Postgame overview fetch failed (attempt {Attempt}/{Max})", attempt, PostGameMaxAttempts);
            }

            if (attempt < PostGameMaxAttempts)
            {
                await Task.Delay(PostGameRetryDelay);
            }
        }

        _logger.LogWarning("[GameDataFeed] Giving up publishing postgame overview after {Max} attempts", PostGameMaxAttempts);
    }

    /// <summary>
    /// Makes one attempt with no retry. Any failure while fetching or publishing is logged and
    /// dropped.
    /// </summary>
    private async Task PublishMockPostGameOverviewAsync()
    {
        if (_disposed || _roomName == null)
        {
            return;
        }

        try
        {
            var overview = await _postGameMockController.GetGameOverview();
            await PublishAsync("post", new PostGameOverviewMessage(overview), isSnapshot: true);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "[GameDataFeed] Failed to publish mock postgame overview");
        }
    }

    /// <summary>
    /// Turning mock mode on publishes the mock overview at once. Turning it off publishes nothing
    /// and leaves the last post-game snapshot stored.
    /// </summary>
    private void OnMockEnabledChanged(bool enabled)
    {
        if (!enabled)
        {
            return;
        }

        _ = PublishMockPostGameOverviewAsync();
    }

    private void OnChampSelectUpdated(object? sender, ChampSelectStateData e)
    {
        // Route through the sampler so casters see at most one update per
        // sample interval.
        _pregameSampler?.Push(e);
    }

    private void OnChampSelectEnded(object? sender, ChampSelectEndedEventArgs e)
    {
        // Publish the final state, marked inactive.
        var state = new ChampSelectStateData { IsActive = false, IsConnected = true };
        // The last known state is copied onto the fresh object when there is one. IsActive is
        // forced back to false afterwards because the copy can bring over the source's value.
        if (e.State != null)
        {
            ReflectionUtils.CopyProperties(e.State, state);
        }
        state.IsActive = false;

        var message = new ChampSelectStateMessage(state);
        // Published directly rather than through the sampler, so the ended state is not held back
        // until the next tick.
        _ = PublishAsync("pre", message, isSnapshot: true);
    }

    private void OnChampSelectAction(object? sender, Common.AppState.PickBanActionEventArgs e)
    {
        var message = new ChampSelectActionMessage(e);
        // Pick/ban actions are one-off events, so they are sent with isSnapshot false and never
        // stored for republishing on rejoin.
        _ = PublishAsync("pre", message, isSnapshot: false);
    }

    /// <summary>
    /// Resends each stored snapshot one at a time, awaiting each before the next. For example, with
    /// two stored types the rejoined room gets two new messages carrying the next two revision
    /// numbers.
    /// </summary>
    private async Task OnRoomRejoinedAsync(string roomName)
    {
        if (_disposed || _roomName == null)
        {
            return;
        }
        // Only act if this bridge is still tied to the rejoined room.
        if (!string.Equals(_roomName, roomName, StringComparison.Ordinal))
        {
            return;
        }

        _logger.LogInformation("[GameDataFeed] Room rejoined — republishing latest snapshots for room {RoomName}", _roomName);

        foreach (var previous in _lastPublished.Values)
        {
            await RepublishAsync(previous);
        }
    }

    /// <summary>
    /// Reuses the stored payload unchanged but applies the current room name, a new revision and a
    /// new timestamp, so receivers treat it as newer than anything sent before. The stored entry
    /// itself is not updated.
    /// </summary>
    private async Task RepublishAsync(GameDataMessageDto previous)
    {
        var client = _hubConnection.RpcClient;
        if (client == null || _roomName == null)
        {
            return;
        }

        try
        {
            var msg = new GameDataMessageDto
            {
                RoomName = _roomName,
                Feed = previous.Feed,
                MessageType = previous.MessageType,
                PayloadJson = previous.PayloadJson,
                IsSnapshot = previous.IsSnapshot,
                Revision = (ulong)Interlocked.Increment(ref _revision),
                UtcTimestamp = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            };

            var publishArgs = new GameDataPublishArgs { Msg = msg };
            var bytes = _serializerProvider.Serialize(publishArgs).ToArrayAndDispose();
            await client.CallRawAsync("gamedata.publish", bytes);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "[GameDataFeed] Failed to republish {MessageType} for room {RoomName}", previous.MessageType, _roomName);
        }
    }

    /// <summary>
    /// The single send path. It drops the message when disposed, when no room is bound, when the
    /// feature-tier check rejects it, or when there is no client. Otherwise it builds the DTO and
    /// calls the server, and it logs failures rather than throwing them.
    /// </summary>
    private async Task PublishAsync(string feed, IWebsocketMessage message, bool isSnapshot)
    {
        // Read once so that the room check and the DTO use the same value even if StopSessionAsync
        // nulls the field in the meantime.
        var room = _roomName;
        if (_disposed || room == null)
        {
            return;
        }

        if (!WebsocketMessageTierHelper.ShouldSendMessage(message, _featureProvider))
        {
            return;
        }

        var client = _hubConnection.RpcClient;
        if (client == null)
        {
            return;
        }

        try
        {
            // Serializing by runtime type includes the concrete message's own properties, not only
            // those declared on IWebsocketMessage.
            var payloadJson = JsonSerializer.Serialize(message, message.GetType(), _serializationOptions);

            var dto = new GameDataMessageDto
            {
                RoomName = room,
                Feed = feed,
                MessageType = message.Type,
                PayloadJson = payloadJson,
                IsSnapshot = isSnapshot,
                Revision = (ulong)Interlocked.Increment(ref _revision),
                UtcTimestamp = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            };

            // Stored before the call is made, so a snapshot whose send fails is still resent on
            // the next rejoin. A later snapshot of the same type replaces it.
            if (isSnapshot)
            {
                _lastPublished[message.Type] = dto;
            }

            var publishArgs = new GameDataPublishArgs { Msg = dto };
            var bytes = _serializerProvider.Serialize(publishArgs).ToArrayAndDispose();
            await client.CallRawAsync("gamedata.publish", bytes);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "[GameDataFeed] Failed to publish {MessageType} for room {RoomName}", message.Type, room);
        }
    }

    /// <summary>
    /// Unlike StopSessionAsync, this releases local resources only and sends no clear call to the
    /// server.
    /// </summary>
    public void Dispose()
    {
        _disposed = true;
        DetachHandlers();
        _ingameSampler?.Dispose();
        _pregameSampler?.Dispose();
        _gameStateSubscription?.Dispose();
        GC.SuppressFinalize(this);
    }
}
