using Microsoft.Extensions.DependencyInjection;
using MiviDex.Tests.Rpc;
using MiviDex.Web.Rpc;

namespace MiviDex.Tests.Remote;

public class ServerConnectTests
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    [Fact]
    public async Task Connecting_after_the_server_url_changed_reaches_the_new_server()
    {
        await using var host = await RemoteTestHost.StartAsync(_ => { });
        await using var other = await RpcLoopbackServer.StartAsync();
        var server = host.Services.GetRequiredService<ServerRpcImpl>();
        var savedUrl = host.Server.RpcUrl;

        Assert.True(await server.Connect(other.RpcUrl).WaitAsync(Timeout));
        await ConnectedTo(other);

        // The user sets the saved server again and connects to it.
        await server.UpdateConfig(savedUrl, false);
        Assert.True(await server.Connect(null).WaitAsync(Timeout));
        await ConnectedTo(host.Server);
    }

    private static async Task ConnectedTo(RpcLoopbackServer server)
    {
        for (var wait = 0; wait < 100 && server.RpcServer.GetActiveConnectionIds().Count == 0; wait++)
            await Task.Delay(50);
        Assert.Single(server.RpcServer.GetActiveConnectionIds());
    }
}
