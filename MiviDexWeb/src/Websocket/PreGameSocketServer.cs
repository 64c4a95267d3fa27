/*
 * Pushes champion-select state, pick/ban actions and style changes to web components, and keeps
 * its own registry of websocket connections keyed by connection id. The constructor subscribes to
 * champion-select and style events, and each handler turns the event into a message for
 * BroadcastAsync. Connections enter through AddWebsocketConnection and leave when their close
 * event fires, or when Close shuts them all down and clears the registry. Incoming messages are
 * surfaced by calling InvokeMessageReceived, which raises MessageReceived with the connection as
 * the event sender.
 */
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json;
using MiviDex.Common.AppState;
using MiviDex.Common.Http.WS;
using MiviDex.Common.JsonConverters;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Set;
using MiviDex.Common.Utils;
using MiviDex.GameLib.Pregame.Events;
using MiviDex.GameLib.Pregame.State;
using MiviDex.Web.Websocket.Messages.ChampionSelect;
using MiviDex.Web.Websocket.Messages.Style;
using Farsight.Auth;

namespace MiviDex.Web.Websocket;

public class PreGameSocketServer : IWebComponentSocketServer
{
    private readonly ILogger<PreGameSocketServer> _logger;
    private readonly ChampSelectState _championSelectState;
    private readonly StyleVariantManager _styleVariantManager;
    private readonly IFeatureProvider _featureProvider;
    private readonly JsonSerializerOptions _serializationOptions;
    /// <summary>
    /// A ConcurrentDictionary lets registration, removal and broadcast loops run without an
    /// explicit lock. Registering an id that is already present replaces the earlier connection.
    /// </summary>
    private readonly ConcurrentDictionary<string, WebsocketConnection> _connections = new();

    public event EventHandler<MessageReceivedEventArgs>? MessageReceived;
    public event EventHandler<ConnectionEventArgs>? ClientConnected;
    public event EventHandler<ConnectionEventArgs>? ClientDisconnected;

    public PreGameSocketServer(
        ILogger<PreGameSocketServer> logger,
        ChampSelectState championSelectState,
        StyleVariantManager styleVariantManager,
        IFeatureProvider featureProvider
    )
    {
        _logger = logger;
        _championSelectState = championSelectState;
        _styleVariantManager = styleVariantManager;
        _featureProvider = featureProvider;
        _serializationOptions = JsonSerializerOptionsFactory.Create(featureProvider);

        _championSelectState.Updated += ChampionSelectState_Updated;
        _championSelectState.Ended += ChampionSelectState_Ended;
        _championSelectState.Action += ChampionSelectState_Action;
        StyleSet.StyleSetUpdated += StyleSet_StyleSetUpdated;
        _styleVariantManager.StyleVariantUpdated += OnStyleVariantUpdate;
    }

    private void OnStyleVariantUpdate(object? sender, StyleVariantUpdatedEventArgs e)
    {
        BroadcastAsync(new StyleVariantUpdateMessage(e));
    }

    private void StyleSet_StyleSetUpdated(object? sender, StyleSetUpdatedEventArgs e)
    {
        BroadcastAsync(new StyleSetUpdatedMessage(e));
    }

    /// <summary>
    /// Besides full state snapshots, each individual pick/ban action is broadcast as its own
    /// message.
    /// </summary>
    private void ChampionSelectState_Action(object? sender, PickBanActionEventArgs e)
    {
        _logger.LogDebug("broadcasting cs action");
        BroadcastAsync(new ChampSelectActionMessage(e));
    }

    private void ChampionSelectState_Ended(object? sender, ChampSelectEndedEventArgs e)
    {
        // The defaults describe an ended, still-connected session for the case where no final
        // state is supplied.
        var stateData = new ChampSelectStateData { IsActive = false, IsConnected = true };
        if (e.State != null)
        {
            ReflectionUtils.CopyProperties(e.State, stateData);
        }
        // Setting this again is needed because the copied state may carry IsActive = true. For
        // example, a copied true becomes false here before broadcasting.
        stateData.IsActive = false;
        BroadcastAsync(new ChampSelectStateMessage(stateData));
    }

