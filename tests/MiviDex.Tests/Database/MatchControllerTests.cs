using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.Team;

namespace MiviDex.Tests.Database;

/// <summary>
/// The series API (MatchController) over HTTP, with a free account's features.
/// </summary>
[Collection(DatabaseCollection.Name)]
public sealed class MatchControllerTests : IAsyncLifetime
{
    private DatabaseTestHost _host = null!;
    private HttpClient _client = null!;
    private uint _blue;
    private uint _red;

    public async Task InitializeAsync()
    {
        _host = await DatabaseTestHost.StartAsync();
        _client = _host.Client;
        var teams = _host.Get<TeamDatabase>();
        _blue = await teams.AddTeamAsync(new TeamWithMembers { Name = "Blue", Tag = "BLU" });
        _red = await teams.AddTeamAsync(new TeamWithMembers { Name = "Red", Tag = "RED" });
    }

    public async Task DisposeAsync() => await _host.DisposeAsync();

    private static StringContent Json(string json) => new(json, Encoding.UTF8, "application/json");

    /// <summary>
    /// The defaults give a best-of-three Fearless series between Blue and Red, marked current. type
    /// is sent as a bare number, ruleSet as a quoted name.
    /// </summary>
    private async Task<uint> AddMatch(string type = "3", string ruleSet = "Fearless")
    {
        var response = await _client.PutAsync("api/match", Json(
            $$"""{"name":"Final","type":{{type}},"isCurrent":true,"ruleSet":"{{ruleSet}}","teams":[{{_blue}},{{_red}}]}"""));
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<uint>();
    }

    [Fact]
    public async Task SeriesBetweenTwoTeamsPlaysItsGamesAndGetsItsWinner()
    {
        var id = await AddMatch();
        var current = JsonDocument.Parse(await _client.GetStringAsync("api/match/current")).RootElement;
        Assert.Equal(id, current.GetProperty("matchId").GetUInt32());
        // Best of three: all three games exist as soon as the series is created.
        Assert.Equal(3, current.GetProperty("games").GetArrayLength());
        Assert.Equal([_blue, _red], current.GetProperty("teams").EnumerateArray().Select(t => t.GetProperty("teamId").GetUInt32()));
        // Stage team slots count from 1, so slot 2 is the second listed team, Red.
        Assert.Equal(_red, (await _client.GetFromJsonAsync<JsonElement>($"api/match/{id}/stage/team/2")).GetProperty("teamId").GetUInt32());

        // Red wins the first two games; completing the series makes it the winner.
        var games = _host.Get<GameDatabase>();
        // Two wins out of three decide the series on the scoreboard. The winner endpoint still
        // answers 404 until the series is completed.
        for (var i = 0; i < 2; i++)
        {
            await games.StartNextGameAsync();
            await games.SetGameWinner((await games.GetCurrentGameAsync())!, _red);
            await games.FinishCurrentGameAsync();
        }
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"api/match/{id}/winner")).StatusCode);
        // Completing the current series sets its winner from the games played.
        Assert.Equal(HttpStatusCode.OK, (await _client.PostAsync("api/match/current", null)).StatusCode);
        Assert.Equal(_red, (await _client.GetFromJsonAsync<JsonElement>($"api/match/{id}/winner")).GetProperty("teamId").GetUInt32());
        // Once completed, the series is no longer current and becomes the previous one.
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("api/match/current")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await _client.GetAsync("api/match/previous/id")).StatusCode);

        // Clearing the winner reopens the series as scheduled; a new winner closes it again.
        Assert.Equal(HttpStatusCode.OK, (await _client.DeleteAsync($"api/match/{id}/winner")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"api/match/{id}/winner")).StatusCode);
        // A winner can also be set directly by team id, without playing games.
        Assert.Equal(HttpStatusCode.OK, (await _client.PutAsync($"api/match/{id}/winner/{_blue}", null)).StatusCode);
        Assert.Equal(_blue, (await _client.GetFromJsonAsync<JsonElement>($"api/match/{id}/winner")).GetProperty("teamId").GetUInt32());

        Assert.Equal(HttpStatusCode.OK, (await _client.DeleteAsync($"api/match/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"api/match/{id}")).StatusCode);
    }

    [Fact]
    public async Task MissingSeriesAnswers404()
    {
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("api/match/current")).StatusCode);
        // 999 is an id no test creates.
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("api/match/999")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await _client.PutAsync("api/match/999/winner/1", null)).StatusCode);
        // A missing series gives 404 even on routes that take further ids or a body.
        Assert.Equal(HttpStatusCode.NotFound, (await _client.PutAsync("api/match/999/teams", Json("[1,2]"))).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("api/match/999/fearless/bans")).StatusCode);
    }

    [Fact]
    public async Task InvalidRequestsAreRefused()
    {
        // The series length is read as a number and the rule set as its name.
        Assert.Equal(HttpStatusCode.BadRequest, (await _client.PutAsync("api/match", Json($$"""{"type":"BO3","ruleSet":"Standard","teams":[{{_blue}}]}"""))).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await _client.PutAsync("api/match", Json($$"""{"type":3,"ruleSet":"Sometimes","teams":[{{_blue}}]}"""))).StatusCode);
        var id = await AddMatch();
        // Inside an existing series, an unknown team id is a bad request (400), not a missing
        // resource.
        Assert.Equal(HttpStatusCode.BadRequest, (await _client.PutAsync($"api/match/{id}/teams", Json($$"""[{{_blue}},999]"""))).StatusCode);
        // Switching the live series needs the Basic tier, which a free account lacks.
        Assert.Equal(HttpStatusCode.Forbidden, (await _client.PostAsync($"api/match/current/{id}/switch", null)).StatusCode);
    }
}
