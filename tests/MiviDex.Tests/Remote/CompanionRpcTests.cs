using System.Net.WebSockets;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.Config;
using MiviDex.Common.Data.AppState;
using MiviDex.Common.Database;
using MiviDex.Common.Hotkey;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Set;
using MiviDex.Common.Style.Serialization;
using MiviDex.GameLib;
using MiviDex.GameLib.Cinematics.Data;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.Config;
using MiviDex.GameLib.Ingame.State.Serialization;
using MiviDex.GameLib.Replay.Data;
using MiviDex.Rpc;
using MiviDex.Tests.Database;
using MiviDex.Web;
using MiviDex.Web.Config;
using MiviDex.Web.Controllers;
using MiviDex.Web.Rpc;
using MiviDex.Web.Rpc.Generated;
using MiviDex.Web.Services;
using MiviDex.Web.Websocket;

namespace MiviDex.Tests.Remote;

[Collection(DatabaseCollection.Name)]
public class CompanionRpcTests
{
    [Fact]
    public async Task A_paired_companion_is_served_by_CompanionRpcImpl_until_its_token_is_revoked()
    {
        DatabaseCollection.Reset();
        await using var host = await RemoteTestHost.StartAsync(services => services
            .AddGameLib()
            .AddSingleton(new IngameConfigFile { ReplayApiAddress = "https://127.0.0.1:9/" })
            .AddSingleton<DatabaseController>()
            .AddSingleton<GameDatabase>()
            .AddSingleton<MatchDatabase>()
            .AddSingleton<AppStateContext>()
            .AddSingleton<IngameController>()
            .AddSingleton<IngameSerializationManager>()
            .AddSingleton(new CastermodeConfig())
            .AddSingleton<CasterPageStateTracker>()
            .AddSingleton<CasterCommandExecutor>()
            .AddSingleton<CasterRemoteBridge>()
            .AddSingleton<ICasterModeRpc, CasterModeRpcImpl>()
            .AddSingleton<SequenceDbContext>()
            .AddSingleton<CinematicDbContext>()
            .AddSingleton<CinematicEditorPresence>()
            .AddSingleton(sp => new Farsight.BBObject.SceneManager(new Farsight.BBObject.SceneLibraryPaths(ConfigUtils.SceneLibraryPath), sp.GetRequiredService<Microsoft.Extensions.Logging.ILoggerFactory>()))
            .AddSingleton<MiviDex.Common.Api.Scene.Events.SceneEventBroadcaster>()
            .AddSingleton<ICinematicsRpc, CinematicsRpcImpl>()
            .AddSingleton<IStyleVariantSerializer, StyleJsonSerializer>()
            .AddSingleton<StyleVariantManager>()
            .AddSingleton<StyleSetManager>()
            .AddSingleton<ActiveSet>()
            .AddSingleton<InGameSocketServer>()
            .AddSingleton<PreGameSocketServer>()
            .AddSingleton<PostGameSocketServer>()
            .AddSingleton(ConfigUtils.LoadConfig<AppConfig>())
            .AddSingleton<CompanionRpcImpl>()
            .AddSingleton<ICompanionRpc>(sp => sp.GetRequiredService<CompanionRpcImpl>()));
        var router = host.Services.GetRequiredService<RpcRouter>();
        router.RegisterDispatcher<ICompanionRpc>(CompanionRpcDispatcher.Instance);
        router.RegisterImplementationFactory(typeof(ICompanionRpc), sp => sp.GetRequiredService<ICompanionRpc>());
        var pairing = new CompanionPairingController(NullLogger<CompanionPairingController>.Instance, host.Server.PairingTokens, host.Server.RpcServer);
        var created = (CompanionPairingCreatedDto)Assert.IsType<OkObjectResult>(pairing.CreateToken(new CompanionPairingCreateRequestDto("Phone"))).Value!;

        using var phone = new ClientWebSocket();
        phone.Options.SetRequestHeader("Authorization", "Bearer " + created.Token);
        await phone.ConnectAsync(new Uri(host.Server.RpcUrl), CancellationToken.None);

        var (kind, _) = await CallAsync(phone, 1, "companion.set_hotkeys_enabled", SetHotkeysEnabled_Args.Serializer.Serialize(new SetHotkeysEnabled_Args { Enabled = false }).ToArrayAndDispose());
        Assert.Equal(EnvelopeKind.Response, kind);
        (kind, var payload) = await CallAsync(phone, 2, "companion.get_status", []);
        Assert.Equal(EnvelopeKind.Response, kind);
        var status = CompanionStatusDto.Serializer.Deserialize(new FlatBufferReader(payload));
        Assert.Equal(WebAppGlobals.AppVersion.ToString(), status.Version);
        Assert.False(status.HotkeysEnabled);
        Assert.False(ConfigUtils.LoadConfig<AppConfig>().HotkeysEnabled);

        // With no current match the series id comes back as none, not as match 0.
        (kind, payload) = await CallAsync(phone, 3, "companion.get_slow_state", []);
        Assert.Equal(EnvelopeKind.Response, kind);
        Assert.Null(CompanionSlowStateDto.Serializer.Deserialize(new FlatBufferReader(payload)).CurrentSeriesId);

        // Revoking the token takes the open connection's pairing away with it.
        Assert.IsType<OkResult>(pairing.RevokeToken(created.Id));
        (kind, _) = await CallAsync(phone, 4, "companion.get_status", []);
        Assert.Equal(EnvelopeKind.Error, kind);
    }

    /// <summary>One request frame (header, then the argument table) and its reply frame.</summary>
    private static async Task<(EnvelopeKind Kind, byte[] Payload)> CallAsync(ClientWebSocket socket, uint id, string method, byte[] args)
    {
        var frame = RpcEnvelope.Request(id, method).Serialize().Concat(args).ToArray();
        await socket.SendAsync(frame, WebSocketMessageType.Binary, true, CancellationToken.None);
        var buffer = new byte[64 * 1024];
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        var result = await socket.ReceiveAsync(buffer, timeout.Token);
        var (envelope, payload) = RpcEnvelope.Parse(buffer[..result.Count]);
        Assert.Equal(id, envelope.Id);
        return (envelope.Kind, payload);
    }
}
