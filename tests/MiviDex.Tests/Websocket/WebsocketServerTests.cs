using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Farsight;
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
/// The /ws/minion server behind Kestrel on a free loopback port, its connections accepted the way
/// Startup's AcceptSocketConnection does, and a real WebSocket client.
/// </summary>
[Collection(LeagueConnectorCollection.Name)]
public sealed class WebsocketServerTests : IAsyncLifetime
{
    private ServiceProvider _services = null!;
    private IngameController _ingame = null!;
    private MinionWebSocketServer _server = null!;
    private WebApplication _app = null!;
    private Uri _url = null!;

    public async Task InitializeAsync()
    {
        _services = new ServiceCollection()
            .AddSingleton<IGameDataSource, LocalFarsightDataSource>()
            .AddTransient<IngameState>()
            .BuildServiceProvider();
        _ingame = new IngameController(_services, new IngameConfigFile { PollingIntervalInMilliseconds = 20 },
            new AppStateContext(), NullLogger<IngameController>.Instance);
        _server = new MinionWebSocketServer(NullLogger<MinionWebSocketServer>.Instance, _ingame);

        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        _app = builder.Build();
        _app.UseWebSockets();
        _app.Map("/ws/minion", Accept);
        await _app.StartAsync();
        var address = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        _url = new Uri(address.Replace("http://", "ws://") + "/ws/minion");
    }

    private async Task Accept(HttpContext context)
    {
        var websocket = await context.WebSockets.AcceptWebSocketAsync();
        var connection = new WebsocketConnection(_server, context.Connection.Id, websocket, NullLogger<WebsocketConnection>.Instance);
        _server.AddWebsocketConnection(connection);
        await connection.ConnectionClosed();
        await connection.CloseAsync();
        connection.Dispose();
    }

    public async Task DisposeAsync()
    {
        await _app.DisposeAsync();
        _ingame.Dispose();
        await _services.DisposeAsync();
    }

    private async Task<ClientWebSocket> ConnectAsync()
    {
        var connected = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        _server.ClientConnected += (_, _) => connected.TrySetResult();
        var client = new ClientWebSocket();
        await client.ConnectAsync(_url, CancellationToken.None);
        await connected.Task.WaitAsync(TimeSpan.FromSeconds(5));
        return client;
    }

    private static async Task<JsonElement> ReceiveJsonAsync(ClientWebSocket client)
    {
        var buffer = new byte[8192];
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(5));
        var result = await client.ReceiveAsync(buffer, cts.Token);
        Assert.Equal(WebSocketMessageType.Text, result.MessageType);
        return JsonDocument.Parse(buffer.AsMemory(0, result.Count)).RootElement.Clone();
    }

    [Fact]
    public async Task A_started_game_sends_its_clock_to_the_client_as_json_with_its_type()
    {
        using var client = await ConnectAsync();
        await _ingame.Enable(null, fromConfig: true);
        try
        {
            LeagueConnector.Connect(new GameInfo { GameTime = 120f, Heroes = [] });

            var json = await ReceiveJsonAsync(client);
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
        using var client = await ConnectAsync();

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
        using var client = await ConnectAsync();
        Assert.Single(_server.GetConnectedClients());

        await client.CloseAsync(WebSocketCloseStatus.NormalClosure, "bye", CancellationToken.None);

        await disconnected.Task.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Empty(_server.GetConnectedClients());
        Assert.Equal(WebSocketState.Closed, client.State);
    }
}
