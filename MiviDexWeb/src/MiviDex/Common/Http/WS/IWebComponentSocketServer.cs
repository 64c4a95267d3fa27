namespace MiviDex.Common.Http.WS;

/// <summary>
/// One WebSocket channel (/ws/ui, /ws/pre, ...): it keeps the connections that Startup hands it and
/// sends messages to all of them. Messages that clients send come back through InvokeMessageReceived
/// and are raised as MessageReceived, with the client connection as sender.
/// </summary>
public interface IWebComponentSocketServer
{
    event EventHandler<MessageReceivedEventArgs>? MessageReceived;
    event EventHandler<ConnectionEventArgs>? ClientConnected;
    event EventHandler<ConnectionEventArgs>? ClientDisconnected;

    void AddWebsocketConnection(WebsocketConnection socket);

    void Broadcast(IWebsocketMessage message);

    Task BroadcastAsync(IWebsocketMessage message);

    void Close();

    IEnumerable<WebsocketConnection> GetConnectedClients();

    void InvokeMessageReceived(WebsocketConnection sender, IWebsocketMessage message, Type messageType);
}
