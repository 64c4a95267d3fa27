using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Database.Model.Team;
using MiviDex.GameLib;

namespace MiviDex.Tests.Database;

/// <summary>
/// The games API (GameController) over HTTP, with the game services registered by AddGameLib.
/// </summary>
[Collection(DatabaseCollection.Name)]
public sealed class GameControllerTests
{
    [Fact]
    public async Task A_game_patched_active_starts_and_patched_inactive_ends()
    {
        // AddGameLib supplies the game services the game endpoints resolve; the host is disposed
        // at the end of the test.
        await using var host = await DatabaseTestHost.StartAsync(services => services.AddGameLib());
        var teams = host.Get<TeamDatabase>();
        var blue = await teams.AddTeamAsync(new TeamWithMembers { Name = "Blue" });
        var red = await teams.AddTeamAsync(new TeamWithMembers { Name = "Red" });
        var matchId = await host.Get<MatchDatabase>().AddMatchAsync(new MatchData { Name = "Final" }, [blue, red]);
        // Adding a match already creates its games, so the first one is patched here.
        var gameId = (await host.Get<MatchDatabase>().GetMatchAsync(matchId))!.Games[0].GameId;
        // Reads isActive back through the GET endpoint, so the check covers the response shape as
        // well as the stored flag.
        async Task<bool> IsActive() => (await host.Client.GetFromJsonAsync<JsonElement>($"api/game/{gameId}")).GetProperty("isActive").GetBoolean();
        Task<HttpResponseMessage> Patch(string json) => host.Client.PatchAsync($"api/game/{gameId}", new StringContent(json, Encoding.UTF8, "application/json"));

        // Each PATCH body carries only isActive; no other game field is sent.
        Assert.Equal(HttpStatusCode.OK, (await Patch("""{"isActive":true}""")).StatusCode);
        Assert.True(await IsActive());
        Assert.Equal(HttpStatusCode.OK, (await Patch("""{"isActive":false}""")).StatusCode);
        Assert.False(await IsActive());
    }
}
