using System.Net;
using System.Net.WebSockets;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Rpc;
using MiviDex.Rpc.Client;
using MiviDex.Rpc.Contracts;
using MiviDex.Web.Rpc;

namespace MiviDex.Tests.Rpc;

public class RpcRuntimeTests
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    private static async Task<RpcClient> ConnectAsync(RpcLoopbackServer server)
    {
        var client = new RpcClient(new RpcClientOptions { Url = server.RpcUrl }, new HybridRpcSerializerProvider());
        await client.ConnectAsync(server.RpcUrl);
        return client;
    }

    [Fact]
    public async Task Request_reaches_the_registered_service_and_its_answer_comes_back()
    {
        await using var server = await RpcLoopbackServer.StartAsync();
        await using var client = await ConnectAsync(server);

        var answer = await client.CallAsync<string>("ping.echo", "hello").WaitAsync(Timeout);

        Assert.Equal("echo: hello", answer);
    }

    [Fact]
    public async Task Unknown_method_and_missing_payload_come_back_as_rpc_errors()
    {
        await using var server = await RpcLoopbackServer.StartAsync();
        await using var client = await ConnectAsync(server);

        var unknown = await Assert.ThrowsAsync<RpcException>(() => client.CallAsync<string>("ping.nope", "x").WaitAsync(Timeout));
        Assert.Equal(404, unknown.Code);

        var empty = await Assert.ThrowsAsync<RpcException>(() => client.CallRawAsync("ping.echo", Array.Empty<byte>()).WaitAsync(Timeout));
        Assert.Equal(400, empty.Code);

        // The connection stays usable after an error.
        Assert.Equal("echo: again", await client.CallAsync<string>("ping.echo", "again").WaitAsync(Timeout));
    }

    [Fact]
    public async Task Subscription_receives_published_events_and_stops_after_unsubscribe()
    {
        await using var server = await RpcLoopbackServer.StartAsync();
        await using var client = await ConnectAsync(server);

        var subscription = await client.SubscribeAsync<DrawingEventDto>("drawing.subscribe_drawing_events", "room-1").WaitAsync(Timeout);
        Assert.Equal("drawing.events", subscription.Channel);
        var received = new TaskCompletionSource<DrawingEventDto>(TaskCreationOptions.RunContinuationsAsynchronously);
        subscription.EventReceived += evt => received.TrySetResult(evt);

        await WaitUntil(() => server.Drawing.SubscriberCount == 1);
        await client.CallAsync("drawing.send_event", new MiviDex.Rpc.Contracts.Generated.SendEvent_Args
        {
            Evt = new DrawingEventDto { RoomName = "room-1", EventType = "stroke", StrokeId = "s1", Points = [new Vector3Dto { X = 1, Y = 2, Z = 3 }] },
        }).WaitAsync(Timeout);

        var evt = await received.Task.WaitAsync(Timeout);
        Assert.Equal("s1", evt.StrokeId);
        Assert.Equal(3f, Assert.Single(evt.Points).Z);

        await subscription.DisposeAsync();
        await server.Drawing.SubscriberEnded.Task.WaitAsync(Timeout);
        Assert.Equal(0, server.Drawing.SubscriberCount);
    }

    [Fact]
    public async Task Pairing_token_is_checked_at_the_upgrade()
    {
        await using var server = await RpcLoopbackServer.StartAsync();
        var token = RpcPairingTokenStore.GenerateToken();
        server.PairingTokens.Register(token, "companion-1");

        using var refused = new ClientWebSocket();
        refused.Options.CollectHttpResponseDetails = true;
        refused.Options.SetRequestHeader("Authorization", "Bearer not-" + token);
        await Assert.ThrowsAsync<WebSocketException>(() => refused.ConnectAsync(new Uri(server.RpcUrl), CancellationToken.None));
        Assert.Equal(HttpStatusCode.Unauthorized, refused.HttpStatusCode);

        using var paired = new ClientWebSocket();
        paired.Options.SetRequestHeader("Authorization", "Bearer " + token);
        await paired.ConnectAsync(new Uri(server.RpcUrl), CancellationToken.None);
        Assert.Equal(WebSocketState.Open, paired.State);
    }

    private sealed class DisposablePing : IPingRpc, IDisposable
    {
        private bool _disposed;

        public Task<string> Echo(string message) =>
            _disposed ? throw new ObjectDisposedException(nameof(DisposablePing)) : Task.FromResult("scoped: " + message);

        public void Dispose() => _disposed = true;
    }

    [Fact]
    public async Task A_scoped_disposable_service_is_alive_for_its_call()
    {
        await using var server = await RpcLoopbackServer.StartAsync(services => services.AddScoped<IPingRpc, DisposablePing>());
        await using var client = await ConnectAsync(server);

        Assert.Equal("scoped: hi", await client.CallAsync<string>("ping.echo", "hi").WaitAsync(Timeout));
    }

    [Fact]
    public async Task An_unauthenticated_peer_that_never_ends_its_message_is_disconnected()
    {
        await using var server = await RpcLoopbackServer.StartAsync();
        server.Services.GetRequiredService<FlatBuffersRpcOptions>().AllowedBrowserOrigins.Add("https://studio.example");
        using var browser = new ClientWebSocket();
        browser.Options.SetRequestHeader("Origin", "https://studio.example");
        await browser.ConnectAsync(new Uri(server.RpcUrl), CancellationToken.None);
        await WaitUntil(() => server.RpcServer.GetActiveConnectionIds().Count == 1);

        try
        {
            for (var i = 0; i < 64; i++)
                await browser.SendAsync(new byte[64 * 1024], WebSocketMessageType.Binary, false, CancellationToken.None);
        }
        catch (WebSocketException)
        {
            // The server ended the connection while fragments were still being sent.
        }

        await WaitUntil(() => server.RpcServer.GetActiveConnectionIds().Count == 0);
    }

    private static async Task WaitUntil(Func<bool> condition)
    {
        var deadline = DateTime.UtcNow + Timeout;
        while (!condition())
        {
            if (DateTime.UtcNow > deadline) throw new TimeoutException();
            await Task.Delay(20);
        }
    }
}
