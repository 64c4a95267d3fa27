using System.Net;
using System.Net.Http.Json;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Database.Model.Member;
using MiviDex.Common.Database.Model.Season;
using MiviDex.Common.Database.Model.Team;

namespace MiviDex.Tests.Database;

/// <summary>
/// The teams API while a hosted workspace is focused: its writes go to the hosted workspace, not
/// to the local database.
/// </summary>
[Collection(DatabaseCollection.Name)]
public sealed class HostedTeamWritesTests : IAsyncLifetime
{
    /// <summary>
    /// Registered as the IHostedManualGateway singleton, so the teams API routes through it. It
    /// starts inactive, which lets the setup below write to the local database.
    /// </summary>
    private readonly Workspace _workspace = new();
    private DatabaseTestHost _host = null!;

    public async Task InitializeAsync() =>
        _host = await DatabaseTestHost.StartAsync(services => services.AddSingleton<IHostedManualGateway>(_workspace));

    public async Task DisposeAsync() => await _host.DisposeAsync();

    private static StringContent Json(string json) => new(json, Encoding.UTF8, "application/json");

    [Fact]
    public async Task TeamWritesGoToTheFocusedWorkspace()
    {
        var local = _host.Get<TeamDatabase>();
        // Two members are created locally first, so the PATCH below can keep one by id and drop
        // the other.
        var id = await local.AddTeamAsync(new TeamWithMembers { Name = "Blue", Members = [new TeamMember { Alias = "Top" }, new TeamMember { Alias = "Mid" }] });
        var team = (await local.GetTeamAsync(id))!;
        // From here IsHostedManualWriteActive is true and team writes must go to the workspace.
        _workspace.Active = true;

        var created = await _host.Client.PostAsync("api/teams", Json("""{"name":"Red","tag":"RED","members":[{"alias":"Jungle"}]}"""));
        Assert.Equal(HttpStatusCode.OK, created.StatusCode);
        // 500 is what the fake's RouteCreateTeamAsync returns, so this proves the id comes from
        // the workspace and not from a local insert.
        Assert.Equal(500u, await created.Content.ReadFromJsonAsync<uint>());

        // The PATCH keeps the first member, renamed, and drops the second.
        var patch = $$"""{"name":"Blue 2","members":[{"memberId":{{team.Members[0].MemberId}},"alias":"Top 2"}]}""";
        Assert.Equal(HttpStatusCode.OK, (await _host.Client.PatchAsync($"api/teams/{id}", Json(patch))).StatusCode);

        // Order is asserted. The create sends the team before its member. The PATCH deletes the
        // dropped member before updating the team and the kept member.
        Assert.Equal(["create team Red", "create member Jungle", $"delete member {team.Members[1].MemberId}", "update team Blue 2", "update member Top 2"], _workspace.Calls);
        // Neither the created team nor the rename reached the local database.
        Assert.DoesNotContain("Red", (await local.GetAllTeamsAsync()).Select(t => t.Name));
        Assert.Equal("Blue", (await local.GetTeamAsync(id))!.Name);
    }

    /// <summary>Records the mutations sent to the hosted workspace.</summary>
    private sealed class Workspace : IHostedManualGateway
    {
        public bool Active { get; set; }
        public List<string> Calls { get; } = new();
        public bool IsHostedManualWriteActive => Active;
        public void ThrowUnsupported(string operation) => throw new InvalidOperationException(operation);
        public Task<uint> RouteCreateTeamAsync(TeamWithMembers team) { Calls.Add($"create team {team.Name}"); return Task.FromResult(500u); }
        public Task RouteUpdateTeamAsync(TeamWithMembers team) { Calls.Add($"update team {team.Name}"); return Task.CompletedTask; }
        public Task RouteDeleteTeamAsync(uint teamId) { Calls.Add($"delete team {teamId}"); return Task.CompletedTask; }
        /// <summary>
        /// Routes this test does not expect throw, so an unexpected call fails the test instead of
        /// passing silently.
        /// </summary>
        public Task RouteSetTeamActiveAsync(uint teamId, bool isActive) => throw new NotSupportedException();
        public Task<string?> RouteSetTeamIconAsync(uint teamId, string base64OrDataUrl) => throw new NotSupportedException();
        /// <summary>
        /// Returns 600, which differs from the team's 500, so the two ids can't be mixed up.
        /// </summary>
        public Task<uint> RouteCreateMemberAsync(TeamMember member) { Calls.Add($"create member {member.Alias}"); return Task.FromResult(600u); }
        public Task RouteUpdateMemberAsync(TeamMember member) { Calls.Add($"update member {member.Alias}"); return Task.CompletedTask; }
        public Task RouteDeleteMemberAsync(uint memberId) { Calls.Add($"delete member {memberId}"); return Task.CompletedTask; }
        public Task<uint> RouteCreateSeasonAsync(SeasonData season) => throw new NotSupportedException();
        public Task RouteUpdateSeasonAsync(SeasonData season) => throw new NotSupportedException();
        public Task RouteDeleteSeasonAsync(uint seasonId) => throw new NotSupportedException();
        public Task RouteSetSeasonActiveAsync(uint seasonId) => throw new NotSupportedException();
        public Task<string?> RouteSetSeasonIconAsync(uint seasonId, string base64OrDataUrl) => throw new NotSupportedException();
        public Task<uint> RouteCreateMatchAsync(MatchData match, IReadOnlyList<uint> teamIds) => throw new NotSupportedException();
        public Task RouteUpdateMatchAsync(MatchWithGamesAndTeams match) => throw new NotSupportedException();
        public Task RouteUpdateMatchFormatAsync(MatchWithGamesAndTeams match, int bestOf) => throw new NotSupportedException();
        public Task RouteUpdateMatchTeamsAsync(uint matchId, IReadOnlyList<uint> teamIds) => throw new NotSupportedException();
        public Task RouteDeleteMatchAsync(uint matchId) => throw new NotSupportedException();
        public Task RouteSetGameCompleteAsync(uint gameId, bool isComplete) => throw new NotSupportedException();
        public Task RouteSetGameDateAsync(uint gameId, DateTime? date) => throw new NotSupportedException();
        public Task RouteSetTeamSeasonScoreAsync(uint seasonId, uint teamId, uint wins, uint losses) => throw new NotSupportedException();
    }
}
