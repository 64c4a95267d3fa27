// Stand-in for TwitchLib (not served here): a chat client that signs in to Twitch chat over IRC on
// a WebSocket, joins one channel, answers the server's PINGs and raises OnMessageReceived for each
// chat message.
using TwitchLib.Client.Enums;
using TwitchLib.Client.Events;
using TwitchLib.Client.Models;
using TwitchLib.Communication.Clients;
using TwitchLib.Communication.Events;

namespace TwitchLib.Client;

/// <summary>
/// Only PING and PRIVMSG are acted on in this stub and every other command is dropped, whereas
/// TwitchLib raises its own events for joins, notices and the like.
/// </summary>
public class TwitchClient
{
    private readonly WebSocketClient _socket;
    private ConnectionCredentials? _credentials;
    private string? _channel;
    private CancellationTokenSource? _readCts;
    private Task? _readLoop;

    public TwitchClient(WebSocketClient socket)
    {
        _socket = socket;
    }

    public event AsyncEventHandler<OnMessageReceivedArgs>? OnMessageReceived;

    public bool IsConnected => _socket.IsConnected;

    public void Initialize(ConnectionCredentials credentials, string channel)
    {
        _credentials = credentials;
        _channel = channel.ToLowerInvariant();
    }

    /// <summary>
    /// Signs in and joins the channel given to Initialize; messages are read in the background
    /// until DisconnectAsync.
    /// </summary>
    public async Task ConnectAsync()
    {
        if (_credentials == null || _channel == null)
        {
            throw new InvalidOperationException("Initialize must be called before ConnectAsync");
        }

        await _socket.OpenAsync();
        await _socket.SendAsync("CAP REQ :twitch.tv/tags twitch.tv/commands");
        await _socket.SendAsync($"PASS {_credentials.TwitchOAuth}");
        await _socket.SendAsync($"NICK {_credentials.TwitchUsername}");
        await _socket.SendAsync($"JOIN #{_channel}");

        _readCts = new CancellationTokenSource();
        var token = _readCts.Token;
        _readLoop = Task.Run(() => ReadLoop(token));
    }

    public async Task DisconnectAsync()
    {
        _readCts?.Cancel();
        await _socket.CloseAsync();
        if (_readLoop != null)
        {
            try
            {
                await _readLoop;
            }
            catch (OperationCanceledException)
            {
                // stopped on purpose
            }
        }

        _readLoop = null;
    }

    /// <summary>
    /// A closed socket or a null frame ends reading without any event here, while TwitchLib raises
    /// OnDisconnected.
    /// </summary>
    private async Task ReadLoop(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            string? frame;
            try
            {
                frame = await _socket.ReceiveAsync(ct);
            }
            catch (Exception) when (ct.IsCancellationRequested || !_socket.IsConnected)
            {
                return;
            }

            if (frame == null)
            {
                return;
            }

            // One frame may carry several IRC lines.
            foreach (var line in frame.Split("\r\n", StringSplitOptions.RemoveEmptyEntries))
            {
                await HandleLine(line);
            }
        }
    }

    private async Task HandleLine(string line)
    {
        var (command, tags, prefix, parameters, trailing) = Parse(line);
        switch (command)
        {
            case IrcCommand.Ping:
                await _socket.SendAsync($"PONG :{trailing}");
                break;
            case IrcCommand.PrivMsg:
                var handler = OnMessageReceived;
                if (handler == null)
                {
                    return;
                }

                var username = prefix.Split('!')[0];
                var message = new ChatMessage(
                    tags.GetValueOrDefault("user-id", username),
                    username,
                    parameters.TrimStart('#'),
                    trailing);
                await handler(this, new OnMessageReceivedArgs(message));
                break;
        }
    }

    /// <summary>
    /// Splits "@tags :prefix COMMAND params :trailing" into its parts; every part but the command
    /// may be missing.
    /// </summary>
    private static (IrcCommand Command, Dictionary<string, string> Tags, string Prefix, string Parameters, string Trailing)
        Parse(string line)
    {
        var tags = new Dictionary<string, string>();
        var rest = line;
        if (rest.StartsWith('@'))
        {
            var end = rest.IndexOf(' ');
            foreach (var tag in rest[1..(end < 0 ? rest.Length : end)].Split(';'))
            {
                var eq = tag.IndexOf('=');
                tags[eq < 0 ? tag : tag[..eq]] = eq < 0 ? string.Empty : tag[(eq + 1)..];
            }

            rest = end < 0 ? string.Empty : rest[(end + 1)..];
        }

        var prefix = string.Empty;
        if (rest.StartsWith(':'))
        {
            var end = rest.IndexOf(' ');
            prefix = rest[1..(end < 0 ? rest.Length : end)];
            rest = end < 0 ? string.Empty : rest[(end + 1)..];
        }

        var trailing = string.Empty;
        var trailingAt = rest.IndexOf(" :", StringComparison.Ordinal);
        if (trailingAt >= 0)
        {
            trailing = rest[(trailingAt + 2)..];
            rest = rest[..trailingAt];
        }
        else if (rest.StartsWith(':'))
        {
            trailing = rest[1..];
            rest = string.Empty;
        }

        var space = rest.IndexOf(' ');
        var name = space < 0 ? rest : rest[..space];
        var parameters = space < 0 ? string.Empty : rest[(space + 1)..];
        var command = name switch
        {
            "PRIVMSG" => IrcCommand.PrivMsg,
            "PING" => IrcCommand.Ping,
            _ => IrcCommand.Unknown
        };
        return (command, tags, prefix, parameters, trailing);
    }
}
