using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Serialization;
using MiviDex.GameLib.Pregame.State;
using MiviDex.Web.Websocket;

namespace MiviDex.Tests.Websocket;

/// <summary>
/// The /ws/pre server over a real loopback WebSocket, fed by the champion select state.
/// </summary>
public sealed class PreGameSocketServerTests
{
    [Fact]
    public async Task Champion_select_updates_reach_the_overlay_and_its_end_is_sent_as_inactive()
    {
        var state = new ChampSelectState();
        var server = new PreGameSocketServer(NullLogger<PreGameSocketServer>.Instance, state,
            new StyleVariantManager(new StyleJsonSerializer()), new CredentialsConfig());
        await using var host = await SocketLoopbackHost.StartAsync(server, "/ws/pre");
        using var client = await host.ConnectAsync();

        state.Update(new ChampSelectStateData { IsActive = true, IsConnected = true }, isMock: false);
        var update = await SocketLoopbackHost.ReceiveJsonAsync(client);
        Assert.Equal("champion-select-state-update", update.GetProperty("type").GetString());
        Assert.True(update.GetProperty("state").GetProperty("isActive").GetBoolean());

        // The last state still says active; the end is sent as an inactive copy of it.
        state.End(completed: true);
        var ended = await SocketLoopbackHost.ReceiveJsonAsync(client);
        Assert.Equal("champion-select-state-update", ended.GetProperty("type").GetString());
        Assert.False(ended.GetProperty("state").GetProperty("isActive").GetBoolean());
        Assert.True(ended.GetProperty("state").GetProperty("isConnected").GetBoolean());
    }
}
