using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Providers;
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Database.Model.PostGame;
using MiviDex.Common.Database.Model.Team;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Serialization;
using MiviDex.GameLib;
using MiviDex.GameLib.PostGame.State;
using MiviDex.Tests.Database;
using MiviDex.Web.Services;
using MiviDex.Web.Websocket;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.Tests.PostGame;

/// <summary>
/// The post-game API (/api/postgame) over HTTP, with the post-game services registered by
/// AddGameLib as the host registers them.
/// </summary>
[Collection(DatabaseCollection.Name)]
public sealed class PostGameWebControllerTests : IAsyncLifetime
{
    private DatabaseTestHost _host = null!;
    private HttpClient _client = null!;

    public async Task InitializeAsync()
    {
        // AddGameLib plus the extra services it relies on, as the host registers them.
        _host = await DatabaseTestHost.StartAsync(services =>
        {
            services.AddGameLib();
            services.AddSingleton<IStyleVariantSerializer, StyleJsonSerializer>();
            services.AddSingleton<StyleVariantManager>();
            services.AddSingleton<PostGameSocketServer>();
            services.AddSingleton<WebServerInfoService>();
        });
        _client = _host.Client;
    }

    public async Task DisposeAsync() => await _host.DisposeAsync();

    /// <summary>
    /// The session stays valid for an hour, longer than any test, and PostGameView is the feature
    /// the post-game API checks.
    /// </summary>
    private void GrantPostGameView()
    {
        var credentials = _host.Get<CredentialsConfig>();
        credentials.SetSession(EmailPasswordAuth.ProviderName, "id", "access", "refresh", DateTime.UtcNow.AddHours(1), null);
        credentials.SetFeatures(["PostGameView"]);
    }

    private static StringContent Json(string json) => new(json, Encoding.UTF8, "application/json");

    private async Task<JsonElement> GetJson(string uri)
    {
        var response = await _client.GetAsync(uri);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
    }

    [Fact]
    public async Task A_mocked_post_game_gives_an_overview_with_both_teams_and_their_players()
    {
        // A free account is refused the post-game API.
        Assert.Equal(HttpStatusCode.Forbidden, (await _client.GetAsync("api/postgame/overview/mock")).StatusCode);

        GrantPostGameView();
        // Turning mocking on answers with the new mocking state.
        Assert.True(await (await _client.PostAsync("api/postgame/mock/true", null)).Content.ReadFromJsonAsync<bool>());

        var overview = await GetJson("api/postgame/overview/mock");
        var teams = overview.GetProperty("teams").EnumerateArray().ToList();
        Assert.Equal(2, teams.Count);
        // Player indices run across both teams, 0 to 4 on the first and 5 to 9 on the second,
        // rather than restarting per team.
        Assert.Equal([0, 1, 2, 3, 4], teams[0].GetProperty("players").EnumerateArray().Select(p => p.GetProperty("playerIndex").GetInt32()));
        Assert.Equal([5, 6, 7, 8, 9], teams[1].GetProperty("players").EnumerateArray().Select(p => p.GetProperty("playerIndex").GetInt32()));
        // Team kills are the sum of its players' kills.
        foreach (var team in teams)
            Assert.Equal(team.GetProperty("kills").GetInt32(), team.GetProperty("players").EnumerateArray().Sum(p => p.GetProperty("kills").GetInt32()));
    }

    [Fact]
    public async Task A_stored_game_gives_its_overview_with_team_names_and_players_by_side()
    {
        GrantPostGameView();
        var teams = _host.Get<TeamDatabase>();
        var blue = await teams.AddTeamAsync(new TeamWithMembers { Name = "Blue", Tag = "BLU" });
        var red = await teams.AddTeamAsync(new TeamWithMembers { Name = "Red", Tag = "RED" });
        var matches = _host.Get<MatchDatabase>();
        // Adding a match creates its games, and the first of them receives the stored post-game
        // data.
        var matchId = await matches.AddMatchAsync(new MatchData { Name = "Final" }, [blue, red]);
        var gameId = (await matches.GetMatchAsync(matchId))!.Games[0].GameId;
        await _host.Get<GameDatabase>().SavePostGameInfosAsync(gameId, PostGameDataType.PostGame, new PostGameInfos
        {
            // Red played on the blue side.
            TeamInfos = [new() { TeamId = red, TeamSide = Team.Order, Kills = 3 }, new() { TeamId = blue, TeamSide = Team.Chaos, Kills = 1 }],
            PlayerInfos = [new() { TeamSide = Team.Chaos, LaneIndex = 2, ChampionIdentifier = "Ahri", Kills = 1 },
                           new() { TeamSide = Team.Order, LaneIndex = 0, ChampionIdentifier = "Gnar", Kills = 3 }],
        });

        var overview = await GetJson($"api/postgame/overview/{gameId}");
        // Teams are looked up by name, because the team called Red is on the Order side here.
        var byName = overview.GetProperty("teams").EnumerateArray().ToDictionary(t => t.GetProperty("name").GetString()!);
        Assert.Equal("Gnar", byName["Red"].GetProperty("players")[0].GetProperty("championIdentifier").GetString());
        Assert.Equal(0, byName["Red"].GetProperty("players")[0].GetProperty("playerIndex").GetInt32());
        Assert.Equal("Ahri", byName["Blue"].GetProperty("players")[0].GetProperty("championIdentifier").GetString());
        Assert.Equal(7, byName["Blue"].GetProperty("players")[0].GetProperty("playerIndex").GetInt32());

        // In this route, Red names the side, not the team: the Chaos player in the Mid lane is
        // Ahri, though the team named Red played Order.
        var stats = await GetJson($"api/postgame/player_stats/{gameId}/Red/Mid");
        Assert.Equal("Ahri", stats.GetProperty("championIdentifier").GetString());

        // A game's match data is found by the game's id.
        var rematch = await matches.AddMatchAsync(new MatchData { Name = "Rematch", Type = BestOfType.BO3 }, [blue, red]);
        // A best-of-three match has three games, and Games[2] is the last of them.
        var lastGameId = (await matches.GetMatchAsync(rematch))!.Games[2].GameId;
        Assert.Equal(rematch, (await GetJson($"api/postgame/matchdata/{lastGameId}")).GetProperty("matchId").GetUInt32());
    }

