using System.Net.WebSockets;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using MiviDex.Common.JsonConverters;

namespace MiviDex.Common.Http.WS;

/// <summary>
/// One client of a socket server. Sends are queued one at a time, as a WebSocket allows only one
/// send in flight. The receive loop runs from ConnectionClosed(): text messages whose type is
/// registered in <see cref="WebsocketMessageCollection"/> are handed to the server's
/// InvokeMessageReceived; OnConnectionClosed fires once when the socket ends.
/// </summary>
public class WebsocketConnection : IDisposable
{
    private const int ReceiveBufferSize = 4096;
    // Largest message a client may send; the clients' messages are small JSON.
    private const int MaxMessageSize = 1024 * 1024;

    /// <summary>
    /// The servers' message options: camelCase keys, matched without regard to case when reading.
    /// </summary>
    private static readonly JsonSerializerOptions SerializerOptions = JsonSerializerOptionsFactory.Create(null);

    private readonly IWebComponentSocketServer _server;
    private readonly WebSocket _socket;
    private readonly ILogger<WebsocketConnection> _logger;
    private readonly SemaphoreSlim _sendLock = new(1, 1);
    private readonly CancellationTokenSource _cts = new();
    private readonly Lock _receiveLock = new();
    private Task? _receiveLoop;
    private int _closedRaised;
    private int _disposed;

    public WebsocketConnection(IWebComponentSocketServer server, string id, WebSocket socket, ILogger<WebsocketConnection> logger)
    {
        _server = server;
        Id = id;
        _socket = socket;
        _logger = logger;
    }

    public string Id { get; }

    public event EventHandler? OnConnectionClosed;

    /// <summary>
    /// Starts the receive loop on the first call and returns it; the task ends when the socket
    /// closes, fails or is disposed.
    /// </summary>
    public Task ConnectionClosed()
    {
        using (_receiveLock.EnterScope())
        {
            return _receiveLoop ??= ReceiveLoop();
        }
    }

    public Task SendMessage(IWebsocketMessage message)
    {
        var bytes = JsonSerializer.SerializeToUtf8Bytes(message, message.GetType(), SerializerOptions);
        return SendData(new ArraySegment<byte>(bytes));
    }

    /// <summary>
    /// Sends one text frame. A socket that is no longer open is skipped.
    /// </summary>
    public async Task SendData(ArraySegment<byte> data)
    {
        await _sendLock.WaitAsync();
        try
        {
            if (_socket.State != WebSocketState.Open)
                return;
            await _socket.SendAsync(data, WebSocketMessageType.Text, true, _cts.Token);
        }
        finally
        {
            _sendLock.Release();
        }
    }

    /// <summary>
    /// Sends the close frame; the receive loop ends when the client answers it.
    /// </summary>
    public async Task CloseAsync()
    {
        if (_socket.State is not (WebSocketState.Open or WebSocketState.CloseReceived))
            return;

        await _sendLock.WaitAsync();
        try
        {
            if (_socket.State is WebSocketState.Open or WebSocketState.CloseReceived)
                await _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Closing", CancellationToken.None);
        }
        finally
        {
            _sendLock.Release();
        }
    }

    private async Task ReceiveLoop()
    {
        var buffer = new byte[ReceiveBufferSize];
        using var message = new MemoryStream();
        try
        {
            while (_socket.State is WebSocketState.Open or WebSocketState.CloseSent)
            {
                var result = await _socket.ReceiveAsync(new ArraySegment<byte>(buffer), _cts.Token);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    // Answers the client's close; after our own close frame the socket is closed now.
                    if (_socket.State == WebSocketState.CloseReceived)
                        await CloseAsync();
                    break;
                }

                if (message.Length + result.Count > MaxMessageSize)
                {
                    await CloseAsync();
                    break;
                }

                message.Write(buffer, 0, result.Count);
                if (!result.EndOfMessage)
                    continue;

                if (result.MessageType == WebSocketMessageType.Text)
                    Dispatch(message.GetBuffer().AsSpan(0, (int)message.Length));
                message.SetLength(0);
            }
        }
        catch (Exception e) when (e is WebSocketException or OperationCanceledException or ObjectDisposedException)
        {
            _logger.LogDebug(e, "Websocket connection {Id} ended", Id);
        }
        finally
        {
            RaiseClosed();
        }
    }

    private void Dispatch(ReadOnlySpan<byte> json)
    {
        try
        {
            string? type;
            using (var document = JsonDocument.Parse(json.ToArray()))
            {
                type = ReadType(document.RootElement);
            }

            if (type == null || !WebsocketMessageCollection.TryGetMessageType(type, out var messageType))
            {
                _logger.LogDebug("Websocket client {Id} sent unknown message type {Type}", Id, type);
                return;
            }

            var message = (IWebsocketMessage?)JsonSerializer.Deserialize(json, messageType, SerializerOptions);
            if (message == null)
                return;
            _server.InvokeMessageReceived(this, message, messageType);
        }
        catch (JsonException e)
        {
            _logger.LogWarning(e, "Websocket client {Id} sent a malformed message", Id);
        }
        catch (Exception e)
        {
            // A failing handler is logged and does not end the connection.
            _logger.LogError(e, "Error handling message from websocket client {Id}", Id);
        }
    }

    private static string? ReadType(JsonElement root)
    {
        if (root.ValueKind != JsonValueKind.Object)
            return null;
        foreach (var property in root.EnumerateObject())
        {
            if (string.Equals(property.Name, "type", StringComparison.OrdinalIgnoreCase) &&
                property.Value.ValueKind == JsonValueKind.String)
                return property.Value.GetString();
        }

        return null;
    }

    private void RaiseClosed()
    {
        if (Interlocked.Exchange(ref _closedRaised, 1) != 0)
            return;
        OnConnectionClosed?.Invoke(this, EventArgs.Empty);
    }

    public void Dispose()
    {
        if (Interlocked.Exchange(ref _disposed, 1) != 0)
            return;
        _cts.Cancel();
        _socket.Abort();
        _socket.Dispose();
        // A connection disposed before its receive loop ran still reports that it has closed.
        using (_receiveLock.EnterScope())
        {
            if (_receiveLoop == null)
                RaiseClosed();
        }
        GC.SuppressFinalize(this);
    }
}
