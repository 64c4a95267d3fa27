/*
 * Wraps one GameMirrorStateDto as an RpcTable argument; State starts null.
 */
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

[RpcTable]
public class SendMirrorStateArgs
{
    public GameMirrorStateDto State { get; set; }
}
