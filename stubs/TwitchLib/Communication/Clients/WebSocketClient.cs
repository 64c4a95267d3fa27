// Stand-in for TwitchLib (not served here): the WebSocket transport the chat client speaks IRC
// over, one IRC line batch a text frame.
using System.Net.WebSockets;
using System.Text;

namespace TwitchLib.Communication.Clients;

public class WebSocketClient
{
    /// <summary>
    /// Twitch's chat server; callers that hold another address in their settings pass it in.
    /// </summary>
    public const string DefaultServer = "wss://irc-ws.chat.twitch.tv:443";

    private ClientWebSocket? _socket;

    public WebSocketClient(string? server = null)
    {
        Server = new Uri(string.IsNullOrEmpty(server) ? DefaultServer : server);
    }

    public Uri Server { get; }

    public bool IsConnected => _socket?.State == WebSocketState.Open;

    public async Task OpenAsync(CancellationToken ct = default)
    {
        _socket?.Dispose();
        _socket = new ClientWebSocket();
        await _socket.ConnectAsync(Server, ct);
    }

    public Task SendAsync(string text, CancellationToken ct = default)
    {
        if (_socket == null)
        {
            throw new InvalidOperationException("Not connected");
        }

        return _socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, ct);
    }

    /// <summary>
    /// Reads the next whole text message; null once the server closed the connection.
    /// </summary>
    public async Task<string?> ReceiveAsync(CancellationToken ct)
    {
        if (_socket == null)
        {
            return null;
        }

        var buffer = new byte[8192];
        using var message = new MemoryStream();
        while (true)
        {
            var result = await _socket.ReceiveAsync(buffer, ct);
            if (result.MessageType == WebSocketMessageType.Close)
            {
                return null;
            }

            message.Write(buffer, 0, result.Count);
            if (result.EndOfMessage)
            {
                return Encoding.UTF8.GetString(message.ToArray());
            }
        }
    }

    public async Task CloseAsync()
    {
        var socket = _socket;
        _socket = null;
        if (socket == null)
        {
            return;
        }

        try
        {
            if (socket.State == WebSocketState.Open)
            {
                using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5));
                await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, timeout.Token);
            }
        }
        catch (Exception e) when (e is WebSocketException or OperationCanceledException)
        {
            // the server went away first; nothing left to close
        }
        finally
        {
            socket.Dispose();
        }
    }
}
