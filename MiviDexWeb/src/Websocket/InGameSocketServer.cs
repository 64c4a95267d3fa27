/*
 * Pushes in-game state, game status and style changes to the websocket clients held in
 * _connections. The constructor hooks the controller's events. A game start subscribes to the
 * state source's GameUpdate stream, and each update is serialized once to a UTF-8 JSON buffer and
 * sent to every connection. A game end drops that subscription. A new connection first receives
 * the current game status and then, if a game is running and a state is held, a snapshot of it.
 * Broadcasts first pass the message through WebsocketMessageTierHelper with the feature provider
 * and skip serializing when it is rejected.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using MiviDex.Common.Diagnostics;
using MiviDex.Common.Http.WS;
using MiviDex.Common.JsonConverters;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Set;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.State;
using MiviDex.GameLib.Ingame.State.Event;
using MiviDex.GameLib.Ingame.State.Serialization;
using MiviDex.Web.Utils;
using MiviDex.Web.Websocket.Messages.Ingame;
using MiviDex.Web.Websocket.Messages.UI;
using MiviDex.Web.Websocket.Messages.Style;
using Farsight.Auth;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Websocket;

public class InGameSocketServer : IWebComponentSocketServer
{
    public event EventHandler<MessageReceivedEventArgs>? MessageReceived;
    public event EventHandler<ConnectionEventArgs>? ClientConnected;
    public event EventHandler<ConnectionEventArgs>? ClientDisconnected;

    private readonly ILogger<InGameSocketServer> _logger;
    /// <summary>
    /// Keyed by the socket's Id, so adding a connection with an Id already present replaces the
    /// stored one.
    /// </summary>
    private readonly ConcurrentDictionary<string, WebsocketConnection> _connections = new();
    /// <summary>
    /// Taken around adds, removals and the send loops, so a send loop's snapshot of connections is
    /// built while no add or removal runs.
    /// </summary>
    private readonly Lock _connectionsLock = new();
    private readonly IngameController _ingameController;
    private readonly StyleVariantManager _styleVariantManager;
    private readonly IFeatureProvider _featureProvider;
    /// <summary>
    /// Set together with _gameStateSubscription in OnGameStarted and cleared together with it, so
    /// both are null or both are set.
    /// </summary>
    private IStateDataSource? _gameState;
    private IDisposable? _gameStateSubscription;
    public static IngameStateSerializationData DefaultSerializationConfiguration { get; } = new();
    /// <summary>
    /// Created once from the feature provider and passed to every CreateData call in this class.
    /// </summary>
    private readonly JsonSerializerOptions _frontendStateSerializationOptions;
    /// <summary>
    /// Stopwatch timestamp of the previous published update; 0 means none has been published yet,
    /// so the first update records no interval.
    /// </summary>
    private long _lastPublishTimestamp;

    public InGameSocketServer(ILogger<InGameSocketServer> logger, IngameController ingameController,
        StyleVariantManager styleVariantManager, IFeatureProvider featureProvider)
    {
        _logger = logger;
        _ingameController = ingameController;
        _styleVariantManager = styleVariantManager;
        _featureProvider = featureProvider;
        _frontendStateSerializationOptions = JsonSerializerOptionsFactory.Create(featureProvider);

        _ingameController.GameStarted += OnGameStarted;
        _ingameController.GameEnded += OnGameEnded;
        StyleSet.StyleSetUpdated += StyleSet_StyleSetUpdated;
        _styleVariantManager.StyleVariantUpdated += OnStyleVariantUpdate;
        // Game status changes are forwarded to all clients as GameStatusMessage through
        // OnGameStatusChange.
        _ingameController.CurrentGameStatus.Subscribe(OnGameStatusChange);

        // A game that was already starting or running before construction would not raise
        // GameStarted again, so the start handler is invoked directly to subscribe to its state.
        if (_ingameController.CurrentGameStatus.Value is GameState.Starting or GameState.Running)
        {
            _logger.LogInformation("Game already running, starting ingame websocket server");
            OnGameStarted(this, EventArgs.Empty);
        }
    }

    private void OnStyleVariantUpdate(object? sender, StyleVariantUpdatedEventArgs e)
    {
        // The returned task is discarded, so the event handler does not wait for the sends.
        BroadcastAsync(new StyleVariantUpdateMessage(e));
    }

    private void StyleSet_StyleSetUpdated(object? sender, StyleSetUpdatedEventArgs e)
    {
        BroadcastAsync(new StyleSetUpdatedMessage(e));
    }

    private void OnGameStatusChange(GameState state)
    {
        _logger.LogDebug("IngameSocket - Game status changed to {State}", state);
        BroadcastAsync(new GameStatusMessage(state));
    }

    /// <summary>
    /// Returns early when nothing is subscribed, so an end event without a matching start leaves
    /// the fields unchanged.
    /// </summary>
    private void OnGameEnded(object? sender, GameEndedEventArgs e)
    {
        if (_gameStateSubscription == null)
            return;
        _gameStateSubscription.Dispose();
        _gameStateSubscription = null;
        _gameState = null;
    }

    private void OnGameStarted(object? sender, EventArgs e)
    {
        // Disposing the previous subscription first keeps two GameUpdate subscriptions from both
        // forwarding updates.
        if (_gameStateSubscription != null)
        {
            _logger.LogWarning("Game state already set on game start. Overriding");
            _gameStateSubscription.Dispose();
            _gameStateSubscription = null;
            _gameState = null;
        }

        // If no state is available, both fields stay null. No updates are forwarded, and new
        // clients receive only the status message.
        if (!_ingameController.TryGetState(out var state))
        {
            _logger.LogError("Failed to get ingame state");
            return;
        }

        _gameState = state;
        _gameStateSubscription = state.GameUpdate.Subscribe(OnGameStateUpdated);
    }


    /// <summary>
    /// Records timing metrics and serializes the update once. It then starts a send of the same
    /// buffer to every connection and records the client count as a gauge.
    /// </summary>
    private void OnGameStateUpdated(IngameStateUpdateData data)
    {
        var now = Stopwatch.GetTimestamp();
        // With a previous timestamp, the elapsed milliseconds since it are recorded. For example,
        // updates 50 ms apart record 50 as the publish interval.
        if (_lastPublishTimestamp != 0)
            PerfRecorder.Record(PerfMetric.IpcDataPublishInterval,
                Stopwatch.GetElapsedTime(_lastPublishTimestamp, now).TotalMilliseconds);
        _lastPublishTimestamp = now;

        var serializeWatch = Stopwatch.GetTimestamp();
        var message = new IngameStateMessage(data.State, data.Events);
        // Serialized once per update, and the same ArraySegment is handed to every connection's
        // SendData.
        var sendBuffer = CreateData(message, _frontendStateSerializationOptions);
        var serializeMs = Stopwatch.GetElapsedTime(serializeWatch).TotalMilliseconds;
        PerfRecorder.Record(PerfMetric.IpcDataSerialize, serializeMs);
        PerfRecorder.Record(PerfMetric.IpcDataSize, sendBuffer.Count);

        int clientCount;
        List<Task> tasks = new();
        using (_connectionsLock.EnterScope())
        {
            // Counted inside the lock, so it matches the number of send tasks created below.
            clientCount = _connections.Count;
            foreach (var (key, value) in _connections)
            {
                var connection = value;
                tasks.Add(connection.SendData(sendBuffer));
            }
        }

        PerfRecorder.SetGauge(PerfMetric.IpcDataClients, clientCount);

        // The IsEnabled check skips building the trace arguments when trace logging is off or no
        // client is connected.
        if (clientCount > 0 && _logger.IsEnabled(LogLevel.Trace))
            _logger.LogTrace("Ingame broadcast: {Size}B to {Clients} client(s), serialize={SerializeMs:F1}ms, gameTime={GameTime:F1}",
                sendBuffer.Count, clientCount, serializeMs, data.State.GameTime);

        try
        {
            Task.WhenAll(tasks);
        }
        catch (Exception ex)
        {
            PerfRecorder.Count(PerfMetric.IpcDataErrors);
            _logger.LogError(ex, "Error broadcasting ingame state");
        }
    }

    /// <summary>
    /// Registers the socket and raises ClientConnected. It then attaches a close handler that
    /// removes the socket and raises ClientDisconnected, and finally sends the current status and,
    /// when possible, a state snapshot.
    /// </summary>
    public async void AddWebsocketConnection(WebsocketConnection socket)
    {
        _logger.LogInformation("New ingame websocket client {Id} connected", socket.Id);
        using (_connectionsLock.EnterScope())
        {
            _connections[socket.Id] = socket;
        }

        ClientConnected?.Invoke(this, new ConnectionEventArgs(socket));

        socket.OnConnectionClosed += (sender, args) =>
        {
            using (_connectionsLock.EnterScope())
            {
                // Removing by key and value only succeeds if the stored entry is this same socket.
                // If a newer connection with the same Id replaced it, that one stays, a warning is
                // logged and ClientDisconnected is not raised.
                if (!_connections.TryRemove(new KeyValuePair<string, WebsocketConnection>(socket.Id, socket)))
                {
                    _logger.LogWarning("Failed to remove connection {Id}", socket.Id);
                    return;
                }
            }

            _logger.LogDebug("Client {Id} removed", socket.Id);
            ClientDisconnected?.Invoke(this, new ConnectionEventArgs(socket));
        };

        // The status goes out before any state snapshot, so a client learns the game status first.
        await socket.SendMessage(new GameStatusMessage(_ingameController.CurrentGameStatus.Value));

        // Ingame status updates will be sent once the game has started; without a state from the
        // start handler there is nothing to send yet.
        var gameState = _gameState;
        // Uses the local copy, so an OnGameEnded clearing the field after this check does not
        // affect the snapshot taken from gameState.
        if (!_ingameController.IsInGame || gameState == null)
            return;
        // Deconstructs the state source's current GameUpdate.Value into state and events for a
        // one-off message to this socket only.
        var (state, events) = gameState.GameUpdate.Value;
        var message = new IngameStateMessage(state, events);
        var sendBuffer = CreateData(message, _frontendStateSerializationOptions);
        socket.SendData(sendBuffer);
    }

    /// <summary>
    /// Returns the dictionary's live Values without taking _connectionsLock.
    /// </summary>
    public IEnumerable<WebsocketConnection> GetConnectedClients()
    {
        return _connections.Values;
    }

    /// <summary>
    /// Starts CloseAsync on every connection and waits up to 5000 ms for all of them. It then
    /// clears the dictionary even if some did not finish in time or failed.
    /// </summary>
    public void Close()
    {
        _logger.LogInformation("Closing Ingame Socket Server");
        List<Task> closeTasks = new();
        using (_connectionsLock.EnterScope())
        {
            foreach (var connection in _connections.Values)
            {
                closeTasks.Add(connection.CloseAsync());
            }
        }

        try
        {
            // WaitAll returns false on timeout. A faulted close task surfaces as an exception that
            // the catch below logs.
            if (!Task.WaitAll(closeTasks.ToArray(), 5000))
            {
                _logger.LogWarning("Timeout waiting for all ingame connections to close");
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error closing websocket connections");
        }

        _connections.Clear();

        _logger.LogInformation("WebUI closed");
    }

    /// <summary>
    /// Passes the connection, not this server, as the event sender.
    /// </summary>
    public void InvokeMessageReceived(WebsocketConnection sender, IWebsocketMessage message, Type type)
    {
        MessageReceived?.Invoke(sender, new MessageReceivedEventArgs(message, type));
    }

    /// <summary>
    /// The stream starts with 8 KiB capacity. The inner using block ends before ToArray, so the
    /// writer is disposed, which flushes its buffered bytes first. Serializing with
    /// message.GetType() writes the properties of the concrete message type, not only those of
    /// IWebsocketMessage.
    /// </summary>
    private static ArraySegment<byte> CreateData(IWebsocketMessage message, JsonSerializerOptions options)
    {
        using MemoryStream stream = new MemoryStream(8 * 1024);
        using (Utf8JsonWriter utf8JsonWriter = new Utf8JsonWriter(stream, new JsonWriterOptions
               {
                   SkipValidation = true
               }))
        {
            JsonSerializer.Serialize(utf8JsonWriter, message, message.GetType(), options);
        }

        // ToArray copies just the written bytes, so the segment spans the whole array.
        byte[] array = stream.ToArray();
        return new ArraySegment<byte>(array, 0, array.Length);
    }

    /// <summary>
    /// Returns a completed task without serializing when the tier check rejects the message.
    /// Otherwise it returns a task that completes when every send finishes.
    /// </summary>
    public Task BroadcastAsync(IWebsocketMessage message)
    {
        if (!WebsocketMessageTierHelper.ShouldSendMessage(message, _featureProvider))
        {
            return Task.CompletedTask;
        }

        List<Task> tasks = new();
        var buffer = CreateData(message, _frontendStateSerializationOptions);
        using (_connectionsLock.EnterScope())
        {
            foreach (var (key, value) in _connections)
            {
                var connection = value;
                tasks.Add(connection.SendData(buffer));
            }
        }

        try
        {
            return Task.WhenAll(tasks);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error broadcasting message");
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Same filtering and fan-out as BroadcastAsync, but it blocks until every send finishes.
    /// Failures from the sends arrive as an exception that the catch logs.
    /// </summary>
    public void Broadcast(IWebsocketMessage message)
    {
        if (!WebsocketMessageTierHelper.ShouldSendMessage(message, _featureProvider))
        {
            return;
        }

        List<Task> tasks = new();
        var buffer = CreateData(message, _frontendStateSerializationOptions);
        using (_connectionsLock.EnterScope())
        {
            foreach (var (key, value) in _connections)
            {
                var connection = value;
                tasks.Add(connection.SendData(buffer));
            }
        }

        try
        {
            Task.WaitAll(tasks.ToArray());
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error broadcasting message");
        }
    }
}
