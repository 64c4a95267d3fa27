using System.Text.Json;
using Microsoft.Extensions.Logging;
using MiviDex.Common.JsonConverters;

namespace MiviDex.Common.Http.WS;

/// <summary>
/// The plain socket server: keeps its connections keyed by id under _connectionsLock, drops each
/// one when it closes, and sends every message to all of them. Servers that need more (their own
/// serializer options or a tier check) derive from it.
/// </summary>
public class DefaultWebComponentSocketServer<T> : IWebComponentSocketServer
{
    /// <summary>
    /// Static, so there is one instance per closed type T, reused for every send.
    /// </summary>
    private static readonly JsonSerializerOptions SerializerOptions = JsonSerializerOptionsFactory.Create(null);

    protected readonly ILogger<T> _logger;
    protected readonly Dictionary<string, WebsocketConnection> _connections = new();
    protected readonly Lock _connectionsLock = new();

    public event EventHandler<MessageReceivedEventArgs>? MessageReceived;
    public event EventHandler<ConnectionEventArgs>? ClientConnected;
    public event EventHandler<ConnectionEventArgs>? ClientDisconnected;

    public DefaultWebComponentSocketServer(ILogger<T> logger)
    {
        _logger = logger;
    }

    public virtual void AddWebsocketConnection(WebsocketConnection socket)
    {
        _logger.LogInformation("[{Type}] New websocket client {Id} connected", typeof(T).Name, socket.Id);
        using (_connectionsLock.EnterScope())
        {
            // The indexer is used rather than Add, so a reconnect under an existing id replaces
            // the old socket instead of throwing.
            _connections[socket.Id] = socket;
        }

        socket.OnConnectionClosed += (_, _) =>
        {
            using (_connectionsLock.EnterScope())
            {
                // A reconnect under the same id may have replaced this entry; only this socket
                // is taken out.
                if (!_connections.TryGetValue(socket.Id, out var current) || current != socket)
                    return;
                _connections.Remove(socket.Id);
            }

            _logger.LogDebug("[{Type}] Client {Id} removed", typeof(T).Name, socket.Id);
            // Raised after the lock is released, so handlers do not hold up other threads that
            // add, remove or broadcast.
            ClientDisconnected?.Invoke(this, new ConnectionEventArgs(socket));
        };

        // Raised outside the lock for the same reason as ClientDisconnected.
        ClientConnected?.Invoke(this, new ConnectionEventArgs(socket));
    }

    private List<Task> SendToAll(IWebsocketMessage message)
    {
        // Serialized once by runtime type, so a derived message's own properties are included and
        // every client gets the same bytes.
        var json = JsonSerializer.SerializeToUtf8Bytes(message, message.GetType(), SerializerOptions);
        var data = new ArraySegment<byte>(json);
        var tasks = new List<Task>();
        // Sends are only started while holding the lock. They are awaited after release, so a slow
        // client does not block the lock.
        using (_connectionsLock.EnterScope())
        {
            foreach (var (_, connection) in _connections)
            {
                tasks.Add(connection.SendData(data));
            }
        }

        return tasks;
    }

    public void Broadcast(IWebsocketMessage message)
    {
        var tasks = SendToAll(message);
        try
        {
            // Blocks the caller until every send finishes. A failure from any client arrives as an
            // AggregateException and is logged, not thrown.
            Task.WaitAll([.. tasks]);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "[{Type}] Error broadcasting message", typeof(T).Name);
        }
    }

    public async Task BroadcastAsync(IWebsocketMessage message)
    {
        var tasks = SendToAll(message);
        try
        {
            // Awaiting WhenAll rethrows only the first fault, so only that one is logged.
            await Task.WhenAll(tasks);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "[{Type}] Error broadcasting message", typeof(T).Name);
        }
    }

    /// <summary>
    /// Sends every client the close frame, waiting at most 5 seconds, then forgets them all.
    /// </summary>
    public virtual void Close()
    {
        _logger.LogInformation("[{Type}] Closing socket server", typeof(T).Name);
        List<Task> tasks;
        using (_connectionsLock.EnterScope())
        {
            // The CloseAsync calls are started under the lock and waited on outside it.
            tasks = _connections.Values.Select(c => c.CloseAsync()).ToList();
        }

        try
        {
            // Capped at 5000 ms. On timeout the connections are still cleared below.
            if (!Task.WaitAll([.. tasks], 5000))
                _logger.LogWarning("[{Type}] Timeout waiting for all connections to close", typeof(T).Name);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "[{Type}] Error closing websocket connections", typeof(T).Name);
        }

        using (_connectionsLock.EnterScope())
        {
            // This also clears connections whose close failed or timed out.
            _connections.Clear();
        }
    }

    public IEnumerable<WebsocketConnection> GetConnectedClients()
    {
        using (_connectionsLock.EnterScope())
        {
            // Returns a copy, so callers can enumerate it without holding the lock.
            return [.. _connections.Values];
        }
    }

    public void InvokeMessageReceived(WebsocketConnection sender, IWebsocketMessage message, Type messageType)
    {
        MessageReceived?.Invoke(sender, new MessageReceivedEventArgs(message, messageType));
    }
}
