namespace MiviDex.Common.Http.WS;

/// <summary>
/// Names the connection that joined or left a socket server.
/// </summary>
public class ConnectionEventArgs : EventArgs
{
    public ConnectionEventArgs(WebsocketConnection connection)
    {
        Connection = connection;
    }

    public WebsocketConnection? Connection { get; }
}
