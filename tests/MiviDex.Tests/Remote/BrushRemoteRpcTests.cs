using Microsoft.Extensions.DependencyInjection;
using MiviDex.Common.Config;
using MiviDex.Rpc;
using MiviDex.Rpc.Client;
using MiviDex.Web.Rpc;
using MiviDex.Web.Rpc.Generated;
using MiviDex.Web.Services;

namespace MiviDex.Tests.Remote;

/// <summary>
/// The test registers the brush remote services itself, on top of the desktop services that
/// RemoteTestHost registers.
/// </summary>
public class BrushRemoteRpcTests
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    [Fact]
    public async Task Brush_remote_started_over_rpc_publishes_to_the_saved_room_and_stop_clears_it()
    {
        await using var host = await RemoteTestHost.StartAsync(services => services
            .AddSingleton(new TelestratorConfig())
            .AddSingleton(new BrushPresetsConfig())
            .AddSingleton<TelestratorDefaultsGate>()
            .AddSingleton<BrushCommandExecutor>()
            .AddSingleton<BrushRemoteBridge>()
            .AddSingleton<BrushRemoteRpcImpl>()
            .AddSingleton<IBrushRemoteRpc>(sp => sp.GetRequiredService<BrushRemoteRpcImpl>())
            .AddHostedService<BrushRemoteAutoStartService>());
        // These registrations route the "brush_remote.*" calls to the BrushRemoteRpcImpl singleton
        // held by the container.
        var router = host.Services.GetRequiredService<RpcRouter>();
        router.RegisterDispatcher<IBrushRemoteRpc>(BrushRemoteRpcDispatcher.Instance);
        router.RegisterImplementationFactory(typeof(IBrushRemoteRpc), sp => sp.GetRequiredService<IBrushRemoteRpc>());
        // Starting a session uses the saved room, so the room and its password must exist in the
        // relay before the first start call.
        host.SaveLastRoom("finals stage", "p&w 1");
        await using var client = new RpcClient(new RpcClientOptions { Url = host.Server.RpcUrl }, new HybridRpcSerializerProvider());
        await client.ConnectAsync(host.Server.RpcUrl);

        // A free account is told so and no room is touched.
        var refused = await client.CallRawAsync<BrushSessionStatusDto>("brush_remote.start_brush_remote", []).WaitAsync(Timeout);
        Assert.False(refused.Active);
        Assert.False(refused.Entitled);
        Assert.Empty(host.Relay.BrushStates);

        // Once signed in with these features, the same start call that was refused before now
        // succeeds.
        host.SignInWithFeatures("BrushingRemote", "Strokes_Remote");
        var started = await client.CallRawAsync<BrushSessionStatusDto>("brush_remote.start_brush_remote", []).WaitAsync(Timeout);
        Assert.True(started.Active, started.Error);
        Assert.Equal("finals stage", started.RoomName);
        var port = new Uri(host.Server.RpcUrl).Port;
        // The room name and password are escaped in the query, so "p&w 1" becomes "p%26w%201". Its
        // "&" cannot end the pw value early.
        Assert.Equal($"http://127.0.0.1:{port}/brush/#/join?room=finals%20stage&pw=p%26w%201", started.InviteUrlWithPassword);
        Assert.True(host.Relay.BrushStates.ContainsKey("finals stage"));

        var autoStart = await client.CallAsync<BrushSessionStatusDto>(
            "brush_remote.set_brush_remote_auto_start", new SetBrushRemoteAutoStart_Args { Enabled = true }).WaitAsync(Timeout);
        Assert.True(autoStart.AutoStart);
        // The auto-start switch is written to the saved ServerConnectionConfig, so it is read back
        // from there rather than from the RPC reply.
        Assert.True(ConfigUtils.LoadConfig<ServerConnectionConfig>().AutoStartRemoteBrush);

        await client.CallRawAsync("brush_remote.stop_brush_remote", []).WaitAsync(Timeout);
        var stopped = await client.CallRawAsync<BrushSessionStatusDto>("brush_remote.brush_status", []).WaitAsync(Timeout);
        Assert.False(stopped.Active);
        Assert.Empty(host.Relay.BrushStates);

        // With auto-start on, joining the room again starts the session by itself.
        await host.Services.GetRequiredService<ServerRpcImpl>().JoinRoom("finals stage", "p&w 1", null, true).WaitAsync(Timeout);
        // Auto-start runs in the background after the join, so this polls up to 100 × 50 ms = 5 s
        // for the state to show up.
        for (var wait = 0; wait < 100 && host.Relay.BrushStates.IsEmpty; wait++)
            await Task.Delay(50);
        Assert.True(host.Relay.BrushStates.ContainsKey("finals stage"));
    }
}
