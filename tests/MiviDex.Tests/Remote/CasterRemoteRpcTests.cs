using Microsoft.Extensions.DependencyInjection;
using MiviDex.Common.Data.AppState;
using MiviDex.Common.Database;
using MiviDex.Common.Hotkey;
using MiviDex.GameLib;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.Config;
using MiviDex.GameLib.Ingame.State.Serialization;
using MiviDex.Rpc;
using MiviDex.Rpc.Client;
using MiviDex.Tests.Database;
using MiviDex.Web.Rpc;
using MiviDex.Web.Rpc.Generated;
using MiviDex.Web.Services;

namespace MiviDex.Tests.Remote;

/// <summary>
/// Sharing the database collection keeps this test from running in parallel with other tests that
/// use the same database.
/// </summary>
[Collection(DatabaseCollection.Name)]
public class CasterRemoteRpcTests
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    [Fact]
    public async Task Caster_session_started_over_rpc_publishes_the_panel_and_a_deleted_profile_key_is_revoked()
    {
        // The shared database is reset before the host starts, so no profiles or state from an
        // earlier test carry over.
        DatabaseCollection.Reset();
        await using var host = await RemoteTestHost.StartAsync(services => services
            .AddGameLib()
            .AddSingleton<DatabaseController>()
            .AddSingleton<GameDatabase>()
            .AddSingleton<MatchDatabase>()
            .AddSingleton<AppStateContext>()
            .AddSingleton(new IngameConfigFile())
            .AddSingleton<IngameController>()
            .AddSingleton<IngameSerializationManager>()
            .AddSingleton(new CastermodeConfig())
            .AddSingleton<CasterPageStateTracker>()
            .AddSingleton<CasterCommandExecutor>()
            .AddSingleton<CasterRemoteBridge>()
            .AddSingleton<GameDataFeedBridge>()
            .AddSingleton<CasterRemoteRpcImpl>()
            .AddSingleton<ICasterRemoteRpc>(sp => sp.GetRequiredService<CasterRemoteRpcImpl>()));
        var router = host.Services.GetRequiredService<RpcRouter>();
        router.RegisterDispatcher<ICasterRemoteRpc>(CasterRemoteRpcDispatcher.Instance);
        router.RegisterImplementationFactory(typeof(ICasterRemoteRpc), sp => sp.GetRequiredService<ICasterRemoteRpc>());
        host.SaveLastRoom("desk", "secret");
        await using var client = new RpcClient(new RpcClientOptions { Url = host.Server.RpcUrl }, new HybridRpcSerializerProvider());
        await client.ConnectAsync(host.Server.RpcUrl);

        var refused = await client.CallRawAsync<CasterSessionStatusDto>("caster_remote.start_session", []).WaitAsync(Timeout);
        Assert.False(refused.Active);
        Assert.False(refused.Entitled);
        Assert.Empty(host.Relay.PanelStates);

        // Signing in with "OBS" is what turns the refused start into an entitled one.
        host.SignInWithFeatures("OBS");
        var started = await client.CallRawAsync<CasterSessionStatusDto>("caster_remote.start_session", []).WaitAsync(Timeout);
        Assert.True(started.Active, started.Error);
        var port = new Uri(host.Server.RpcUrl).Port;
        // The session invite carries the room password as pw.
        Assert.Equal($"http://127.0.0.1:{port}/caster/#/join?room=desk&pw=secret", started.InviteUrlWithPassword);
        Assert.True(host.Relay.PanelStates.ContainsKey("desk"));

        // A profile without id or key gets both; its link carries the key.
        var withProfile = await client.CallAsync<CasterSessionStatusDto>("caster_remote.set_caster_profiles",
            new SetCasterProfiles_Args { Profiles = [new CasterAccessProfileDto { Name = " Analyst ", ShowPostgame = false }] }).WaitAsync(Timeout);
        var profile = Assert.Single(withProfile.Profiles);
        // The profile name is stored trimmed, so " Analyst " becomes "Analyst".
        Assert.Equal("Analyst", profile.Name);
        Assert.False(profile.ShowPostgame);
        // A generated access key is 32 lowercase hex characters.
        Assert.Matches("^[0-9a-f]{32}$", profile.AccessKey);
        // A profile link carries key= and no pw=, so sharing it does not hand out the room
        // password.
        Assert.Equal($"http://127.0.0.1:{port}/caster/#/join?room=desk&key={profile.AccessKey}", profile.InviteUrl);

        // Deleting the profile revokes its key in the room.
        await client.CallAsync<CasterSessionStatusDto>("caster_remote.set_caster_profiles", new SetCasterProfiles_Args { Profiles = [] }).WaitAsync(Timeout);
        // Only the deleted profile's key is revoked, and only once.
        Assert.Equal([profile.AccessKey], host.Relay.RevokedKeys);

        await client.CallRawAsync("caster_remote.stop_session", []).WaitAsync(Timeout);
        Assert.False((await client.CallRawAsync<CasterSessionStatusDto>("caster_remote.status", []).WaitAsync(Timeout)).Active);
        // Stopping the session also removes the published panel from the relay.
        Assert.Empty(host.Relay.PanelStates);
    }
}
