using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.AppState;
using MiviDex.Common.Config;
using MiviDex.Common.Data.AppState;
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Database.Model.Team;
using MiviDex.GameLib.Pregame.Events;
using MiviDex.GameLib.Pregame.Lcu;
using MiviDex.GameLib.Pregame.State;

namespace MiviDex.Tests.Pregame;

/// <summary>
/// PreGameController reading a League client API served on a loopback port (the address comes
/// from LeagueClientConfig, as a run sets it).
/// </summary>
public sealed class PreGameControllerTests : IAsyncLifetime
{
    /// <summary>
    /// LeagueClientApi sends this through LeagueClientConfig, and the stub's middleware answers any
    /// other Authorization header with 401.
    /// </summary>
    private const string Password = "secret";
    private WebApplication _app = null!;
    /// <summary>
    /// The gameflow endpoint serves this value, so changing it ends champion select on the next
    /// poll.
    /// </summary>
    private string _phase = "ChampSelect";
    private string _address = "";

    // Blue has locked Annie in its first cell and banned nothing yet; red's first cell is
    // picking Ashe and red's ban (actor cell 5) is Teemo.
    private const string Session = """
        {
          "myTeam": [ { "cellId": 0, "team": 1, "puuid": "blue-0", "gameName": "B0", "championId": 1 },
                      { "cellId": 1, "team": 1, "puuid": "blue-1" }, { "cellId": 2, "team": 1 },
                      { "cellId": 3, "team": 1 }, { "cellId": 4, "team": 1 } ],
          "theirTeam": [ { "cellId": 5, "team": 2, "puuid": "red-0", "championPickIntent": 22 },
                         { "cellId": 6, "team": 2 }, { "cellId": 7, "team": 2 },
                         { "cellId": 8, "team": 2 }, { "cellId": 9, "team": 2 } ],
          "actions": [ [ { "actorCellId": 5, "type": "ban", "championId": 17, "completed": true } ],
                       [ { "actorCellId": 0, "type": "pick", "championId": 1, "completed": true },
                         { "actorCellId": 5, "type": "pick", "championId": 22, "isInProgress": true } ] ],
          "timer": { "phase": "BAN_PICK", "adjustedTimeLeftInPhase": 27000 }
        }
        """;

    public async Task InitializeAsync()
    {
        // BaseAppDataPath is static and is pointed at a fresh temp directory before the database
        // is created, so this test's data stays apart.
        ConfigUtils.BaseAppDataPath = _dataPath;
        _database = new DatabaseController(NullLogger<DatabaseController>.Instance);

        var builder = WebApplication.CreateSlimBuilder();
        // Port 0 picks a free loopback port, and the real address is read back after start.
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        _app = builder.Build();
        _app.Use(async (context, next) =>
        {
            // riot:secret
            if (context.Request.Headers.Authorization != "Basic cmlvdDpzZWNyZXQ=")
            {
                context.Response.StatusCode = 401;
                return;
            }
            await next();
        });
        _app.MapGet("/lol-gameflow/v1/gameflow-phase", () => Results.Json(_phase));
        // Outside champion select the session endpoint answers 404.
        _app.MapGet("/lol-champ-select/v1/session", () => _phase == "ChampSelect"
            ? Results.Text(Session, "application/json")
            : Results.NotFound());
        // The summary covers every champion id the session uses, plus the -1 "None" entry.
        _app.MapGet("/lol-game-data/assets/v1/champion-summary.json", () => Results.Text("""
            [ { "id": -1, "name": "None", "alias": "None" }, { "id": 1, "name": "Annie", "alias": "Annie" },
              { "id": 17, "name": "Teemo", "alias": "Teemo" }, { "id": 22, "name": "Ashe", "alias": "Ashe" } ]
            """, "application/json"));
        await _app.StartAsync();
        _address = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
    }

    public async Task DisposeAsync()
    {
        await _app.DisposeAsync();
        _database.Dispose();
        // Pooled SQLite connections can keep the database file open, so they are released before
        // the directory is deleted. A delete that still fails is ignored.
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        ConfigUtils.BaseAppDataPath = _sharedDataPath;
        try { Directory.Delete(_dataPath, true); } catch (IOException) { }
    }

    /// <summary>
    /// Field initializers run at construction, so this captures the shared path before
    /// InitializeAsync replaces it.
    /// </summary>
    private readonly string _sharedDataPath = ConfigUtils.BaseAppDataPath;

