/*
 * Exposes the broadcast RPC client, which may be null, an event carrying each newly created
 * client, the connection state and the last error text, which may also be null.
 */
using MiviDex.Rpc.Client;

namespace MiviDex.Web.Services;

public interface IBroadcastRpcConnection
{
    RpcClient? RpcClient { get; }

    event Action<RpcClient>? RpcClientCreated;

    BroadcastConnectionState State { get; }

    string? LastError { get; }
}

public enum BroadcastConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Reconnecting,
    Unreachable
}
