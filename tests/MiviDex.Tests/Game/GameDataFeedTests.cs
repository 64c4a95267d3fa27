using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Common.Config;
using MiviDex.GameLib;
using MiviDex.Rpc;
using MiviDex.Tests.Database;
using MiviDex.Tests.Rpc;
using MiviDex.Web.Dtos;
using MiviDex.Web.Rpc;
using MiviDex.Web.Services;

namespace MiviDex.Tests.Game;

/// <summary>
/// The game-data feed (GameDataFeedBridge) publishes the game's state to the caster room on the
/// broadcast server it is connected to; here the server is a loopback RPC server whose game-data
/// room records what arrives.
/// </summary>
[Collection(DatabaseCollection.Name)]
public class GameDataFeedTests
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    [Fact]
    public async Task A_started_session_publishes_the_game_status_to_its_room_and_clears_the_room_when_stopped()
    {
        var room = new GameDataRoom();
        // Only a router hook is given; the room object serves as both dispatcher and
        // implementation.
        await using var server = await RpcLoopbackServer.StartAsync(register: router =>
        {
            router.RegisterDispatcher<IGameDataRoom>(room);
            // The factory always hands back the same room instance.
            router.RegisterImplementationFactory(typeof(IGameDataRoom), _ => room);
        });
        await using var host = await DatabaseTestHost.StartAsync(services =>
        {
            services.AddGameLib();
            services.AddSingleton(new ServerConnectionConfig());
            services.AddSingleton<HubConnectionService>();
            services.AddSingleton<IRpcSerializerProvider>(new HybridRpcSerializerProvider());
            services.AddSingleton<RoomSessionCoordinator>();
            services.AddSingleton<GameDataFeedBridge>();
        });
        var bridge = host.Get<GameDataFeedBridge>();

        // Without a server connection no session starts.
        Assert.False(await bridge.StartSessionAsync("room-1"));
        Assert.Null(bridge.CurrentRoomName);

        // Connecting the hub first is what lets the session start.
        await host.Get<HubConnectionService>().ConnectAsync(server.RpcUrl).WaitAsync(Timeout);
        Assert.True(await bridge.StartSessionAsync("room-1"));

        // The current game status is the first snapshot of the session.
        var published = await room.Published.Reader.ReadAsync().AsTask().WaitAsync(Timeout);
        // The first message of a session is a snapshot with revision 1 on the "in" feed.
        Assert.Equal(("room-1", "in", "gameStatus", true, 1UL), (published.RoomName, published.Feed, published.MessageType, published.IsSnapshot, published.Revision));
        Assert.Equal(0, JsonDocument.Parse(published.PayloadJson).RootElement.GetProperty("gameState").GetInt32());

        await bridge.StopSessionAsync();
        // Stopping the session clears the room by the same name it started with.
        Assert.Equal("room-1", await room.Cleared.Task.WaitAsync(Timeout));
        Assert.Null(bridge.CurrentRoomName);
    }

    /// <summary>
    /// A marker with no members: it only gives the router a contract type to key the dispatcher by.
    /// </summary>
    public interface IGameDataRoom;

    /// <summary>The broadcast server's game-data service: records each publish and clear.</summary>
    private sealed class GameDataRoom : IRpcDispatcher, IGameDataRoom
    {
        /// <summary>
        /// Unbounded, so TryWrite never fails and no publish is dropped.
        /// </summary>
        public System.Threading.Channels.Channel<GameDataMessageDto> Published { get; } = System.Threading.Channels.Channel.CreateUnbounded<GameDataMessageDto>();

        /// <summary>
        /// Only the first clear is recorded; later ones are ignored.
        /// </summary>
        public TaskCompletionSource<string> Cleared { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>
        /// Maps the two method names to their argument types; InvokeAsync switches on those types,
        /// not on the method name.
        /// </summary>
        public IReadOnlyDictionary<string, Type> ParameterTypes { get; } = new Dictionary<string, Type>
        {
            ["gamedata.publish"] = typeof(GameDataPublishArgs),
            ["gamedata.clear"] = typeof(GameDataClearArgs),
        };

        public Task<object?> InvokeAsync(object implementation, string method, object? args)
        {
            switch (args)
            {
                // A publish whose Msg is null is ignored.
                case GameDataPublishArgs { Msg: { } msg }: Published.Writer.TryWrite(msg); break;
                case GameDataClearArgs clear: Cleared.TrySetResult(clear.RoomName); break;
            }
            // Both methods answer null.
            return Task.FromResult<object?>(null);
        }

        public bool IsSubscription(string method) => false;

        public string GetChannel(string method) => method + ".events";

        /// <summary>
        /// No method needs authentication, so the hub reaches the room without credentials.
        /// </summary>
        public bool RequiresAuth(string method) => false;
    }
}
