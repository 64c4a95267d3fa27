using Farsight.Auth;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Providers;
using MiviDex.Common.Config;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;
using MiviDex.Rpc.Contracts.Generated;
using MiviDex.Tests.Rpc;
using MiviDex.Web.Rpc;
using MiviDex.Web.Services;

namespace MiviDex.Tests.Remote;

/// <summary>
/// One loopback /ws/rpc server that is both the desktop (the room and remote-session services
/// registered the way WebServiceExtensions registers them) and, through <see cref="Relay"/>, the
/// remote broadcast server that the desktop's ServerUrl setting points at.
/// </summary>
public sealed class RemoteTestHost : IAsyncDisposable
{
    /// <summary>
    /// Instances are built only through StartAsync, after the server is running.
    /// </summary>
    private RemoteTestHost(RpcLoopbackServer server, RelayRoom relay)
    {
        Server = server;
        Relay = relay;
    }

    public RpcLoopbackServer Server { get; }

    public RelayRoom Relay { get; }

    public IServiceProvider Services => Server.Services;

    /// <summary>
    /// The test's registrations are applied after the desktop baseline, so a later registration of
    /// the same service is the one resolved.
    /// </summary>
    public static async Task<RemoteTestHost> StartAsync(Action<IServiceCollection> services)
    {
        var relay = new RelayRoom();
        var server = await RpcLoopbackServer.StartAsync(
            s =>
            {
                s.AddLogging();
                s.AddSingleton(new ServerConnectionConfig());
                s.AddSingleton(new CredentialsConfig());
                s.AddTransient<IFeatureProvider>(sp => sp.GetRequiredService<CredentialsConfig>());
                s.AddSingleton<EmailPasswordAuth>();
                s.AddSingleton(new MirrorSyncConfig());
                s.AddSingleton<HubConnectionService>();
                s.AddSingleton<RoomSessionCoordinator>();
                s.AddSingleton<DrawingSyncBridge>();
                s.AddSingleton<MirrorSyncStatus>();
                s.AddSingleton<RoomRoleReconciler>();
                s.AddSingleton<IMirrorReceiveService, MirrorReceiveService>();
                s.AddSingleton<ICameraReceiveService, CameraReceiveService>();
                s.AddSingleton<CameraSyncHostService>();
                s.AddSingleton<ServerRpcImpl>();
                services(s);
            },
            router =>
            {
                router.RegisterDispatcher<IRoomRpc>(RoomRpcDispatcher.Instance);
                router.RegisterDispatcher<IBrushRpc>(BrushRpcDispatcher.Instance);
                router.RegisterDispatcher<ICasterRpc>(CasterRpcDispatcher.Instance);
                // All three channels resolve to the same relay instance, so everything the desktop
                // publishes ends up in its collections.
                router.RegisterImplementationFactory(typeof(IRoomRpc), _ => relay);
                router.RegisterImplementationFactory(typeof(IBrushRpc), _ => relay);
                router.RegisterImplementationFactory(typeof(ICasterRpc), _ => relay);
            });
        var host = new RemoteTestHost(server, relay);
        // ServerUrl points back at this same server, so the desktop's connection to the remote
        // server reaches the relay. The URL is known only once the server has started.
        host.Services.GetRequiredService<ServerConnectionConfig>().ServerUrl = server.RpcUrl;
        return host;
    }

    /// <summary>The relay holds a password room, which the desktop joined last.</summary>
    public void SaveLastRoom(string roomName, string password)
    {
        Relay.CreateRoom(roomName, password);
        var config = Services.GetRequiredService<ServerConnectionConfig>();
        config.LastRoomName = roomName;
        config.LastRoomPassword = password;
    }

    /// <summary>The test's own call signs a session in and grants it the given plan features.</summary>
    public void SignInWithFeatures(params string[] features)
    {
        var credentials = Services.GetRequiredService<CredentialsConfig>();
        // The session expires one hour after the call.
        credentials.SetSession(EmailPasswordAuth.ProviderName, "id", "access", "refresh", DateTime.UtcNow.AddHours(1), null);
        credentials.SetFeatures(features);
    }

    public async ValueTask DisposeAsync()
    {
        // The desktop's outbound hub connection is closed first, while the server it connects to
        // is still running.
        await Services.GetRequiredService<HubConnectionService>().DisconnectAsync();
        await Server.DisposeAsync();
    }
}
