using System.Net;
using System.Net.WebSockets;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Tests.Rpc;
using MiviDex.Web.Controllers;

namespace MiviDex.Tests.Drawing;

public class CompanionPairingTests
{
    [Fact]
    public async Task Created_token_pairs_a_companion_until_it_is_revoked()
    {
        await using var server = await RpcLoopbackServer.StartAsync();
        var controller = new CompanionPairingController(NullLogger<CompanionPairingController>.Instance, server.PairingTokens, server.RpcServer);

        // A name of only whitespace is refused.
        Assert.IsType<BadRequestObjectResult>(controller.CreateToken(new CompanionPairingCreateRequestDto("   ")));
        // The name is trimmed: " Tablet: left " is stored as "Tablet: left".
        var created = (CompanionPairingCreatedDto)Assert.IsType<OkObjectResult>(controller.CreateToken(new CompanionPairingCreateRequestDto(" Tablet: left "))).Value!;
        var listed = Assert.Single((List<CompanionPairingTokenDto>)Assert.IsType<OkObjectResult>(controller.ListTokens()).Value!);
        Assert.Equal((created.Id, "Tablet: left"), (listed.Id, listed.Name));

        // The token, sent as a Bearer header on the WebSocket upgrade, is accepted while it is
        // still listed.
        using (var paired = await ConnectAsync(server, created.Token))
        {
            Assert.Equal(WebSocketState.Open, paired.State);
        }

        // Revoking twice: the second call answers NotFound.
        Assert.IsType<OkResult>(controller.RevokeToken(created.Id));
        Assert.IsType<NotFoundResult>(controller.RevokeToken(created.Id));
        Assert.Empty((List<CompanionPairingTokenDto>)Assert.IsType<OkObjectResult>(controller.ListTokens()).Value!);

        using var refused = new ClientWebSocket();
        // Without this, HttpStatusCode stays unset after a failed handshake, and the 401 check
        // below could not read it.
        refused.Options.CollectHttpResponseDetails = true;
        refused.Options.SetRequestHeader("Authorization", "Bearer " + created.Token);
        await Assert.ThrowsAsync<WebSocketException>(() => refused.ConnectAsync(new Uri(server.RpcUrl), CancellationToken.None));
        Assert.Equal(HttpStatusCode.Unauthorized, refused.HttpStatusCode);
    }

    /// <summary>
    /// The caller owns the returned socket and disposes it.
    /// </summary>
    private static async Task<ClientWebSocket> ConnectAsync(RpcLoopbackServer server, string token)
    {
        var socket = new ClientWebSocket();
        socket.Options.SetRequestHeader("Authorization", "Bearer " + token);
        await socket.ConnectAsync(new Uri(server.RpcUrl), CancellationToken.None);
        return socket;
    }
}
