using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.Config;
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.Member;
using MiviDex.Common.Database.Model.Team;
using MiviDex.Common.Runtime;
using MiviDex.Rpc.Client;
using MiviDex.Rpc.Contracts;
using MiviDex.Rpc.Contracts.Generated;
using MiviDex.Tests.Database;
using MiviDex.Tests.Rpc;
using MiviDex.Web.Rpc;
using MiviDex.Web.Rpc.Generated;
using MiviDex.Web.Services;
using MiviDex.Web.Services.HostedData;

namespace MiviDex.Tests.HostedData;

/// <summary>
/// Hosted workspaces as the host registers them, against a loopback Broadcast Server
/// (<see cref="HostedWorkspaceServer"/>) and the local database in the test data folder.
/// </summary>
[Collection(DatabaseCollection.Name)]
public sealed class HostedWorkspaceTests : IAsyncLifetime
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    private readonly HostedWorkspaceServer _server = new();
    private readonly string _cacheRoot = Path.Combine(Path.GetTempPath(), "mividex-hosted-" + Guid.NewGuid().ToString("N"));
    private RpcLoopbackServer _loopback = null!;
    private ServiceProvider _services = null!;

    public async Task InitializeAsync()
    {
        // Tests in DatabaseCollection share one local database, so each starts from a reset one.
        DatabaseCollection.Reset();
        _loopback = await RpcLoopbackServer.StartAsync(register: router =>
        {
            router.RegisterDispatcher<IWorkspaceRpc>(WorkspaceRpcDispatcher.Instance);
            router.RegisterDispatcher<IHostedDataRpc>(HostedDataRpcDispatcher.Instance);
            router.RegisterDispatcher<IHostedTeamRpc>(HostedTeamRpcDispatcher.Instance);
            router.RegisterDispatcher<IHostedMemberRpc>(HostedMemberRpcDispatcher.Instance);
            foreach (var contract in new[] { typeof(IWorkspaceRpc), typeof(IHostedDataRpc), typeof(IHostedTeamRpc), typeof(IHostedMemberRpc) })
                router.RegisterImplementationFactory(contract, _ => _server);
        });

        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton(new ServerConnectionConfig { ServerUrl = _loopback.RpcUrl });
        services.AddSingleton<HubConnectionService>();
        // One instance under both types, so connecting HubConnectionService connects the
        // connection the hosted services use.
        services.AddSingleton<IBroadcastRpcConnection>(sp => sp.GetRequiredService<HubConnectionService>());
        services.AddSingleton<IHostedDataTokenProvider, SignedInToken>();
        services.AddSingleton<BroadcastRuntimeContext>();
        services.AddSingleton<DatabaseController>();
        services.AddSingleton<HostedManualWriteGateway>();
        services.AddSingleton<IHostedManualGateway>(sp => sp.GetRequiredService<HostedManualWriteGateway>());
        services.AddSingleton<TeamDatabase>();
        services.AddSingleton<GameDatabase>();
        services.AddSingleton(sp => new HostedCacheDatabase(sp.GetRequiredService<DatabaseController>(), NullLogger<HostedCacheDatabase>.Instance, _cacheRoot));
        services.AddSingleton(sp => new HostedAssetCache(sp.GetRequiredService<IBroadcastRpcConnection>(), NullLogger<HostedAssetCache>.Instance));
        services.AddSingleton<HostedWorkspaceMirror>();
        services.AddSingleton<HostedWorkspaceClient>();
        services.AddSingleton<HostedCaptureCoordinator>();
        services.AddSingleton<HostedWorkspaceImporter>();
        services.AddSingleton<HostedWorkspaceExporter>();
        services.AddSingleton<HostedWorkspaceRpcImpl>();
        _services = services.BuildServiceProvider();

        await _services.GetRequiredService<HubConnectionService>().ConnectAsync(_loopback.RpcUrl).WaitAsync(Timeout);
        await _services.GetRequiredService<HostedWorkspaceClient>().StartAsync(CancellationToken.None);
        await _services.GetRequiredService<HostedCaptureCoordinator>().StartAsync(CancellationToken.None);
    }

    public async Task DisposeAsync()
    {
        // The coordinator is stopped before the provider disposes the services it uses.
        await _services.GetRequiredService<HostedCaptureCoordinator>().StopAsync(CancellationToken.None);
        await _services.DisposeAsync();
        await _loopback.DisposeAsync();
        // Pooled SQLite connections keep the files open; clearing the pools lets the cache folder
        // be deleted.
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        if (Directory.Exists(_cacheRoot))
            Directory.Delete(_cacheRoot, true);
    }

    private T Get<T>() where T : notnull => _services.GetRequiredService<T>();

    private async Task<List<string>> TeamNamesAsync() =>
        (await Get<TeamDatabase>().GetAllTeamsAsync()).Select(t => t.Name).Order().ToList();

    private static async Task Eventually(Func<Task<bool>> condition)
    {
        var until = DateTime.UtcNow + Timeout;
        while (!await condition())
        {
            Assert.True(DateTime.UtcNow < until, "condition not met in time");
            await Task.Delay(50);
        }
    }

    /// <summary>A workspace with one team and its player, and (withMatch) a best-of-three final of that team.</summary>
    private void SeedWorkspace(string workspaceId, bool withMatch)
    {
        var data = _server.AddWorkspace(workspaceId, "League");
        // Seq 5 means the first server write is seq 6 and the second seq 7, as the tests assert.
        data.WorkspaceSeq = 5;
        // Revision 3 means the first edit from this machine yields 4 and the edit made elsewhere
        // yields 5.
        data.Teams.Add(new HostedTeamDto { WorkspaceId = workspaceId, TeamId = 7, Name = "Alpha", Tag = "ALP", Revision = 3 });
        data.Members.Add(new HostedMemberDto { WorkspaceId = workspaceId, MemberId = 8, TeamId = 7, Alias = "Top", Tag = "EUW", Puuid = Guid.NewGuid().ToString(), Role = HostedTeamMemberRole.Player });
        if (withMatch)
            data.Matches.Add(new HostedMatchDto { WorkspaceId = workspaceId, MatchId = 11, Name = "Final", BestOf = 3, Teams = [new HostedMatchTeamDto { TeamId = 7, StagePosition = 1 }] });
    }

    [Fact]
    public async Task JoiningLeadingAndLeavingAWorkspaceSwitchesTheLocalData()
    {
        // Added before joining, so leaving must show it again.
        await Get<TeamDatabase>().AddTeamAsync(new TeamWithMembers { Name = "Local", Tag = "LOC" });
        SeedWorkspace("ws-1", withMatch: true);
        // The settings panel calls the hosted_workspace service on the app's own /ws/rpc.
        await using var app = await RpcLoopbackServer.StartAsync(register: router =>
        {
            router.RegisterDispatcher<IHostedWorkspaceRpc>(HostedWorkspaceRpcDispatcher.Instance);
            router.RegisterImplementationFactory(typeof(IHostedWorkspaceRpc), _ => Get<HostedWorkspaceRpcImpl>());
        });
        await using var panel = new RpcClient(new RpcClientOptions { Url = app.RpcUrl }, new HybridRpcSerializerProvider());
        await panel.ConnectAsync(app.RpcUrl);

        // Join: the workspace's snapshot replaces what the local readers see.
        var status = await panel.CallAsync<HostedWorkspaceStatusDto>("hosted_workspace.activate", new ActivateHostedWorkspace_Args { WorkspaceId = "ws-1" }).WaitAsync(Timeout);
        Assert.Equal("", status.Error);
        Assert.True(status.HostedModeActive);
        Assert.Equal("League", status.FocusedWorkspaceName);
        Assert.Equal(["Alpha"], await TeamNamesAsync());

        // A write by another member reaches this machine through the change stream.
        await _server.CreateTeam(new HostedTeamCommandDto { WorkspaceId = "ws-1", Name = "Beta", Tag = "BET", IsActive = true });
        await Eventually(async () => (await TeamNamesAsync()).Contains("Beta"));
        // Snapshot seq 5 plus one write gives 6.
        Assert.Equal(6, Get<HostedWorkspaceMirror>().LastAppliedSeq);

        // Lead: this machine takes the final as the match it captures into.
        status = await panel.CallAsync<HostedWorkspaceStatusDto>("hosted_workspace.set_focused_match", new SetHostedFocusedMatch_Args { MatchId = 11 }).WaitAsync(Timeout);
        Assert.Equal(11, status.FocusedMatchId);
        Assert.Equal("Final", status.FocusedMatchName);

        // Leave: the stream closes and the local database is read again.
        status = await panel.CallAsync<HostedWorkspaceStatusDto>("hosted_workspace.deactivate", null).WaitAsync(Timeout);
        Assert.False(status.HostedModeActive);
        Assert.Equal(["Local"], await TeamNamesAsync());
        // The stream closes asynchronously after deactivation, so its removal is polled for.
        await Eventually(() => Task.FromResult(_server.SubscriberCount == 0));
    }

    [Fact]
    public async Task ChangesMissedOnTheStreamAreFetchedAgainFromTheLastAppliedSeq()
    {
        SeedWorkspace("ws-1", withMatch: false);
        Assert.True(await Get<HostedWorkspaceClient>().ActivateWorkspaceAsync("ws-1"));

        // Beta's change (seq 6) never reaches the stream; Gamma's (seq 7) does. Both teams are
        // expected, fetched again from last applied seq 5.
        _server.DropNextChange = true;
        await _server.CreateTeam(new HostedTeamCommandDto { WorkspaceId = "ws-1", Name = "Beta", IsActive = true });
        await _server.CreateTeam(new HostedTeamCommandDto { WorkspaceId = "ws-1", Name = "Gamma", IsActive = true });

        await Eventually(async () => (await TeamNamesAsync()).Count == 3);
        Assert.Equal(["Alpha", "Beta", "Gamma"], await TeamNamesAsync());
        // Both writes are applied, so the mirror stands at Gamma's seq.
        Assert.Equal(7, Get<HostedWorkspaceMirror>().LastAppliedSeq);
    }

    [Fact]
    public async Task ARestartSignsInAndReopensTheSavedWorkspaceOnceTheHubConnects()
    {
        SeedWorkspace("ws-1", withMatch: false);
        // A restart: the hosted services start in the host's order, the workspace client before the
        // hub, which connects on its own to the saved server.
        await using var hub = new HubConnectionService(new ServerConnectionConfig { ServerUrl = _loopback.RpcUrl, AutoConnect = true }, NullLogger<HubConnectionService>.Instance);
        // The hub and config passed here take the place of the container's, so the client follows
        // this hub and reopens ws-1.
        using var client = ActivatorUtilities.CreateInstance<HostedWorkspaceClient>(_services, hub, new HostedModeConfig { ActiveWorkspaceId = "ws-1" });
        await client.StartAsync(CancellationToken.None);
        await hub.StartAsync(CancellationToken.None);

        // Re-opened: the snapshot is in the mirror and the change stream is open from its seq.
        await Eventually(() => Task.FromResult(_server.SubscriberCount == 1));
        Assert.True(client.IsAuthenticated);
        // No writes since the snapshot, so the mirror stands at the seeded seq 5.
        Assert.Equal(("ws-1", 5L), (client.ActiveWorkspaceId, Get<HostedWorkspaceMirror>().LastAppliedSeq));
    }

    [Fact]
    public async Task ATeamEditedWhileHostingIsSavedOnTheServerAndAnEditOnAStaleRevisionIsRefused()
    {
        SeedWorkspace("ws-1", withMatch: false);
        Assert.True(await Get<HostedWorkspaceClient>().ActivateWorkspaceAsync("ws-1"));
        var teams = Get<TeamDatabase>();

        var team = (await teams.GetTeamAsync(7))!;
        team.Name = "Alpha Prime";
        Assert.True(await teams.UpdateTeamAsync(team));
        // The seeded revision 3 became 4 on the server.
        Assert.Equal(("Alpha Prime", 4), (_server.Data("ws-1").Teams.Single().Name, _server.Data("ws-1").Teams.Single().Revision));
        await Eventually(async () => (await TeamNamesAsync()).SequenceEqual(["Alpha Prime"]));

        // An edit made elsewhere whose change has not reached this machine yet.
        _server.DropNextChange = true;
        // ExpectedRevision -1 skips the server's check; the team moves to revision 5 and this
        // machine still holds 4.
        await _server.UpdateTeam(new HostedTeamCommandDto { WorkspaceId = "ws-1", TeamId = 7, Name = "Elsewhere", ExpectedRevision = -1 });

        team.Name = "Mine";
        var refused = await Assert.ThrowsAsync<HostedManualWriteException>(() => teams.UpdateTeamAsync(team));
        // Refused with the server's current revision, and the server keeps the other edit.
        Assert.Equal(("stale_revision", 5L), (refused.Code, refused.LatestRevision));
        Assert.Equal("Elsewhere", _server.Data("ws-1").Teams.Single().Name);
    }

    [Fact]
    public async Task AWorkspaceExportedToABackupImportsIntoAnotherWorkspace()
    {
        SeedWorkspace("ws-1", withMatch: false);
        _server.AddWorkspace("ws-2", "Copy");
        // Export needs a signed-in user but no active workspace.
        Assert.True(await Get<HostedWorkspaceClient>().AuthenticateAsync());
        var backup = Path.Combine(_cacheRoot, "ws-1.lbdb");
        Directory.CreateDirectory(_cacheRoot);

        var exported = await Get<HostedWorkspaceExporter>().ExportAsync("ws-1", backup);
        Assert.Equal((1, 1), (exported.Teams, exported.Members));

        // The backup is a local database: its team and member are there under the hosted ids.
        var db = Path.Combine(_cacheRoot, "restored.sqlite");
        await DatabaseBackupArchive.ExtractDatabaseAsync(backup, db);
        await using (var restored = new MainDbContext(new DbContextOptionsBuilder<MainDbContext>().UseSqlite("Data Source=" + db).Options))
        {
            Assert.Equal("Alpha", (await restored.Teams.SingleAsync(t => t.TeamId == 7)).Name);
            // The local TeamId is unsigned; the hosted id 7 is kept as it is.
            Assert.Equal(7u, (await restored.TeamMembers.SingleAsync()).TeamId);
        }

        var imported = await Get<HostedWorkspaceImporter>().ImportAsync(backup, "ws-2");
        Assert.Equal((1, 1), (imported.Teams, imported.Members));

        // The copy's member belongs to the copy's new team.
        var copy = _server.Data("ws-2");
        // The import creates the team anew on the server with a fresh id (above 100), and the
        // member is pointed at that id.
        var team = Assert.Single(copy.Teams);
        Assert.Equal(("Alpha", "ALP"), (team.Name, team.Tag));
        var member = Assert.Single(copy.Members);
        Assert.Equal(("Top", team.TeamId, HostedTeamMemberRole.Player), (member.Alias, member.TeamId, member.Role));
    }

    /// <summary>The signed-in user's token, as the sign-in would hand it over.</summary>
    private sealed class SignedInToken : IHostedDataTokenProvider
    {
        /// <summary>
        /// The one token the server accepts. Invalidate does nothing, so the same token is handed
        /// out every time.
        /// </summary>
        public Task<string> GetTokenAsync(CancellationToken ct = default) => Task.FromResult("token-1");

        public void Invalidate()
        {
        }
    }
}