    private void ChampionSelectState_Updated(object? sender, ChampSelectStateData e)
    {
        BroadcastAsync(new ChampSelectStateMessage(e));
    }

    public void AddWebsocketConnection(WebsocketConnection socket)
    {
        _logger.LogInformation("New websocket client {Id} connected", socket.Id);
        // The indexer overwrites any existing entry with the same id instead of failing.
        _connections[socket.Id] = socket;
        ClientConnected?.Invoke(this, new ConnectionEventArgs(socket));

        // The close handler is attached after ClientConnected is raised.
        socket.OnConnectionClosed += (sender, args) =>
        {
            // The entry is removed only while it still maps to this socket, so a newer connection
            // with the same id stays registered.
            _connections.TryRemove(new KeyValuePair<string, WebsocketConnection>(socket.Id, socket));
            // ClientDisconnected is raised even when TryRemove found the entry already replaced by
            // a newer connection.
            ClientDisconnected?.Invoke(this, new ConnectionEventArgs(socket));
        };
    }

    private ArraySegment<byte> SerializeMessage(IWebsocketMessage message)
    {
        var json = JsonSerializer.Serialize(message, message.GetType(), _serializationOptions);
        var buffer = Encoding.UTF8.GetBytes(json);
        return new ArraySegment<byte>(buffer, 0, buffer.Length);
    }

    public void Broadcast(IWebsocketMessage message)
    {
        if (!Utils.WebsocketMessageTierHelper.ShouldSendMessage(message, _featureProvider))
            return;

        var tasks = new List<Task>();
        var data = SerializeMessage(message);
        // No lock is taken. Enumerating the ConcurrentDictionary does not throw on concurrent
        // changes, but connections added or removed mid-loop may or may not receive the message.
        foreach (var (_, connection) in _connections)
        {
            tasks.Add(connection.SendData(data));
        }

        try
        {
            // Blocks until every send finishes. Failures are logged and not rethrown.
            Task.WaitAll([.. tasks]);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error broadcasting message");
        }
    }

    public async Task BroadcastAsync(IWebsocketMessage message)
    {
        if (!Utils.WebsocketMessageTierHelper.ShouldSendMessage(message, _featureProvider))
            return;

        var tasks = new List<Task>();
        var data = SerializeMessage(message);
        foreach (var (_, connection) in _connections)
        {
            tasks.Add(connection.SendData(data));
        }

        try
        {
            // Awaited version of the same flow. The exception WhenAll rethrows is logged, so
            // callers never see send errors.
            await Task.WhenAll([.. tasks]);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error broadcasting message");
        }
    }

    public void Close()
    {
        _logger.LogInformation("Closing Pregame Socket Server");
        var tasks = new List<Task>();

        // ToArray snapshots the connections, so entries removed while closing don't change which
        // connections get CloseAsync.
        foreach (var (_, connection) in _connections.ToArray())
        {
            tasks.Add(connection.CloseAsync());
        }

        try
        {
            // WaitAll returns false if the closes are not all done within 5000 ms. Shutdown then
            // continues anyway.
            if (
                !Task.WaitAll(
                    [.. tasks],
                    5000 // Timeout of 5 seconds
                )
            )
            {
                _logger.LogWarning("Timeout waiting for all pregame connections to close");
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error closing websocket connections");
        }

        // Clearing runs even after a timeout, so connections that have not finished closing are
        // also dropped from the registry.
        _connections.Clear();
        _logger.LogInformation("WebUI closed");
    }

    public IEnumerable<WebsocketConnection> GetConnectedClients()
    {
        // ConcurrentDictionary.Values returns a point-in-time copy, so later connects and
        // disconnects do not change the returned collection.
        return _connections.Values;
    }

    public void InvokeMessageReceived(
        WebsocketConnection sender,
        IWebsocketMessage message,
        Type messageType
    )
    {
        // The connection, not this server, is passed as the event sender, so handlers can reply to
        // the right client.
        MessageReceived?.Invoke(sender, new MessageReceivedEventArgs(message, messageType));
    }
}
