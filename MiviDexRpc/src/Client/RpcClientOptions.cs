namespace MiviDex.Rpc.Client;

/// <summary>
/// Settings of an <see cref="RpcClient"/>: where it connects and how it reconnects after the link
/// drops.
/// </summary>
public class RpcClientOptions
{
    /// <summary>WebSocket address of the RPC server, such as <c>ws://127.0.0.1:9001/ws/rpc</c>.</summary>
    public string Url { get; set; } = "";

    /// <summary>Reconnect on its own when a connection that was not closed on purpose drops.</summary>
    public bool AutoReconnect { get; set; }

    /// <summary>Reconnect attempts before giving up; 0 means no limit.</summary>
    public int MaxReconnectAttempts { get; set; }

    /// <summary>Doubles the delay between attempts (up to 30 s) instead of waiting one second each time.</summary>
    public bool UseExponentialBackoff { get; set; }
}
