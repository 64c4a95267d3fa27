using System.Threading.Channels;
using Farsight;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Config;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;
using MiviDex.Rpc.Contracts.Generated;
using MiviDex.Tests.Ingame;
using MiviDex.Tests.Rpc;
using MiviDex.Web.Services;

namespace MiviDex.Tests.Streams;

/// <summary>
/// Tests in this collection share the static LeagueConnector and its LastCameraTarget, so they must
/// not run in parallel with each other.
/// </summary>
[Collection(LeagueConnectorCollection.Name)]
public class CameraReceiveTests
{
    /// <summary>
    /// Bounds every wait, so a frame that never arrives fails the test instead of hanging the run.
    /// </summary>
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    [Fact]
    public async Task Host_camera_from_the_room_moves_the_game_camera()
    {
        var room = new CameraRoom();
        await using var server = await RpcLoopbackServer.StartAsync(register: router =>
        {
            router.RegisterDispatcher<IGameRpc>(GameRpcDispatcher.Instance);
            // Every call resolves to this one room, so frames the test sends reach the
            // subscription the service opens.
            router.RegisterImplementationFactory(typeof(IGameRpc), _ => room);
        });
        await using var hub = new HubConnectionService(new ServerConnectionConfig(), NullLogger<HubConnectionService>.Instance);
        await hub.ConnectAsync(server.RpcUrl).WaitAsync(Timeout);
        var status = new MirrorSyncStatus();
        var receive = new CameraReceiveService(NullLogger<CameraReceiveService>.Instance, hub, new CredentialsConfig(), status);

        LeagueConnector.Connect();
        try
        {
            Assert.True(await receive.StartReceiving("room-1"));
            // Send writes only to channels that already exist, so a frame sent before the service
            // subscribes would be lost.
            await WaitUntil(() => room.Subscribers > 0);

            // A frame with a non-finite value is dropped; the next good frame is the first forwarded.
            room.Send(new CameraSyncStateDto { RoomName = "room-1", SchemaVersion = 1, PosX = float.NaN });
            room.Send(new CameraSyncStateDto { RoomName = "room-1", SchemaVersion = 1, Sequence = 40, PosX = 7100, PosY = 50, PosZ = 7200 });
            await WaitUntil(() => LeagueConnector.LastCameraTarget is not null);
            Assert.Equal((7100f, 50f, 7200f, 1u), LeagueConnector.LastCameraTarget);
            Assert.True(status.CameraLastUpdateUtc > 0);

            await receive.StopReceiving();
            Assert.False(status.CameraFollowEnabled);
        }
        finally
        {
            LeagueConnector.Disconnect();
        }
    }

    private static async Task WaitUntil(Func<bool> condition)
    {
        // When the token fires, Task.Delay throws and fails the test after Timeout.
        using var cts = new CancellationTokenSource(Timeout);
        while (!condition()) await Task.Delay(20, cts.Token);
    }

    /// <summary>The broadcast server's camera relay: what is sent to a room reaches its subscribers.</summary>
    private sealed class CameraRoom : IGameRpc
    {
        private readonly List<Channel<CameraSyncStateDto>> _subscribers = [];

        public int Subscribers
        {
            get { lock (_subscribers) return _subscribers.Count; }
        }

        public void Send(CameraSyncStateDto state)
        {
            lock (_subscribers)
            {
                // TryWrite on an unbounded channel does not block, so holding the lock here cannot
                // stall on a slow reader.
                foreach (var subscriber in _subscribers) subscriber.Writer.TryWrite(state);
            }
        }

        public Task SendCameraState(CameraSyncStateDto state)
        {
            Send(state);
            return Task.CompletedTask;
        }

        public RpcSubscription<CameraSyncStateDto> SubscribeCameraState(string roomName)
            => RpcSubscription<CameraSyncStateDto>.Create(() => Stream(roomName));

        private async IAsyncEnumerable<CameraSyncStateDto> Stream(string roomName,
            [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken ct = default)
        {
            // Each subscriber gets its own channel; the room filter runs on the reading side, so
            // frames for other rooms are read and dropped.
            var channel = Channel.CreateUnbounded<CameraSyncStateDto>();
            lock (_subscribers) _subscribers.Add(channel);
            try
            {
                await foreach (var state in channel.Reader.ReadAllAsync(ct))
                {
                    if (state.RoomName == roomName) yield return state;
                }
            }
            finally
            {
                // Runs when the consumer cancels or stops enumerating, so Send stops writing to a
                // channel nobody reads.
                lock (_subscribers) _subscribers.Remove(channel);
            }
        }

        public Task SendMirrorState(GameMirrorStateDto state) => Task.CompletedTask;

        public RpcSubscription<GameMirrorStateDto> SubscribeMirrorState(string roomName)
            => throw new NotSupportedException();

        public Task<RoomMemberDto> GetActiveHost(string roomName) => Task.FromResult(new RoomMemberDto());
    }
}
