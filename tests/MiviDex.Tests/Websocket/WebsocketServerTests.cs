using System.Net.WebSockets;
using System.Text;
using Farsight;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.Data.AppState;
using MiviDex.Common.GameDataSource;
using MiviDex.Common.Http.WS;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.Config;
using MiviDex.GameLib.Ingame.State;
using MiviDex.Tests.Ingame;
using MiviDex.Web.Websocket;
using MiviDex.Web.Websocket.Messages.UI;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.Tests.Websocket;

/// <summary>
/// The /ws/minion server over a real loopback WebSocket.
/// </summary>
[Collection(LeagueConnectorCollection.Name)]
public sealed class WebsocketServerTests : IAsyncLifetime
{
    private ServiceProvider _services = null!;
    private IngameController _ingame = null!;
    private MinionWebSocketServer _server = null!;
    private SocketLoopbackHost _host = null!;

    public async Task InitializeAsync()
    {
        _services = new ServiceCollection()
            .AddSingleton<IGameDataSource, LocalFarsightDataSource>()
            .AddTransient<IngameState>()
            .BuildServiceProvider();
        _ingame = new IngameController(_services, new IngameConfigFile { PollingIntervalInMilliseconds = 20 },
            new AppStateContext(), NullLogger<IngameController>.Instance);
        _server = new MinionWebSocketServer(NullLogger<MinionWebSocketServer>.Instance, _ingame);
        _host = await SocketLoopbackHost.StartAsync(_server, "/ws/minion");
    }

    public async Task DisposeAsync()
    {
        await _host.DisposeAsync();
        _ingame.Dispose();
        await _services.DisposeAsync();
    }

    [Fact]
    public async Task A_started_game_sends_its_clock_to_the_client_as_json_with_its_type()
    {
        using var client = await _host.ConnectAsync();
        await _ingame.Enable(null, fromConfig: true);
        try
        {
            LeagueConnector.Connect(new GameInfo { GameTime = 120f, Heroes = [] });

            var json = await SocketLoopbackHost.ReceiveJsonAsync(client);
            Assert.Equal("game-resumed", json.GetProperty("type").GetString());
            Assert.Equal(120f, json.GetProperty("gameTime").GetSingle());
        }
        finally
        {
            LeagueConnector.Disconnect();
        }
    }

    [Fact]
    public async Task A_registered_message_from_the_client_is_raised_with_its_connection()
    {
        WebsocketMessageCollection.RegisterMessageType<DatabaseReloadedMessage>();
        var received = new TaskCompletionSource<(object? Sender, MessageReceivedEventArgs Args)>(TaskCreationOptions.RunContinuationsAsynchronously);
        _server.MessageReceived += (sender, e) => received.TrySetResult((sender, e));
        using var client = await _host.ConnectAsync();

        // An unknown type is dropped; the registered one after it still arrives.
        await client.SendAsync(Encoding.UTF8.GetBytes("{\"type\":\"no-such-message\"}"), WebSocketMessageType.Text, true, CancellationToken.None);
        await client.SendAsync(Encoding.UTF8.GetBytes("{\"type\":\"database-reloaded\"}"), WebSocketMessageType.Text, true, CancellationToken.None);

        var (sender, args) = await received.Task.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.IsType<DatabaseReloadedMessage>(args.Message);
        Assert.Same(_server.GetConnectedClients().Single(), sender);
    }

    [Fact]
    public async Task A_closed_connection_is_removed()
    {
        var disconnected = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        _server.ClientDisconnected += (_, _) => disconnected.TrySetResult();
        using var client = await _host.ConnectAsync();
        Assert.Single(_server.GetConnectedClients());

        await client.CloseAsync(WebSocketCloseStatus.NormalClosure, "bye", CancellationToken.None);

        await disconnected.Task.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Empty(_server.GetConnectedClients());
        Assert.Equal(WebSocketState.Closed, client.State);
    }

    [Fact]
    public async Task A_client_whose_message_never_ends_is_disconnected()
    {
        var disconnected = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        _server.ClientDisconnected += (_, _) => disconnected.TrySetResult();
        using var client = await _host.ConnectAsync();

        try
        {
            for (var i = 0; i < 64; i++)
                await client.SendAsync(new byte[64 * 1024], WebSocketMessageType.Text, false, CancellationToken.None);
        }
        catch (WebSocketException)
        {
            // The server ended the connection while fragments were still being sent.
        }

        await disconnected.Task.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Empty(_server.GetConnectedClients());
    }
}
