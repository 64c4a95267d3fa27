using System.Net.WebSockets;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.Http.WS;

namespace MiviDex.Tests.Websocket;

/// <summary>
/// Kestrel on a free loopback port handing WebSocket connections to one socket server the way
/// Startup's AcceptSocketConnection does, and real WebSocket clients for it.
/// </summary>
public sealed class SocketLoopbackHost : IAsyncDisposable
{
    private readonly WebApplication _app;
    private readonly IWebComponentSocketServer _server;

    private SocketLoopbackHost(WebApplication app, IWebComponentSocketServer server, Uri url)
    {
        _app = app;
        _server = server;
        Url = url;
    }

    public Uri Url { get; }

    public static async Task<SocketLoopbackHost> StartAsync(IWebComponentSocketServer server, string path)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        var app = builder.Build();
        // UseWebSockets must come before Map; otherwise AcceptWebSocketAsync has no WebSocket
        // upgrade to accept.
        app.UseWebSockets();
        app.Map(path, context => Accept(context, server));
        await app.StartAsync();
        // The real port is only known after start, so it is read back from the server's bound
        // addresses.
        var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        return new SocketLoopbackHost(app, server, new Uri(address.Replace("http://", "ws://") + path));
    }

    private static async Task Accept(HttpContext context, IWebComponentSocketServer server)
    {
        var websocket = await context.WebSockets.AcceptWebSocketAsync();
        var connection = new WebsocketConnection(server, context.Connection.Id, websocket, NullLogger<WebsocketConnection>.Instance);
        server.AddWebsocketConnection(connection);
        // The request must stay open until the socket closes; returning earlier would end the
        // request and abort the socket.
        await connection.ConnectionClosed();
        await connection.CloseAsync();
        connection.Dispose();
    }

    /// <summary>
    /// Returns once the server has taken the connection in.
    /// </summary>
    public async Task<ClientWebSocket> ConnectAsync()
    {
        // Subscribing before connecting means a ClientConnected raised during the handshake is not
        // missed.
        var connected = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        EventHandler<ConnectionEventArgs> onConnected = (_, _) => connected.TrySetResult();
        _server.ClientConnected += onConnected;
        try
        {
            var client = new ClientWebSocket();
            await client.ConnectAsync(Url, CancellationToken.None);
            // A finished client handshake does not mean the server has registered the connection
            // yet.
            await connected.Task.WaitAsync(TimeSpan.FromSeconds(5));
            return client;
        }
        finally
        {
            // Unsubscribing keeps later connects from firing handlers for completed tasks.
            _server.ClientConnected -= onConnected;
        }
    }

    public static async Task<JsonElement> ReceiveJsonAsync(ClientWebSocket client)
    {
        // One ReceiveAsync into 64 KiB; a larger message fails the EndOfMessage check instead of
        // parsing half a message.
        var buffer = new byte[64 * 1024];
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(5));
        var result = await client.ReceiveAsync(buffer, cts.Token);
        Assert.Equal(WebSocketMessageType.Text, result.MessageType);
        Assert.True(result.EndOfMessage);
        // Clone detaches the element so it stays valid without the document.
        return JsonDocument.Parse(buffer.AsMemory(0, result.Count)).RootElement.Clone();
    }

    public ValueTask DisposeAsync() => _app.DisposeAsync();
}