    [Fact]
    public async Task Switching_the_active_component_is_what_is_reported_next_and_clearing_empties_it()
    {
        GrantPostGameView();
        await _client.PostAsync("api/postgame/mock/true", null);

        // "current" in place of a game id uses the current game, which is the mocked one while
        // mocking.
        Assert.Equal(HttpStatusCode.OK, (await _client.PostAsync("api/postgame/active/MatchupOverview/current", Json("{}"))).StatusCode);
        Assert.Equal("MatchupOverview", (await GetJson("api/postgame/active-component")).GetProperty("componentName").GetString());

        Assert.Equal(HttpStatusCode.OK, (await _client.PostAsync("api/postgame/active/GameAnalysis/current/player/7", Json("{}"))).StatusCode);
        var active = await GetJson("api/postgame/active-component");
        Assert.Equal("GameAnalysis", active.GetProperty("componentName").GetString());
        Assert.Equal(7, active.GetProperty("playerIndex").GetInt32());
        // While mocking, a component put on air is pinned so the rotation keeps it.
        Assert.Equal("GameAnalysis", (await GetJson("api/postgame/mock/component")).GetProperty("pinnedComponent").GetString());
        // The mocked player stats follow the player index of the active component.
        Assert.Equal(7, (await GetJson("api/postgame/player_stats/mock")).GetProperty("playerIndex").GetInt32());

        // Clearing both empties the active component and removes the mock pin.
        Assert.Equal(HttpStatusCode.OK, (await _client.DeleteAsync("api/postgame/active-component")).StatusCode);
        var cleared = await _client.GetAsync("api/postgame/active-component");
        Assert.Equal(HttpStatusCode.OK, cleared.StatusCode);
        // A cleared active component still answers 200, with an empty body rather than 404.
        Assert.Equal("", await cleared.Content.ReadAsStringAsync());
        Assert.Equal("", (await GetJson("api/postgame/mock/component")).GetProperty("pinnedComponent").GetString());
    }

    [Fact]
    public async Task The_mock_rotation_puts_the_post_game_overlays_on_air_in_turn_until_one_is_pinned()
    {
        GrantPostGameView();
        var rotation = _host.Get<PostGameMockRotationService>();
        // With mocking off there is nothing to rotate, so RotateNext reports false.
        Assert.False(rotation.RotateNext());

        await _client.PostAsync("api/postgame/mock/true", null);
        Assert.True(rotation.RotateNext());
        var first = (await GetJson("api/postgame/active-component")).GetProperty("componentName").GetString();
        Assert.True(rotation.RotateNext());
        var second = (await GetJson("api/postgame/active-component")).GetProperty("componentName").GetString();
        // Each rotation moves on to a different overlay.
        Assert.NotEqual(first, second);

        Assert.Equal(HttpStatusCode.OK, (await _client.PostAsync($"api/postgame/mock/component/{first}/true", null)).StatusCode);
        // Once an overlay is pinned, rotation stops and the pinned overlay stays on air.
        Assert.False(rotation.RotateNext());
        Assert.Equal(first, (await GetJson("api/postgame/active-component")).GetProperty("componentName").GetString());

        // Pinning is refused once mocking is off.
        await _client.PostAsync("api/postgame/mock/false", null);
        Assert.Equal(HttpStatusCode.BadRequest, (await _client.PostAsync($"api/postgame/mock/component/{second}/true", null)).StatusCode);
    }

    [Fact]
    public async Task An_unknown_game_id_answers_not_found_and_cannot_be_put_on_air()
    {
        GrantPostGameView();

        var overview = await _client.GetAsync("api/postgame/overview/4242");
        Assert.Equal(HttpStatusCode.NotFound, overview.StatusCode);
        // The body text is part of the contract and is checked word for word.
        Assert.Equal("No post-game overview found for game 4242", await overview.Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("api/postgame/damage/4242")).StatusCode);

        var activate = await _client.PostAsync("api/postgame/active/MatchupOverview/4242", Json("{}"));
        // Putting an unknown game on air is a 400, not a 404, and the active component stays
        // empty.
        Assert.Equal(HttpStatusCode.BadRequest, activate.StatusCode);
        Assert.Equal("No game found for gameId 4242", await activate.Content.ReadAsStringAsync());
        Assert.Equal("", await (await _client.GetAsync("api/postgame/active-component")).Content.ReadAsStringAsync());
    }
}
