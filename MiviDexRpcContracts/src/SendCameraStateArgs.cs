/*
 * Wraps one CameraSyncStateDto as an RpcTable argument; State starts null.
 */
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

[RpcTable]
public class SendCameraStateArgs
{
    public CameraSyncStateDto State { get; set; }
}