    private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "mividex-pregame-" + Guid.NewGuid().ToString("N"));
    private DatabaseController _database = null!;

    /// <summary>
    /// Each test builds its own controller, and an empty address models a missing client.
    /// </summary>
    private (PreGameController Controller, LcuState Lcu, ChampSelectState State, AppStateContext AppCtx) Create(string address)
    {
        var config = new LeagueClientConfig { Address = address, Password = Password };
        var lcu = new LcuState();
        var state = new ChampSelectState();
        var appCtx = new AppStateContext();
        var controller = new PreGameController(NullLogger<PreGameController>.Instance,
            new LeagueClientApi(config, NullLogger<LeagueClientApi>.Instance), lcu, state, appCtx,
            new GameDatabase(_database, NullLogger<GameDatabase>.Instance));
        return (controller, lcu, state, appCtx);
    }

    [Fact]
    public async Task ClientChampionSelectIsReadAndEndsWithTheGame()
    {
        // A series between two teams with its first game running: its teams play blue and red.
        var teams = new TeamDatabase(_database, NullLogger<TeamDatabase>.Instance);
        var blueId = await teams.AddTeamAsync(new TeamWithMembers { Name = "Blue Side", Tag = "BS" });
        var redId = await teams.AddTeamAsync(new TeamWithMembers { Name = "Red Side", Tag = "RS" });
        var matches = new MatchDatabase(_database, NullLogger<MatchDatabase>.Instance);
        // The match is made current and its first game is started, so the draft gets team metadata
        // and can be saved to that game.
        await matches.SetCurrentMatchAsync(await matches.AddMatchAsync(new MatchData(), [blueId, redId]));
        var games = new GameDatabase(_database, NullLogger<GameDatabase>.Instance);
        Assert.True(await games.StartNextGameAsync());

        var (controller, lcu, state, _) = Create(_address);
        var started = new List<ChampSelectStartedEventArgs>();
        var actions = new List<PickBanActionEventArgs>();
        var ended = new List<ChampSelectEndedEventArgs>();
        state.Started += (_, e) => started.Add(e);
        state.Action += (_, e) => actions.Add(e);
        state.Ended += (_, e) => ended.Add(e);

        await controller.PollAsync();

        Assert.True(lcu.IsConnected);
        Assert.Equal("ChampSelect", lcu.CurrentState);
        var current = Assert.IsType<ChampSelectStateData>(state.Current);
        Assert.False(Assert.Single(started).IsMock);
        Assert.Equal(5, current.BlueTeam.Slots.Count);
        Assert.Equal(5, current.RedTeam.Slots.Count);
        Assert.Equal("BAN_PICK", current.Phase);

        // The blue side's metadata comes from the match's first team and the red side's from the
        // second.
        Assert.Equal(("Blue Side", redId), (current.BlueTeam.MetaData?.Name, current.RedTeam.MetaData?.TeamId));

        var annie = current.BlueTeam.Slots[0];
        Assert.Equal(("blue-0", "Annie", true), (annie.Player, annie.Champion?.Name, annie.IsLocked));
        var ashe = current.RedTeam.Slots[0];
        // Ashe is only in progress: shown in the active slot, not locked.
        Assert.Equal(("Ashe", false, true), (ashe.Champion?.Name, ashe.IsLocked, ashe.IsActive));
        Assert.Empty(current.BlueTeam.Bans);
        // The red ban comes from the completed action of actor cell 5.
        Assert.Equal("Teemo", Assert.Single(current.RedTeam.Bans).Champion?.Name);

        Assert.Contains(actions, a => a is { Action: PickBanAction.LockIn, IsBlueSide: true, Index: 0 } && a.Champion.Id == 1);
        Assert.Contains(actions, a => a is { Action: PickBanAction.Pick, IsBlueSide: false } && a.Champion.Id == 22);
        // Ban events carry the team id resolved from the current match.
        Assert.Contains(actions, a => a is { Action: PickBanAction.Ban, IsBlueSide: false } && a.TeamId == redId && a.Champion.Id == 17);

        // The same session again raises no new action.
        var count = actions.Count;
        await controller.PollAsync();
        Assert.Equal(count, actions.Count);

        // A phase other than ChampSelect ends champion select as completed and clears the state.
        _phase = "InProgress";
        await controller.PollAsync();

        Assert.Null(state.Current);
        Assert.True(Assert.Single(ended).ChampSelectCompleted);
        Assert.Equal("InProgress", lcu.CurrentState);

        // The completed draft is the current game's: locked picks in lane order and the bans.
        var game = (await games.GetCurrentGameAsync())!;
        // Only locked picks are stored, so Ashe, still in progress, is absent.
        Assert.Equal(["Annie"], (await games.GetPicksInLaneOrderForTeamInGameAsync(game, blueId)).Select(c => c.Alias));
        Assert.Equal(["Teemo"], (await games.GetBansForTeamInGameAsync(game, redId)).Select(c => c.Alias));
    }

    [Fact]
    public async Task MockedChampionSelectIsNotReplacedByTheClient()
    {
        var (controller, _, state, appCtx) = Create(_address);
        // While mocking is on, polling leaves the state alone: it stays null because no mock was
        // started here.
        appCtx.MockingChampionSelect.OnNext(true);

        await controller.PollAsync();

        Assert.Null(state.Current);
    }

    [Fact]
    public async Task NoClientIsNotConnected()
    {
        // With an empty address nothing connects, and the phase stays NoPhase.
        var (controller, lcu, state, _) = Create("");

        await controller.PollAsync();

        Assert.False(lcu.IsConnected);
        Assert.Equal(LcuState.NoPhase, lcu.CurrentState);
        Assert.Null(state.Current);
    }
}
