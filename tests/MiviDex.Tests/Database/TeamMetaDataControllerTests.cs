using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;

namespace MiviDex.Tests.Database;

/// <summary>
/// The teams API (TeamMetaDataController) over HTTP, with a free account's features.
/// </summary>
[Collection(DatabaseCollection.Name)]
public sealed class TeamMetaDataControllerTests : IAsyncLifetime
{
    private DatabaseTestHost _host = null!;
    private HttpClient _client = null!;

    public async Task InitializeAsync()
    {
        _host = await DatabaseTestHost.StartAsync();
        _client = _host.Client;
    }

    public async Task DisposeAsync() => await _host.DisposeAsync();

    private static StringContent Json(string json) => new(json, Encoding.UTF8, "application/json");

    /// <summary>
    /// Single-team reads use api/team/{id}; all writes use api/teams.
    /// </summary>
    private async Task<JsonElement> GetTeam(uint id) =>
        JsonDocument.Parse(await _client.GetStringAsync($"api/team/{id}")).RootElement;

    [Fact]
    public async Task TeamRoundTripsThroughCreateReadUpdateAndDelete()
    {
        var created = await _client.PostAsync("api/teams", Json("""
            {"name":"Blue","tag":"BLU","primaryColor":"#112233FF",
             "members":[{"alias":"Top","tag":"EUW","role":"Player"}]}
            """));
        Assert.Equal(HttpStatusCode.OK, created.StatusCode);
        var id = await created.Content.ReadFromJsonAsync<uint>();

        var team = await GetTeam(id);
        Assert.Equal("Blue", team.GetProperty("name").GetString());
        // The colour comes back exactly as sent, in #RRGGBBAA form.
        Assert.Equal("#112233FF", team.GetProperty("primaryColor").GetString());
        var member = team.GetProperty("members")[0];
        Assert.Equal("Player", member.GetProperty("role").GetString());
        var memberId = member.GetProperty("memberId").GetUInt32();

        // PATCH renames, edits the listed member and adds an unlisted one.
        var patched = await _client.PatchAsync($"api/teams/{id}", Json(
            $$"""{"name":"Blue Renamed","members":[{"memberId":{{memberId}},"alias":"NewTop"},{"alias":"Jungle","role":"Player"}]}"""));
        Assert.Equal(HttpStatusCode.OK, patched.StatusCode);
        team = await GetTeam(id);
        Assert.Equal("Blue Renamed", team.GetProperty("name").GetString());
        Assert.Equal(["NewTop", "Jungle"], team.GetProperty("members").EnumerateArray().Select(m => m.GetProperty("alias").GetString()));

        // A PATCH member list replaces the roster: the members it leaves out are removed.
        await _client.PatchAsync($"api/teams/{id}", Json($$"""{"members":[{"memberId":{{memberId}}}]}"""));
        // A member sent with only its id is kept, and every member left out is removed, leaving 1.
        Assert.Equal(1, (await GetTeam(id)).GetProperty("members").GetArrayLength());

        Assert.Equal(HttpStatusCode.OK, (await _client.PutAsync($"api/teams/{id}/active/false", null)).StatusCode);
        Assert.False((await GetTeam(id)).GetProperty("isActive").GetBoolean());
        // Colours are given in the order primary, secondary, tertiary, background. A six-digit
        // colour gains an FF alpha: #00FF00 is read back as #00FF00FF.
        var colors = await _client.PutAsync($"api/teams/{id}/colors", Json("""["#FF0000","#00FF00","#0000FF","#FFFFFF"]"""));
        Assert.Equal(HttpStatusCode.OK, colors.StatusCode);
        Assert.Equal("#00FF00FF", (await GetTeam(id)).GetProperty("secondaryColor").GetString());

        Assert.Equal(HttpStatusCode.OK, (await _client.DeleteAsync($"api/teams/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"api/team/{id}")).StatusCode);
        var again = await _client.DeleteAsync($"api/teams/{id}");
        // Deleting a team that is already gone gives 400, unlike the 404 from reading it.
        Assert.Equal(HttpStatusCode.BadRequest, again.StatusCode);
    }

    [Fact]
    public async Task MissingTeamAnswers404()
    {
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("api/team/999")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await _client.PatchAsync("api/teams/999", Json("{}"))).StatusCode);
        // The name body is a JSON string, hence the escaped quotes.
        Assert.Equal(HttpStatusCode.NotFound, (await _client.PutAsync("api/teams/999/name", Json("\"x\""))).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("api/teams/999/scores")).StatusCode);
    }

    [Fact]
    public async Task InvalidBodiesAreRefused()
    {
        // The body is truncated JSON.
        Assert.Equal(HttpStatusCode.BadRequest, (await _client.PostAsync("api/teams", Json("{\"name\":"))).StatusCode);
        // Created with no members, so the check at the end can show that the refused PATCH added
        // none.
        var id = await (await _client.PostAsync("api/teams", Json("""{"name":"Red","tag":"RED","members":[]}"""))).Content.ReadFromJsonAsync<uint>();
        // Four colours are needed, one each for primary, secondary, tertiary and background.
        Assert.Equal(HttpStatusCode.BadRequest, (await _client.PutAsync($"api/teams/{id}/colors", Json("""["#FF0000"]"""))).StatusCode);
        // An icon body that is no image is refused.
        Assert.Equal(HttpStatusCode.BadRequest, (await _client.PutAsync($"api/teams/{id}/icon", Json("\"not an image\""))).StatusCode);
        // A free account may not set player display names.
        var named = await _client.PostAsync("api/teams", Json("""{"name":"X","tag":"X","members":[{"alias":"A","displayName":"Shown"}]}"""));
        Assert.Equal(HttpStatusCode.Forbidden, named.StatusCode);
        var patched = await _client.PatchAsync($"api/teams/{id}", Json("""{"members":[{"alias":"A","displayName":"Shown"}]}"""));
        Assert.Equal(HttpStatusCode.Forbidden, patched.StatusCode);
        // The Forbidden PATCH left the roster unchanged.
        Assert.Equal(0, (await GetTeam(id)).GetProperty("members").GetArrayLength());
    }
}
