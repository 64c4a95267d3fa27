/*
 * Reads a workspace snapshot and subscribes to changes; the subscription takes an argument object
 * rather than an id.
 */
namespace MiviDex.Rpc.Contracts;

[FlatBuffersRpc("hosteddata")]
public interface IHostedDataRpc
{
    Task<HostedSnapshotDto> GetSnapshot(string workspaceId);
    
    [RpcSubscribe]
    RpcSubscription<HostedChangeDto> SubscribeChanges(
        HostedSubscribeArgsDto args);
}
