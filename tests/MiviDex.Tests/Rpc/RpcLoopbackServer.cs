using System.Threading.Channels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;
using MiviDex.Rpc.Contracts.Generated;
using MiviDex.Web.Rpc;
using MiviDex.Web.Rpc.Generated;

namespace MiviDex.Tests.Rpc;

/// <summary>
/// Kestrel on a free loopback port serving /ws/rpc the way Startup maps it, with the program's
/// serializer provider and the ping service; the drawing contract, whose server side is the remote
/// broadcast server, gets <see cref="DrawingRoom"/>.
/// </summary>
public sealed class RpcLoopbackServer : IAsyncDisposable
{
    private readonly WebApplication _app;

    private RpcLoopbackServer(WebApplication app, string url)
    {
        _app = app;
        RpcUrl = url;
    }

    public string RpcUrl { get; }

    public DrawingRoom Drawing { get; } = new();

    public IServiceProvider Services => _app.Services;

    public RpcPairingTokenStore PairingTokens => _app.Services.GetRequiredService<RpcPairingTokenStore>();

    public RpcWebSocketServer RpcServer => _app.Services.GetRequiredService<RpcWebSocketServer>();

    /// <param name="register">Adds further services and registers their dispatchers on the router.</param>
    public static async Task<RpcLoopbackServer> StartAsync(Action<IServiceCollection>? services = null, Action<RpcRouter>? register = null)
    {
        var builder = WebApplication.CreateSlimBuilder();
        // Port 0 lets Kestrel pick any free loopback port. The bound address is read back only
        // after the host has started.
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        builder.Services.AddSingleton<IRpcSerializerProvider>(new HybridRpcSerializerProvider());
        builder.Services.AddFlatBuffersRpc();
        builder.Services.AddScoped<IPingRpc, PingRpcImpl>();
        services?.Invoke(builder.Services);
        var app = builder.Build();
        app.UseWebSockets();
        app.Map("/ws/rpc", context => context.RequestServices.GetRequiredService<RpcWebSocketServer>().AcceptAsync(context));
        await app.StartAsync();

        var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        var server = new RpcLoopbackServer(app, address.Replace("http://", "ws://") + "/ws/rpc");
        // Dispatchers are registered after start, but no client can have the URL before this
        // method returns.
        var router = app.Services.GetRequiredService<RpcRouter>();
        router.RegisterDispatcher<IPingRpc>(PingRpcDispatcher.Instance);
        router.RegisterDispatcher<IDrawingRpc>(DrawingRpcDispatcher.Instance);
        // The factory ignores the provider and always hands back the one DrawingRoom, so a test
        // sees what every connection sent through it.
        router.RegisterImplementationFactory(typeof(IDrawingRpc), _ => server.Drawing);
        register?.Invoke(router);
        return server;
    }

    public ValueTask DisposeAsync() => _app.DisposeAsync();

    /// <summary>A drawing room that hands every sent event to its subscribers.</summary>
    public sealed class DrawingRoom : IDrawingRpc
    {
        /// <summary>
        /// One channel per live subscriber. Every read or change of the list locks the list itself.
        /// </summary>
        private readonly List<Channel<DrawingEventDto>> _subscribers = new();

        /// <summary>
        /// Set by the first subscriber stream that ends and never reset. Continuations run
        /// asynchronously, so an awaiting test does not resume inline inside the stream's finally.
        /// </summary>
        public TaskCompletionSource SubscriberEnded { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public int SubscriberCount
        {
            get { lock (_subscribers) return _subscribers.Count; }
        }

        public Task SendEvent(DrawingEventDto evt)
        {
            lock (_subscribers)
            {
                // Every subscriber gets every event, and the room filter is applied in Stream. The
                // channels are unbounded, so TryWrite does not drop an event for lack of room.
                foreach (var subscriber in _subscribers) subscriber.Writer.TryWrite(evt);
            }

            return Task.CompletedTask;
        }

        public Task<DrawingStateDto> GetState(string roomName) => Task.FromResult(new DrawingStateDto());

        public Task ClearDrawingState(string roomName) => Task.CompletedTask;

        public RpcSubscription<DrawingEventDto> SubscribeDrawingEvents(string roomName)
            => RpcSubscription<DrawingEventDto>.Create(() => Stream(roomName));

        private async IAsyncEnumerable<DrawingEventDto> Stream(string roomName,
            [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken ct = default)
        {
            // The channel is added only once enumeration starts. An event sent before the server
            // begins reading the stream reaches no one.
            var channel = Channel.CreateUnbounded<DrawingEventDto>();
            lock (_subscribers) _subscribers.Add(channel);
            try
            {
                await foreach (var evt in channel.Reader.ReadAllAsync(ct))
                {
                    // Events for other rooms are read and discarded here, not at send.
                    if (evt.RoomName == roomName) yield return evt;
                }
            }
            finally
            {
                // Runs on cancellation or enumerator disposal, so an unsubscribe removes the
                // channel before SubscriberEnded is set.
                lock (_subscribers) _subscribers.Remove(channel);
                SubscriberEnded.TrySetResult();
            }
        }
    }
}
