using Farsight;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Common.Config;
using MiviDex.Rpc;
using MiviDex.Rpc.Client;
using MiviDex.Tests.Ingame;
using MiviDex.Tests.Rpc;
using MiviDex.Web.Dtos;
using MiviDex.Web.Rpc;
using MiviDex.Web.Rpc.Generated;
using MiviDex.Web.Services;

namespace MiviDex.Tests.Drawing;

/// <summary>
/// Tests in the same collection never run in parallel, so only one test at a time drives the static
/// LeagueConnector.
/// </summary>
[Collection(LeagueConnectorCollection.Name)]
public class DrawingClientRpcTests
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    [Fact]
    public async Task Tool_settings_and_undo_sent_over_rpc_reach_the_game_drawing_state()
    {
        await using var server = await StartAsync();
        await using var client = new RpcClient(new RpcClientOptions { Url = server.RpcUrl }, new HybridRpcSerializerProvider());
        await client.ConnectAsync(server.RpcUrl);

        // Not connected: the tool reads the configured defaults and commands change nothing.
        var defaults = await client.CallRawAsync<DrawingPropertiesDto>("drawing_client.get_properties", []).WaitAsync(Timeout);
        // Defaults while not connected: opaque white, width 3, inactive.
        Assert.Equal(("#FFFFFFFF", 3f, false), (defaults.Color, defaults.Width, defaults.Active));

        LeagueConnector.Connect();
        // Records every stroke action the connector raises; the handler is removed in finally so
        // later tests do not add to this list.
        var actions = new List<StrokeActionType>();
        EventHandler<StrokeActionEventArgs> onAction = (_, e) => actions.Add(e.ActionType);
        LeagueDrawingConnector.StrokeActionPerformed += onAction;
        try
        {
            await client.CallAsync("drawing_client.set_active", new SetActive_Args { IsActive = true }).WaitAsync(Timeout);
            await client.CallAsync("drawing_client.set_color", new SetColor_Args { ColorHex = "#00FF00" }).WaitAsync(Timeout);
            await client.CallAsync("drawing_client.set_thickness", new SetThickness_Args { Thickness = 7 }).WaitAsync(Timeout);

            var properties = await client.CallRawAsync<DrawingPropertiesDto>("drawing_client.get_properties", []).WaitAsync(Timeout);
            Assert.True(properties.Active);
            Assert.Equal(7f, properties.Width);
            // Only the prefix is checked, so a trailing alpha part or a different letter case in
            // the returned hex still passes.
            Assert.StartsWith("#00FF00", properties.Color, StringComparison.OrdinalIgnoreCase);

            // A stroke drawn in the game is taken back by the tool's undo; a second undo has nothing left.
            LeagueDrawingConnector.DrawLocalStroke(new StrokeSyncEventArgs { EventType = StrokeSyncEventType.End, StrokeId = "s1" });
            await client.CallRawAsync("drawing_client.undo", []).WaitAsync(Timeout);
            await client.CallRawAsync("drawing_client.undo", []).WaitAsync(Timeout);
            // Exactly one Undo: the second undo raised no action.
            Assert.Equal([StrokeActionType.Undo], actions);
        }
        finally
        {
            LeagueDrawingConnector.StrokeActionPerformed -= onAction;
            LeagueConnector.Disconnect();
        }
    }

    /// <summary>
    /// The drawing client service is internal to the web project; it is registered by its name,
    /// as the program's generated registration does.
    /// </summary>
    private static Task<RpcLoopbackServer> StartAsync()
    {
        var assembly = typeof(DrawingPropertiesDto).Assembly;
        // throwOnError is true, so a renamed type fails here instead of yielding null.
        var contract = assembly.GetType("MiviDex.Web.Rpc.IDrawingClientRpc", true)!;
        var implementation = assembly.GetType("MiviDex.Web.Rpc.DrawingClientRpcImpl", true)!;
        return RpcLoopbackServer.StartAsync(
            services => services
                .AddLogging()
                .AddSingleton<TelestratorDefaultsGate>()
                .AddSingleton(ConfigUtils.LoadConfig<TelestratorConfig>())
                .AddScoped(contract, implementation),
            router =>
            {
                // RegisterDispatcher is generic; reflection closes it over the contract type found
                // at run time.
                typeof(RpcRouter).GetMethod(nameof(RpcRouter.RegisterDispatcher))!.MakeGenericMethod(contract)
                    .Invoke(router, [DrawingClientRpcDispatcher.Instance]);
                // Each call's implementation is resolved from the provider the router passes in,
                // so the scoped registration applies.
                router.RegisterImplementationFactory(contract, sp => sp.GetRequiredService(contract));
            });
    }
}
