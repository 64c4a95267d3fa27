using System.Net.WebSockets;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Rpc;
using MiviDex.Tests.Rpc;
using MiviDex.Web.Rpc;
using MiviDex.Web.Rpc.Generated;
using NordeTecIPC.LeagueBroadcast.Cinematics;

namespace MiviDex.Tests.Cinematics;

public class CinematicsRpcWireTests
{
    [Fact]
    public async Task A_paired_editor_creates_lists_and_deletes_a_cinematic_over_the_rpc_socket()
    {
        // Registers the cinematics dispatcher and a factory that resolves ICinematicsRpc from the
        // server's services.
        await using var server = await RpcLoopbackServer.StartAsync(
            services => CinematicsTestHost.AddCinematics(services),
            router =>
            {
                router.RegisterDispatcher<ICinematicsRpc>(CinematicsRpcDispatcher.Instance);
                router.RegisterImplementationFactory(typeof(ICinematicsRpc), sp => sp.GetRequiredService<ICinematicsRpc>());
            });
        // The token is registered before connecting. The socket presents it as a bearer token in
        // the handshake.
        var token = RpcPairingTokenStore.GenerateToken();
        server.PairingTokens.Register(token, "editor");
        using var editor = new ClientWebSocket();
        editor.Options.SetRequestHeader("Authorization", "Bearer " + token);
        await editor.ConnectAsync(new Uri(server.RpcUrl), CancellationToken.None);

        // Each call uses its own request id (1 to 4), and CallAsync checks that the reply carries
        // the same id.
        var (kind, payload) = await CallAsync(editor, 1, "cinematics.create_cinematic",
            CreateCinematic_Args.Serializer.Serialize(new CreateCinematic_Args { Name = "Wire" }).ToArrayAndDispose());
        Assert.Equal(EnvelopeKind.Response, kind);
        var created = JsonSerializer.Deserialize<Cinematic>(payload, JsonSerializerOptions.Web)!;
        Assert.Equal("Wire", created.Name);

        (kind, payload) = await CallAsync(editor, 2, "cinematics.list_cinematics", []);
        Assert.Equal(EnvelopeKind.Response, kind);
        Assert.Contains(JsonSerializer.Deserialize<CinematicList>(payload, JsonSerializerOptions.Web)!.Cinematics!, c => c.Id == created.Id);

        // The same argument bytes are sent twice; only the second delete finds nothing and returns
        // an error.
        var delete = DeleteCinematic_Args.Serializer.Serialize(new DeleteCinematic_Args { Id = created.Id }).ToArrayAndDispose();
        Assert.Equal(EnvelopeKind.Response, (await CallAsync(editor, 3, "cinematics.delete_cinematic", delete)).Kind);
        // The cinematic is gone, so a second delete is refused.
        Assert.Equal(EnvelopeKind.Error, (await CallAsync(editor, 4, "cinematics.delete_cinematic", delete)).Kind);
    }

    /// <summary>One request frame (header, then the argument table) and its reply frame.</summary>
    private static async Task<(EnvelopeKind Kind, byte[] Payload)> CallAsync(ClientWebSocket socket, uint id, string method, byte[] args)
    {
        // A frame is the serialized envelope header followed directly by the argument bytes.
        var frame = RpcEnvelope.Request(id, method).Serialize().Concat(args).ToArray();
        await socket.SendAsync(frame, WebSocketMessageType.Binary, true, CancellationToken.None);
        // One ReceiveAsync into 64 × 1024 bytes, so each reply must arrive as a single message of
        // at most 64 KiB.
        var buffer = new byte[64 * 1024];
        // A missing reply fails the test after 10 s instead of hanging it.
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        var result = await socket.ReceiveAsync(buffer, timeout.Token);
        var (envelope, payload) = RpcEnvelope.Parse(buffer[..result.Count]);
        Assert.Equal(id, envelope.Id);
        return (envelope.Kind, payload);
    }
}
