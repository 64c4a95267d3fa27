using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Farsight;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Database.Model.Member;
using MiviDex.Common.Database.Model.Team;
using MiviDex.Common.GameDataSource;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.State;
using MiviDex.Tests.Database;
using MiviDex.Tests.Ingame;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.Tests.Game;

/// <summary>
/// The live game state API (/api/game/state) over HTTP, on a game the connector stand-in feeds and
/// the teams of the running game in the local database.
/// </summary>
[Collection(DatabaseCollection.Name)]
public class GameStateControllerTests
{
    [Fact]
    public async Task A_running_game_gives_its_clock_players_order_and_dragons()
    {
        await using var host = await DatabaseTestHost.StartAsync(services =>
        {
            // The data source reads the game from the static LeagueConnector, which the test
            // feeds.
            services.AddSingleton<IGameDataSource, LocalFarsightDataSource>();
            services.AddTransient<IngameState>();
            services.AddTransient<UniqueChampionData>();
        });
        var client = host.Client;
        // A team that is not playing takes the first id, so the playing teams' ids differ from their sides.
        await host.Get<TeamDatabase>().AddTeamAsync(new TeamWithMembers { Name = "Bench" });
        var blue = await host.Get<TeamDatabase>().AddTeamAsync(new TeamWithMembers { Name = "Blue", Members = [new TeamMember { Alias = "Alpha#EUW", GivenName = "Ada" }] });
        var red = await host.Get<TeamDatabase>().AddTeamAsync(new TeamWithMembers { Name = "Red" });
        // An active best-of-one between Blue and Red; StartNextGameAsync must start its first game
        // for the state to find these teams.
        await host.Get<MatchDatabase>().AddMatchAsync(new MatchData { IsActive = true, Type = BestOfType.BO1 }, [blue, red]);
        Assert.True(await host.Get<GameDatabase>().StartNextGameAsync());

        var controller = host.Get<IngameController>();
        await controller.Enable(null, fromConfig: true);

        // No game, no state.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("api/game/state/time")).StatusCode);
        try
        {
            LeagueConnector.Connect(Snapshot());
            // State is read only once the controller reports the game as Running.
            await IngameControllerTests.WaitFor(() => controller.CurrentGameStatus.Value == GameState.Running);

            Assert.Equal(300f, await client.GetFromJsonAsync<float>("api/game/state/time"));

            var teams = JsonDocument.Parse(await client.GetStringAsync("api/game/state/team/all/participant")).RootElement;
            // Players are grouped under the team's database id, not its side; Blue is side 1 here.
            var alpha = Assert.Single(teams.GetProperty(blue.ToString()).EnumerateArray());
            // "Alpha#EUW" is split at '#' into name and hashtag; the given name comes from the
            // team member with that alias.
            Assert.Equal(("Alpha", "EUW", "Ada"), (alpha.GetProperty("playerName").GetString(), alpha.GetProperty("playerHashtag").GetString(), alpha.GetProperty("givenName").GetString()));
            // Level 6 starts at 2400 experience and level 7 at 3180.
            var experience = alpha.GetProperty("experience");
            // The current value 2500 is the hero's Experience field.
            Assert.Equal((2400f, 2500f, 3180f), (experience.GetProperty("levelStart").GetSingle(), experience.GetProperty("current").GetSingle(), experience.GetProperty("nextLevel").GetSingle()));
            // Stacks come from the count of the NasusQStacks buff: 120.
            Assert.Equal(120, alpha.GetProperty("stacksData").GetProperty("stacks").GetInt32());
            // The baron buff ends at 400, after the game time of 300; no elder buff is present.
            Assert.True(alpha.GetProperty("hasBaron").GetBoolean());
            Assert.False(alpha.GetProperty("hasElder").GetBoolean());
            // Q at rank 3 of cooldowns 8/7/6/5/4, on cooldown until 304.
            var q = Assert.Single(alpha.GetProperty("abilities").EnumerateArray());
            // Rank 3 takes the third cooldown: 8/7/6/5/4 gives 6.
            Assert.Equal((6f, 304f, 3), (q.GetProperty("totalCooldown").GetSingle(), q.GetProperty("readyAt").GetSingle(), q.GetProperty("level").GetInt32()));
            var beta = Assert.Single(teams.GetProperty(red.ToString()).EnumerateArray());
            // Game time 300 plus RespawnTime 10 gives 310.
            Assert.Equal(310f, beta.GetProperty("respawnAt").GetSingle());
            var blueOnly = JsonDocument.Parse(await client.GetStringAsync($"api/game/state/team/{blue}/participant")).RootElement;
            // Entries on the per-team route carry the full name with its hashtag.
            Assert.Equal("Alpha#EUW", Assert.Single(blueOnly.EnumerateArray()).GetProperty("name").GetString());

            // The order must name every player once.
            Assert.Equal(HttpStatusCode.BadRequest, (await client.PutAsJsonAsync("api/game/state/team/all/participant/order", new[] { "Alpha#EUW", "Gamma#EUW" })).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await client.PutAsJsonAsync("api/game/state/team/all/participant/order", new[] { "Beta#EUW", "Alpha#EUW" })).StatusCode);
            Assert.Equal(["Beta#EUW", "Alpha#EUW"], await client.GetFromJsonAsync<List<string>>("api/game/state/team/all/participant/order"));

            Assert.Equal(HttpStatusCode.OK, (await client.PatchAsJsonAsync("api/game/state/team/1/dragons", new[] { "Ocean", "Infernal" })).StatusCode);
            Assert.Equal(["Ocean", "Infernal"], await client.GetFromJsonAsync<List<string>>("api/game/state/team/1/dragons"));
            // An unknown team, 7, answers NotFound rather than an empty list.
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("api/game/state/team/7/dragons")).StatusCode);
        }
        finally
        {
            LeagueConnector.Disconnect();
        }
    }

    /// <summary>
    /// Two heroes, one per team: Alpha alive on team 1, Beta dead on team 2.
    /// </summary>
    private static GameInfo Snapshot() => new()
    {
        GameTime = 300f,
        Heroes =
        [
            new AIHeroClient
            {
                HeroIndex = 0,
                Info = new HeroInfo { NetworkId = 1, Team = 1, Name = "Alpha#EUW" },
                Common = new HeroCommon { Identifier = "Nasus", IsAlive = true, Health = 500, MaxHealth = 1000, Level = 6 },
                Experience = 2500,
                Resource = 200, MaxResource = 400, ResourceType = "Mana",
                Buffs = [new BuffData { Name = "NasusQStacks", Count = 120, EndTime = 9999 }, new BuffData { Name = "exaltedwithbaronnashor", EndTime = 400 }],
                Spells = [new SpellData { Index = 0, Name = "NasusQ", Level = 3, ReadyAt = 304, Cooldowns = [8, 7, 6, 5, 4] }]
            },
            new AIHeroClient
            {
                HeroIndex = 5,
                Info = new HeroInfo { NetworkId = 2, Team = 2, Name = "Beta#EUW" },
                Common = new HeroCommon { Identifier = "Jinx", IsAlive = false, Level = 1 },
                RespawnTime = 10
            }
        ]
    };
}
