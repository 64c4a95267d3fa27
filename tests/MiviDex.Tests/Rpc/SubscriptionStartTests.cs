using MiviDex.Rpc;
using MiviDex.Rpc.Client;
using MiviDex.Rpc.Contracts;
using MiviDex.Rpc.Contracts.Generated;
using MiviDex.Web.Rpc;

namespace MiviDex.Tests.Rpc;

/// <summary>
/// A subscription whose stream has events ready at once (a replay from a seq): the server sends
/// them before its reply names the channel, on another lane.
/// </summary>
public sealed class SubscriptionStartTests
{
    [Fact]
    public async Task EventsSentAsTheSubscriptionStartsReachTheSubscriber()
    {
        var replay = new Replay();
        await using var server = await RpcLoopbackServer.StartAsync(register: router =>
        {
            router.RegisterDispatcher<IHostedDataRpc>(HostedDataRpcDispatcher.Instance);
            router.RegisterImplementationFactory(typeof(IHostedDataRpc), _ => replay);
        });
        await using var client = new RpcClient(new RpcClientOptions { Url = server.RpcUrl }, new HybridRpcSerializerProvider());
        await client.ConnectAsync(server.RpcUrl);

        // Whether the replayed event beats the subscribe reply is a race, so it is repeated on one
        // connection. Each round asks for a different seq, so an event left over from an earlier
        // round fails the equality check.
        for (var round = 0; round < 20; round++)
        {
            var received = new TaskCompletionSource<long>(TaskCreationOptions.RunContinuationsAsynchronously);
            var subscription = await client.SubscribeAsync<HostedChangeDto>("hosteddata.subscribe_changes",
                new SubscribeChanges_Args { Args = new HostedSubscribeArgsDto { WorkspaceId = "ws", SinceSeq = round } });
            // The handler is attached only after SubscribeAsync returns. The test therefore passes
            // only if an event that came ahead of the reply is still delivered to it.
            subscription.EventReceived += change => received.TrySetResult(change.Seq);
            // The replay answers SinceSeq + 1, so round 3 expects seq 4.
            Assert.Equal(round + 1, await received.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            await subscription.DisposeAsync();
        }
    }

    /// <summary>Replays the change after the asked seq at once, then stays open.</summary>
    private sealed class Replay : IHostedDataRpc
    {
        public Task<HostedSnapshotDto> GetSnapshot(string workspaceId) => throw new NotSupportedException();

        public RpcSubscription<HostedChangeDto> SubscribeChanges(HostedSubscribeArgsDto args) =>
            RpcSubscription<HostedChangeDto>.Create(() => Stream(args.SinceSeq));

        private static async IAsyncEnumerable<HostedChangeDto> Stream(long sinceSeq,
            [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken ct = default)
        {
            yield return new HostedChangeDto { WorkspaceId = "ws", Seq = sinceSeq + 1, EntityType = "team" };
            // Keeps the stream open until cancelled, so the subscription ends only when the client
            // disposes it.
            await Task.Delay(Timeout.Infinite, ct);
        }
    }
}
