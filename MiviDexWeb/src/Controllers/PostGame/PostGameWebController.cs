/*
 * Serves the post-game broadcast API. Read endpoints return overviews, match lists, items and
 * runes, player stats, gold and damage graphs and team data, from the databases or from
 * _postGameMockController. Write endpoints choose the active post-game component and broadcast
 * route changes through the socket server. The shared state is the flag in
 * _postGameMockController.Enabled: reads have separate mock routes, while activation routes check
 * the flag to swap in default mock ids and to pin the component in the rotation service. Most
 * activations try the season-scoped path first, then resolve ids, call SetActiveComponent, pin and
 * record telemetry.
 */
using NordeTecIPC.LeagueBroadcast.Commands;
using NordeTecIPC.LeagueBroadcast.Snapshot;
using MiviDex.Common;
using MiviDex.Common.Auth.Filters;
using MiviDex.Common.Data;
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Database.Model.PostGame;
using MiviDex.Common.Database.Model.Team;
using MiviDex.GameLib.PostGame;
using MiviDex.GameLib.PostGame.Damage;
using MiviDex.GameLib.PostGame.Gold;
using MiviDex.GameLib.PostGame.State;
using MiviDex.Common.Telemetry;
using MiviDex.Web.Websocket;
using MiviDex.Web.Websocket.Messages;
using MiviDex.Web.Websocket.Messages.PostGame;
using MiviDex.Web.Websocket.Messages.ChampionSelect;
using MiviDex.Web.Services;
using MiviDex.Web.Services.Telemetry;
using MiviDex.Web.Utils;
using MiviDex.GameLib.PostGame.Stats;
using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Web.Controllers.PostGame;

/// <summary>
/// These class attributes give every endpoint below the api/postgame/ prefix and the PostGameView
/// feature requirement, so no single action can opt out of the gate.
/// </summary>
[ApiController]
[GenerateTypeScriptApi("PostGameApi", "Post-game overview, stats, graphs, and analysis endpoints")]
[Route("api/postgame/")]
[ControllerName("Postgame")]
[RequiresFeature(Feature.PostGameView)]
public class PostGameWebController : Controller
{
    /// <summary>
    /// Used for trace logs on almost every action, warnings on 404 and 400 paths, and errors inside
    /// the catch blocks.
    /// </summary>
    private readonly ILogger<PostGameWebController> _logger;
    /// <summary>
    /// Source of live post-game data and owner of the active-component state that the activation
    /// endpoints change.
    /// </summary>
    private readonly PostGameController _postGameController;
    /// <summary>
    /// Used only by ClearActivePostGameAnalysis; clearing goes through this service rather than
    /// through _postGameController.
    /// </summary>
    private readonly PostGameActiveViewService _postGameActiveView;
    /// <summary>
    /// Holds the mock on/off flag in Enabled plus the mock data that every /mock route returns.
    /// Many actions branch on Enabled.Value, so its value at request time decides whether real ids
    /// or default mock ids are used.
    /// </summary>
    private readonly PostGameMockController _postGameMockController;
    /// <summary>
    /// Keeps the pinned mock component. Pin and Unpin are driven by the mock component endpoints,
    /// and PinExternal is driven by activations while mocking.
    /// </summary>
    private readonly PostGameMockRotationService _postGameMockRotationService;
    /// <summary>
    /// Builds gold graphs per game id for the gold endpoint.
    /// </summary>
    private readonly PostGameGoldGraphController _postGameGold;
    /// <summary>
    /// Builds damage graphs per game id for the damage endpoint.
    /// </summary>
    private readonly PostGameDamageGraphController _postGameDamage;
    /// <summary>
    /// Game lookups: current, previous and by id, post-game infos and lane-ordered picks.
    /// </summary>
    private readonly GameDatabase _gameDb;
    /// <summary>
    /// Match lookups by id, by game id, current, previous and by filter.
    /// </summary>
    private readonly MatchDatabase _matchDb;
    /// <summary>
    /// Only its port is read, to build the frontend URL.
    /// </summary>
    private readonly WebServerInfoService _webServerInfoService;
    /// <summary>
    /// Broadcast channel for route messages; ChangeRoute and ChangeRouting both send through it.
    /// </summary>
    private readonly PostGameSocketServer _socketServer;
    
    /// <summary>
    /// Dependencies come from the ASP.NET Core dependency-injection container; the constructor only
    /// stores them.
    /// </summary>
    public PostGameWebController(
        ILogger<PostGameWebController> logger, 
        PostGameController postGameController,
        PostGameActiveViewService postGameActiveView,
        PostGameMockController postGameMockController,
        PostGameMockRotationService postGameMockRotationService,
        WebServerInfoService webServerInfoService,
        PostGameGoldGraphController postGameGold,
        PostGameDamageGraphController postGameDamage,
        GameDatabase gameDb,
        MatchDatabase matchDb,
        PostGameSocketServer socketServer)
    {
        _logger = logger;
        _postGameController = postGameController;
        _postGameActiveView = postGameActiveView;
        _postGameMockController = postGameMockController;
        _postGameMockRotationService = postGameMockRotationService;
        _postGameGold = postGameGold;
        _postGameDamage = postGameDamage;
        _gameDb = gameDb;
        _matchDb = matchDb;
        _webServerInfoService = webServerInfoService;
        _socketServer = socketServer;
    }

    /// <summary>
    /// Pushes a route change to every connected post-game frontend. The body is bound as a plain
    /// object and forwarded without inspection, together with the mock flag read at call time.
    /// Toggling mocking later does not resend earlier routes.
    /// </summary>
    [HttpPost("route/{uri}")]
    public async Task ChangeRoute(string uri, [FromBody] object ComponentData)
    {
        _logger.LogTrace("Changing post-game route to {Uri} with data {Data}", uri, ComponentData);
        // The flag is sampled once here, so the broadcast message reflects mocking as it stood
        // when this request arrived.
        var mocking = _postGameMockController.Enabled.Value;
        await _socketServer.BroadcastAsync(new PostGameRouteMessage(uri, ComponentData, mocking));
    }

    /// <summary>
    /// Turns mocking on or off and echoes the requested value back as the response body.
    /// </summary>
    [HttpPost("mock/{mocking}")]
    [ProducesResponseType<bool>(200)]
    public async Task<IActionResult> SetMocking(bool mocking)
    {
        _logger.LogTrace("Setting post-game mocking to {Mocking}", mocking);

        // When enabling, the mock match is refreshed before the flag changes. Anything reacting to
        // the flag flipping to true then finds the current match already loaded. Disabling skips
        // the refresh.
        if (mocking)
        {
            await _postGameMockController.RefreshCurrentMatchAsync();
        }

        // OnNext publishes the value even when it equals the current one, so repeated calls are
        // not filtered here.
        _postGameMockController.Enabled.OnNext(mocking);
        return Ok(mocking);
    }

    /// <summary>
    /// Returns the current mock flag; there is nothing awaited, so it completes synchronously.
    /// </summary>
    [HttpGet("mock")]
    [ProducesResponseType<bool>(200)]
    public async Task<IActionResult> GetMocking()
    {
        _logger.LogTrace("Getting post-game mocking data");
        return Ok(_postGameMockController.Enabled.Value);
    }

    /// <summary>
    /// Pinning is only allowed while mocking is on and returns 400 otherwise. Unpinning is always
    /// allowed and does not use componentType except in the log line, so any value in that segment
    /// clears the pin.
    /// </summary>
    [HttpPost("mock/component/{componentType}/{enabled}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    public IActionResult SetMockComponentPin(
        [FromRoute] string componentType,
        [FromRoute] bool enabled)
    {
        if (enabled)
        {
            if (_postGameMockController.Enabled.Value)
            {
                _logger.LogTrace("Pinning mock post-game component {ComponentType}", componentType);
                _postGameMockRotationService.Pin(componentType);
            }
            else
            {
                _logger.LogTrace("Refusing to pin mock component {ComponentType}: post-game mocking is not enabled", componentType);
                return BadRequest("Post-game mocking is not enabled");
            }
        }
        else
        {
            _logger.LogTrace("Unpinning mock post-game component {ComponentType}", componentType);
            _postGameMockRotationService.Unpin();
        }

        return Ok();
    }

    /// <summary>
    /// Reports whatever PinnedComponent currently holds, wrapped in a response object so the result
    /// always has a JSON shape.
    /// </summary>
    [HttpGet("mock/component")]
    [ProducesResponseType<PinnedMockComponentResponse>(200)]
    public IActionResult GetMockComponentPin()
    {
        _logger.LogTrace("Getting pinned mock post-game component");
        return Ok(new PinnedMockComponentResponse(_postGameMockRotationService.PinnedComponent));
    }

    [HttpGet("frontend")]
    public IActionResult GetFrontendUrl()
    {
        _logger.LogTrace("Getting post-game frontend url");
        // A missing request or an empty Host header leaves address null or blank, which returns
        // 400 rather than producing a URL with no host.
        string? address = HttpContext.Request?.Host.Value;
        if (string.IsNullOrWhiteSpace(address))
        {
            return BadRequest("Could not get ip address");
        }

        int port = _webServerInfoService.GetPort();
        return Ok($"http://{address}/postgame/?backendport={port}");
    }

    /// <summary>
    /// Broadcasts a new frontend route taken from the query string. A blank uri is rejected before
    /// anything is sent, and a broadcast failure is logged and returned as 500 with the exception
    /// message.
    /// </summary>
    [HttpPost("frontend")]
    public async Task<IActionResult> ChangeRouting([FromQuery] string uri)
    {
        _logger.LogTrace("Changing frontend url for {url}", uri);

        if (string.IsNullOrWhiteSpace(uri))
        {
            return BadRequest("URI must not be empty.");
        }

        try
        {
            await _socketServer.BroadcastAsync(new FrontendRouteUpdateMessage(uri));
            return Ok();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while changing frontend route for {url}", uri);
            return StatusCode(500, $"Error while changing route: {ex.Message}");
        }
    }

    /// <summary>
    /// Returns 404 when the post-game controller has no overview for the id. In ASP.NET Core
    /// routing the literal "current" and "mock" segments below outrank this {gameId} parameter.
    /// </summary>
    [HttpGet("overview/{gameId}")]
    [ProducesResponseType<PostGameOverview>(200)]
    [ProducesResponseType(404)]
    public async Task<IActionResult> GetGameOverview(uint gameId)
    {
        _logger.LogTrace("Getting post-game overview for game {GameId}", gameId);
        var overview = await _postGameController.GetGameOverview(gameId);

        if (overview == null)
        {
            return NotFound($"No post-game overview found for game {gameId}");
        }
        
        return Ok(overview);
    }

    /// <summary>
    /// Resolves the current game first. A missing current game and a missing overview both give
    /// 404, but with different messages so the two cases can be told apart.
    /// </summary>
    [HttpGet("overview/current")]
    [ProducesResponseType<PostGameOverview>(200)]
    [ProducesResponseType(404)]
    public async Task<IActionResult> GetCurrentGameOverview()
    {
        _logger.LogTrace("Getting post-game overview for current game");
        // The null-conditional yields null both when there is no current game record and when it
        // carries no id.
        uint? currentGameId = (await _gameDb.GetCurrentGameAsync())?.GameId;
        if (currentGameId == null)
        {
            _logger.LogWarning("No current game id found");
            return NotFound("No current game id found");
        }
        var overview = await _postGameController.GetGameOverview(currentGameId.Value);
        
        if (overview == null)
        {
            _logger.LogWarning("No post-game overview found for current game {GameId}", currentGameId);
            return NotFound($"No post-game overview found for game {currentGameId}");
        }
        
        return Ok(overview);
    }

    /// <summary>
    /// Returns mock data with no null check; there is no 404 path on this route.
    /// </summary>
    [HttpGet("overview/mock")]
    [ProducesResponseType<PostGameOverview>(200)]
    public async Task<IActionResult> GetMockGameOverview()
    {
        _logger.LogTrace("Getting mock post-game overview");
        var overview = await _postGameMockController.GetGameOverview();
        return Ok(overview);
    }

    /// <summary>
    /// Looks up the match containing the given game and returns 404 when none is found.
    /// </summary>
    [HttpGet("matchdata/{gameId}")]
    [ProducesResponseType(typeof(MatchWithGamesAndTeams), 200)]
    [ProducesResponseType(typeof(string), 404)]
    public async Task<IActionResult> GetMatchData(uint gameId)
    {
        _logger.LogTrace("Getting match data for game {GameId}", gameId);
        var matchData = await _matchDb.GetMatchByGameIdAsync(gameId);
        if (matchData == null)
        {
            _logger.LogWarning("No match data found for game {GameId}", gameId);
            return NotFound($"No match data found for game {gameId}");
        }
        return Ok(matchData);
    }

    [HttpGet("matchdata/current")]
    [ProducesResponseType(typeof(MatchWithGamesAndTeams), 200)]
    [ProducesResponseType(typeof(string), 404)]
    public async Task<IActionResult> GetCurrentMatchData()
    {
        _logger.LogTrace("Getting match data for current game");
        // Falls back to the previous match when there is no current one, so between matches the
        // most recent earlier match is returned instead of 404.
        var matchData = await _matchDb.GetCurrentMatchAsync() ?? await _matchDb.GetPreviousMatchAsync();
        if (matchData == null)
        {
            _logger.LogWarning("No match data found for current game");
            return NotFound("No match data found for current game");
        }
        return Ok(matchData);
    }

    /// <summary>
    /// Returns the mock controller's MatchData as it stands. There is no null check, and no await
    /// even though the method is async.
    /// </summary>
    [HttpGet("matchdata/mock")]
    [ProducesResponseType(typeof(MatchWithGamesAndTeams), 200)]
    [ProducesResponseType(typeof(string), 404)]
    public async Task<IActionResult> GetMockMatchData()
    {
        _logger.LogTrace("Getting mock match data");
        var matchData = _postGameMockController.MatchData;
        return Ok(matchData);
    }

    /// <summary>
    /// Validates the query filters before touching the database. ValidateMatchFilter returns the
    /// first failing rule as a 400, so invalid combinations never reach GetMatchesByFilterAsync.
    /// </summary>
    [HttpGet("matchdata")]
    [ProducesResponseType(typeof(IEnumerable<MatchWithGamesAndTeams>), 200)]
    [ProducesResponseType(typeof(string), 400)]
    public async Task<IActionResult> GetMatchDataRange(
        [FromQuery] DateTime? startDate,
        [FromQuery] DateTime? endDate,
        [FromQuery] uint? startGameId,
        [FromQuery] uint? endGameId,
        [FromQuery] uint? teamId,
        [FromQuery] uint? seasonId)
    {
        _logger.LogTrace(
            "Getting match data range startDate {StartDate} endDate {EndDate} startGameId {StartGameId} endGameId {EndGameId} teamId {TeamId} seasonId {SeasonId}",
            startDate, endDate, startGameId, endGameId, teamId, seasonId);

        var validationResult = ValidateMatchFilter(startDate, endDate, startGameId, endGameId, teamId, seasonId);
        if (validationResult is not null)
        {
            return validationResult;
        }

        var matches = await _matchDb.GetMatchesByFilterAsync(
            startDate,
            endDate,
            startGameId,
            endGameId,
            teamId,
            seasonId);
        return Ok(matches);
    }

    /// <summary>
    /// Uses the same validation as the live range route so both accept identical queries. Filtering
    /// then happens in memory over the mock match list via FilterMatches.
    /// </summary>
    [HttpGet("matchdata/mock/filter")]
    [ProducesResponseType(typeof(IEnumerable<MatchWithGamesAndTeams>), 200)]
    [ProducesResponseType(typeof(string), 400)]
    public IActionResult GetMockMatchDataRange(
        [FromQuery] DateTime? startDate,
        [FromQuery] DateTime? endDate,
        [FromQuery] uint? startGameId,
        [FromQuery] uint? endGameId,
        [FromQuery] uint? teamId,
        [FromQuery] uint? seasonId)
    {
        _logger.LogTrace(
            "Getting mock match data range startDate {StartDate} endDate {EndDate} startGameId {StartGameId} endGameId {EndGameId} teamId {TeamId} seasonId {SeasonId}",
            startDate, endDate, startGameId, endGameId, teamId, seasonId);

        var validationResult = ValidateMatchFilter(startDate, endDate, startGameId, endGameId, teamId, seasonId);
        if (validationResult is not null)
        {
            return validationResult;
        }

        var matches = FilterMatches(_postGameMockController.Matches, startDate, endDate, startGameId, endGameId, teamId, seasonId);
        return Ok(matches);
    }

    /// <summary>
    /// Builds one summary per game in the match's game order. Incomplete games are added with an
    /// empty TeamSummaries dictionary and skip both database lookups. Complete games get per-team
    /// kills, deaths and assists from the Overview post-game info and the picked champions in lane
    /// order.
    /// </summary>
    [HttpGet("matchoverview/{matchId}")]
    [ProducesResponseType(typeof(MatchOverviewData), 200)]
    [ProducesResponseType(typeof(string), 404)]
    public async Task<IActionResult> GetMatchOverview(uint matchId)
    {
        _logger.LogTrace("Getting match overview for match {MatchId}", matchId);
        var matchData = await _matchDb.GetMatchAsync(matchId);
        if (matchData == null)
        {
            return NotFound($"No match data found for match {matchId}");
        }

        var overview = new MatchOverviewData();

        foreach (var game in matchData.Games)
        {
            // A null GameTime is reported as 0.
            var gameSummary = new MatchOverviewGameSummary
            {
                GameId = game.GameId,
                GameNumber = game.GameNumber,
                GameTime = game.GameTime ?? 0,
                GameDate = game.GameDate,
                GameWinnerId = game.GameWinnerId,
                TeamSummaries = new Dictionary<uint, MatchOverviewTeamSummary>(),
                IsComplete = game.IsComplete
            };

            // Skipping here avoids asking for post-game stats that an unfinished game does not
            // have yet, while still listing the game in the overview.
            if (!game.IsComplete)
            {
                overview.Games.Add(gameSummary);
                continue;
            }

            // May be null; the null-conditional below then turns every team's kills, deaths and
            // assists into 0 instead of failing.
            var postGameInfos = await _gameDb.GetPostGameInfosForGameAsync(game.GameId, PostGameDataType.Overview);
            // Keyed by team id. A list can hold null entries for lanes with no pick, which are
            // filtered out below.
            var compositionByTeam = await _gameDb.GetPicksInLaneOrderInGameAsync(game);

            // One summary per team in the game, keyed by TeamId, so a repeated team id overwrites
            // the earlier entry.
            foreach (var team in game.Teams)
            {
                // A team without a matching post-game entry gets zeros for kills, deaths and
                // assists, not a missing summary.
                var teamInfo = postGameInfos?.TeamInfos.FirstOrDefault(ti => ti.TeamId == team.TeamId);
                // Nulls are dropped before the cast, so the list is compacted. For example, lanes
                // [A, null, B] become [A, B], and positions no longer line up with lanes. A team
                // absent from the composition map gets an empty list.
                gameSummary.TeamSummaries[team.TeamId] = new MatchOverviewTeamSummary
                {
                    TeamId = team.TeamId,
                    Kills = teamInfo?.Kills ?? 0,
                    Deaths = teamInfo?.Deaths ?? 0,
                    Assists = teamInfo?.Assists ?? 0,
                    Picks = compositionByTeam.TryGetValue(team.TeamId, out var picks)
                        ? picks.Where(p => p is not null).Cast<SimpleChampionData>().ToList()
                        : new List<SimpleChampionData>()
                };
            }

            // Complete games are appended only after their team summaries are filled.
            overview.Games.Add(gameSummary);
        }

        return Ok(overview);
    }

    /// <summary>
    /// Uses the same current-then-previous fallback as the match data route. It then delegates by
    /// MatchId, so GetMatchOverview loads the match again and builds the same response as the by-id
    /// route.
    /// </summary>
    [HttpGet("matchoverview/current")]
    [ProducesResponseType(typeof(MatchOverviewData), 200)]
    [ProducesResponseType(typeof(string), 404)]
    public async Task<IActionResult> GetCurrentMatchOverview()
    {
        var matchData = await _matchDb.GetCurrentMatchAsync() ?? await _matchDb.GetPreviousMatchAsync();
        if (matchData == null)
        {
            return NotFound("No current match found");
        }

        return await GetMatchOverview(matchData.MatchId);
    }

    /// <summary>
    /// Mock overview data is produced synchronously by the mock controller.
    /// </summary>
    [HttpGet("matchoverview/mock")]
    [ProducesResponseType(typeof(MatchOverviewData), 200)]
    public IActionResult GetMockMatchOverview()
    {
        _logger.LogTrace("Getting mock match overview data");
        var overview = _postGameMockController.GetMatchOverviewData();
        return Ok(overview);
    }

    /// <summary>
    /// Both failure modes are mapped here: a null result gives 404, and any exception is logged and
    /// returned as 500 with its message.
    /// </summary>
    [HttpGet("items_and_runes/{gameId}/{playerIndex}")]
    [ProducesResponseType(typeof(PostGamePlayerRunesAndItems), 200)]
    [ProducesResponseType(typeof(string), 404)]
    [ProducesResponseType(typeof(string), 500)]
    public async Task<IActionResult> GetItemsAndRunes(uint gameId, byte playerIndex)
    {
        try
        {
            var itemsAndRunes = await _postGameController.GetPlayerRunesAndItemsInGameAsync(gameId, playerIndex);
            if (itemsAndRunes == null)
            {
                _logger.LogWarning("No player items and runes found for game {GameId} and player index {PlayerIndex}", gameId, playerIndex);
                return NotFound($"No player items and runes found for game {gameId} and player index {playerIndex}");
            }

            return Ok(itemsAndRunes);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while getting player items and runes for game {GameId} and player index {PlayerIndex}", gameId, playerIndex);
            return StatusCode(500, $"Error while getting player items and runes: {ex.Message}");
        }
    }

    /// <summary>
    /// Converts side and lane into the single player index with ToPlayerIndex, then reuses the
    /// index-based action, so its 404 and 500 handling applies unchanged.
    /// </summary>
    [HttpGet("items_and_runes/{gameId}/{teamSide}/{lane}")]
    [ProducesResponseType(typeof(PostGamePlayerRunesAndItems), 200)]
    [ProducesResponseType(typeof(string), 404)]
    [ProducesResponseType(typeof(string), 500)]
    public Task<IActionResult> GetItemsAndRunesByTeamAndLane(uint gameId, Team teamSide, Lane lane)
        => GetItemsAndRunes(gameId, PostGamePlayerStatsExtensions.ToPlayerIndex(teamSide, lane));

    /// <summary>
    /// Returns the mock controller's items and runes. No game or player is taken from the route.
    /// </summary>
    [HttpGet("items_and_runes/mock")]
    [ProducesResponseType(typeof(PostGamePlayerRunesAndItems), 200)]
    public async Task<IActionResult> GetMockItemAndRunes()
    {
        _logger.LogTrace("Getting mock player items and runes");
        var itemsAndRunes = await _postGameMockController.GetPlayerRuneAndItemInfoAsync();
        return Ok(itemsAndRunes);
    }

    /// <summary>
    /// Follows the same pattern as items and runes: null gives 404, and an exception gives 500 with
    /// the message.
    /// </summary>
    [HttpGet("player_stats/{gameId}/{playerIndex}")]
    [ProducesResponseType<PostGamePlayerStats>(200)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    public async Task<IActionResult> GetPlayerStats(uint gameId, byte playerIndex)
    {
        try
        {
            _logger.LogTrace("Getting player stats for game {GameId} and player index {PlayerIndex}", gameId, playerIndex);
            var playerStats = await _postGameController.GetPlayerStatsInGameAsync(gameId, playerIndex);
            if (playerStats == null)
            {
                _logger.LogWarning("No player stats found for game {GameId} and player index {PlayerIndex}", gameId, playerIndex);
                return NotFound($"No player stats found for game {gameId} and player index {playerIndex}");
            }

            return Ok(playerStats);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while getting player stats for game {GameId} and player index {PlayerIndex}", gameId, playerIndex);
            return StatusCode(500, $"Error while getting player stats: {ex.Message}");
        }
    }

    /// <summary>
    /// Converts team side and lane to a player index and delegates to the index-based stats action.
    /// </summary>
    [HttpGet("player_stats/{gameId}/{teamSide}/{lane}")]
    [ProducesResponseType<PostGamePlayerStats>(200)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    public Task<IActionResult> GetPlayerStatsByTeamAndLane(uint gameId, Team teamSide, Lane lane)
        => GetPlayerStats(gameId, PostGamePlayerStatsExtensions.ToPlayerIndex(teamSide, lane));

    /// <summary>
    /// Mock player stats, with no game or player parameters on the route.
    /// </summary>
    [HttpGet("player_stats/mock")]
    [ProducesResponseType<PostGamePlayerStats>(200)]
    public async Task<IActionResult> GetMockPlayerStats()
    {
        _logger.LogTrace("Getting mock player stats");
        var playerStats = await _postGameMockController.GetPlayerStatsAsync();
        return Ok(playerStats);
    }

    /// <summary>
    /// A null graph from the gold controller becomes a logged 404.
    /// </summary>
    [HttpGet("gold/{gameId}")]
    [ProducesResponseType<PostGameGoldGraph>(200)]
    [ProducesResponseType(404)]
    public async Task<IActionResult> GetGameGoldGraph(uint gameId)
    {
        _logger.LogTrace("Getting gold graph for game {GameId}", gameId);
        var goldGraph = await _postGameGold.GetGameGoldGraph(gameId);

        if (goldGraph == null)
        {
            _logger.LogWarning("No gold graph found for game {GameId}", gameId);
            return NotFound($"No gold graph found for game {gameId}");
        }

        return Ok(goldGraph);
    }

    /// <summary>
    /// Synchronous mock counterpart of the gold route; there is no 404 path.
    /// </summary>
    [HttpGet("gold/mock")]
    [ProducesResponseType<PostGameGoldGraph>(200)]
    public IActionResult GetMockGameGoldGraph()
    {
        _logger.LogTrace("Getting mock gold graph");
        var goldGraph = _postGameMockController.GetGoldGraph();
        return Ok(goldGraph);
    }

    /// <summary>
    /// A null graph from the damage controller becomes a logged 404.
    /// </summary>
    [HttpGet("damage/{gameId}")]
    [ProducesResponseType<PostGameDamageGraph>(200)]
    [ProducesResponseType(404)]
    public async Task<IActionResult> GetGameDamageGraph(uint gameId)
    {
        _logger.LogTrace("Getting damage graph for game {GameId}", gameId);
        var damageGraph = await _postGameDamage.GetDamageGraphForGame(gameId);

        if (damageGraph == null)
        {
            _logger.LogWarning("No damage graph found for game {GameId}", gameId);
            return NotFound($"No damage graph found for game {gameId}");
        }

        return Ok(damageGraph);
    }

    /// <summary>
    /// Mock damage graph, awaited from the mock controller and returned without a null check.
    /// </summary>
    [HttpGet("damage/mock")]
    [ProducesResponseType<PostGameDamageGraph>(200)]
    public async Task<IActionResult> GetMockGameDamageGraph()
    {
        _logger.LogTrace("Getting mock damage graph");
        var damageGraph = await _postGameMockController.GetDamageGraph();
        return Ok(damageGraph);
    }

    /// <summary>
    /// The route segment is a match id and is passed unchanged to GetGameTeamOverviewAsync. The
    /// result is a dictionary keyed by byte, and a null result gives 404.
    /// </summary>
    [HttpGet("team/{matchId}")]
    [ProducesResponseType<Dictionary<byte, PostGameTeamOverview>>(200)]
    [ProducesResponseType(404)]
    public async Task<IActionResult> GetTeamPostGameData(uint matchId)
    {
        _logger.LogTrace("Getting post-game data for match {MatchId}", matchId);
        var teamOverview = await _postGameController.GetGameTeamOverviewAsync(matchId);

        if (teamOverview == null)
        {
            _logger.LogWarning("No post-game team data found for match {MatchId}", matchId);
            return NotFound($"No post-game team data found for match {matchId}");
        }

        return Ok(teamOverview);
    }

    /// <summary>
    /// Mock team data with the same dictionary shape as the live route.
    /// </summary>
    [HttpGet("team/mock")]
    [ProducesResponseType<Dictionary<byte, PostGameTeamOverview>>(200)]
    public async Task<IActionResult> GetMockTeamPostGameData()
    {
        _logger.LogTrace("Getting mock post-game team data");
        var teamOverview = await _postGameMockController.GetGameTeamOverviewAsync();
        return Ok(teamOverview);
    }

    /// <summary>
    /// Activates a season-scoped component with its resolved season scope and returns the result.
    /// Continue normal activation (e.g. <see cref="PostGameController.SetActiveComponent"/>) when this returns null.
    /// </summary>
    private async Task<IActionResult?> TryActivateSeasonScopedAsync(
        string componentType,
        uint? matchId,
        Dictionary<string, string>? componentSettings)
    {
        // For any other component the method returns null, which tells the caller to continue with
        // its own id resolution.
        if (!PostGameController.IsSeasonScopedComponent(componentType))
        {
            return null;
        }

        // Season-scoped components are activated with the given match id or null. The three middle
        // arguments are null, and the scope resolved from the component settings goes last. The
        // settings are consumed only by ResolveSeasonScopeAsync here and are not passed on as
        // component settings.
        _postGameController.SetActiveComponent(
            componentType,
            matchId,
            null,
            null,
            null,
            await _postGameController.ResolveSeasonScopeAsync(componentSettings));
        // The same pin-and-telemetry tail as the other activation paths, so a season-scoped
        // activation is recorded as "postgame_show" too.
        PinExternalIfMocking(componentType);
        TrackCommand("postgame_show", componentType);
        return Ok();
    }

    /// <summary>
    /// "current" means the last game returned by GetPreviousGameAsync, or the default mock ids
    /// while mocking. The season-scoped path is tried first with no match id.
    /// </summary>
    [HttpPost("active/{componentType}/current")]
    public async Task<IActionResult> SetActiveCurrentPostGameAnalysis([FromRoute] string componentType, [FromBody] PostGameActivationRequest? body = null)
    {
        var early = await TryActivateSeasonScopedAsync(componentType, null, body?.ComponentSettings);
        if (early is not null)
        {
            return early;
        }

        uint? matchId;
        uint? gameId;
        // While mocking, the default mock match and game ids replace any database lookup, so
        // activation works with an empty database.
        if (_postGameMockController.Enabled.Value)
        {
            var defaults = _postGameMockController.GetDefaultMockIds();
            matchId = defaults.MatchId;
            gameId = defaults.GameId;
        }
        else
        {
            // The previous game is the only source of ids here. Without one the request fails with
            // 400 and nothing is activated or tracked.
            var game = await _gameDb.GetPreviousGameAsync();
            if (game is null)
            {
                _logger.LogWarning("No previous game found");
                return BadRequest("No previous game found");
            }
            matchId = game.MatchId;
            gameId = game.GameId;
        }

        // Only the settings from the body are forwarded. The body itself is optional, so a missing
        // body activates with null settings.
        _postGameController.SetActiveComponent(componentType, matchId, gameId, componentSettings: body?.ComponentSettings);
        PinExternalIfMocking(componentType);
        TrackCommand("postgame_show", componentType);
        return Ok();
    }

    /// <summary>
    /// This route does not try the season-scoped path. It goes straight to the same
    /// mock-or-previous-game id resolution as the plain current route.
    /// </summary>
    [HttpPost("active/{componentType}/current/team/{teamSide}")]
    public async Task<IActionResult> SetActiveCurrentPostGameAnalysisWithTeam([FromRoute] string componentType, [FromRoute] Team teamSide, [FromBody] PostGameActivationRequest? body = null)
    {
        uint? matchId;
        uint? gameId;
        if (_postGameMockController.Enabled.Value)
        {
            var defaults = _postGameMockController.GetDefaultMockIds();
            matchId = defaults.MatchId;
            gameId = defaults.GameId;
        }
        else
        {
            var game = await _gameDb.GetPreviousGameAsync();
            if (game is null)
            {
                _logger.LogWarning("No previous game found");
                return BadRequest("No previous game found");
            }
            matchId = game.MatchId;
            gameId = game.GameId;
        }

        // Passes the team side from the route as a named argument, leaving the player index unset.
        _postGameController.SetActiveComponent(componentType, matchId, gameId, teamSide: teamSide, componentSettings: body?.ComponentSettings);
        PinExternalIfMocking(componentType);
        TrackCommand("postgame_show", componentType);
        return Ok();
    }

    /// <summary>
    /// In mock mode the chosen index is stored on the mock controller, and activation always uses
    /// Team.Blue whatever the index. The live branch is reached only with mocking off, so it has no
    /// PinExternalIfMocking call; that call would do nothing there anyway.
    /// </summary>
    [HttpPost("active/{componentType}/current/player/{playerIndex}")]
    public async Task<IActionResult> SetActiveCurrentPostGameAnalysisWithPlayer([FromRoute] string componentType, [FromRoute] byte playerIndex, [FromBody] PostGameActivationRequest? body = null)
    {
        if (_postGameMockController.Enabled.Value)
        {
            var defaults = _postGameMockController.GetDefaultMockIds();
            // Storing the index before activation means the mock controller already knows the
            // selected player when the component is set.
            _postGameMockController.SetSelectedPlayerIndex(playerIndex);
            _postGameController.SetActiveComponent(componentType, defaults.MatchId, defaults.GameId, teamSide: Team.Blue, playerIndex: playerIndex, componentSettings: body?.ComponentSettings);
            PinExternalIfMocking(componentType);
            TrackCommand("postgame_show", componentType);
            return Ok();
        }

        // Live mode needs a previous game for its id. The match and team are then worked out
        // inside SetActiveComponentWithPlayerPositionAsync rather than here.
        var previousGame = await _gameDb.GetPreviousGameAsync();
        if (previousGame is null)
        {
            _logger.LogWarning("No previous game found");
            return BadRequest("No previous game found");
        }

        await _postGameController.SetActiveComponentWithPlayerPositionAsync(componentType, previousGame.GameId, playerIndex, body?.ComponentSettings);
        TrackCommand("postgame_show", componentType);
        return Ok();
    }

    /// <summary>
    /// Tries the season-scoped path without a match id. Otherwise the match id comes from the
    /// default mock ids while mocking, or from the game record. The gameId from the route is passed
    /// on in both cases.
    /// </summary>
    [HttpPost("active/{componentType}/{gameId}")]
    public async Task<IActionResult> SetActivePostGameAnalysis([FromRoute] string componentType, [FromRoute] uint gameId, [FromBody] PostGameActivationRequest? body = null)
    {
        var early = await TryActivateSeasonScopedAsync(componentType, null, body?.ComponentSettings);
        if (early is not null)
        {
            return early;
        }

        uint matchId;
        if (_postGameMockController.Enabled.Value)
        {
            // Only the mock match id is substituted; the caller's gameId is kept even though it
            // may not belong to the mock match.
            matchId = _postGameMockController.GetDefaultMockIds().MatchId;
        }
        else
        {
            // An unknown game id gives 400 rather than 404, in line with the other activation
            // routes.
            var game = await _gameDb.GetGameAsync(gameId);
            if (game == null)
            {
                _logger.LogWarning("No game found for gameId {GameId}", gameId);
                return BadRequest($"No game found for gameId {gameId}");
            }
            matchId = game.MatchId;
        }

        _postGameController.SetActiveComponent(componentType, matchId, gameId, componentSettings: body?.ComponentSettings);
        PinExternalIfMocking(componentType);
        TrackCommand("postgame_show", componentType);
        return Ok();
    }

    /// <summary>
    /// The match id from the route goes both into the season-scoped attempt and into
    /// SetActiveComponentWithMatch, which receives no game id.
    /// </summary>
    [HttpPost("active/{componentType}/match/{matchId}")]
    public async Task<IActionResult> SetActivePostGameAnalysisWithMatch([FromRoute] string componentType, [FromRoute] uint matchId, [FromBody] PostGameActivationRequest? body = null)
    {
        _logger.LogTrace("Setting active postgame component {ComponentType} for match {MatchId}", componentType, matchId);
        var early = await TryActivateSeasonScopedAsync(componentType, matchId, body?.ComponentSettings);
        if (early is not null)
        {
            return early;
        }

        _postGameController.SetActiveComponentWithMatch(componentType, matchId, body?.ComponentSettings);
        PinExternalIfMocking(componentType);
        TrackCommand("postgame_show", componentType);
        return Ok();
    }

    /// <summary>
    /// The match is resolved through the match database by game id rather than through the game
    /// record. A game with no match therefore gives 400 here.
    /// </summary>
    [HttpPost("active/{componentType}/{gameId}/team/{teamSide}")]
    public async Task<IActionResult> SetActivePostGameAnalysisWithTeam([FromRoute] string componentType, [FromRoute] uint gameId, [FromRoute] Team teamSide, [FromBody] PostGameActivationRequest? body = null)
    {
        uint matchId;
        if (_postGameMockController.Enabled.Value)
        {
            matchId = _postGameMockController.GetDefaultMockIds().MatchId;
        }
        else
        {
            var match = await _matchDb.GetMatchByGameIdAsync(gameId);
            if (match == null)
            {
                _logger.LogWarning("No match found for game {GameId}", gameId);
                return BadRequest($"No match found for game {gameId}");
            }
            matchId = match.MatchId;
        }

        _postGameController.SetActiveComponent(componentType, matchId, gameId, teamSide: teamSide, componentSettings: body?.ComponentSettings);
        PinExternalIfMocking(componentType);
        TrackCommand("postgame_show", componentType);
        return Ok();
    }

    /// <summary>
    /// The mock branch mirrors the current-player route but keeps the route's gameId with the
    /// default mock match id and Team.Blue. The live branch resolves everything from the game id
    /// and player index.
    /// </summary>
    [HttpPost("active/{componentType}/{gameId}/player/{playerIndex}")]
    public async Task<IActionResult> SetActivePostGameAnalysisWithPlayer([FromRoute] string componentType, [FromRoute] uint gameId, [FromRoute] byte playerIndex, [FromBody] PostGameActivationRequest? body = null)
    {
        if (_postGameMockController.Enabled.Value)
        {
            var matchId = _postGameMockController.GetDefaultMockIds().MatchId;
            _postGameMockController.SetSelectedPlayerIndex(playerIndex);
            _postGameController.SetActiveComponent(componentType, matchId, gameId, teamSide: Team.Blue, playerIndex: playerIndex, componentSettings: body?.ComponentSettings);
            PinExternalIfMocking(componentType);
            TrackCommand("postgame_show", componentType);
            return Ok();
        }

        await _postGameController.SetActiveComponentWithPlayerPositionAsync(componentType, gameId, playerIndex, body?.ComponentSettings);
        TrackCommand("postgame_show", componentType);
        return Ok();
    }

    /// <summary>
    /// The player index is computed from side and lane before branching, so both branches use the
    /// same index. Unlike the index-only routes, the mock branch passes the real teamSide instead
    /// of Team.Blue.
    /// </summary>
    [HttpPost("active/{componentType}/{gameId}/player/{teamSide}/{lane}")]
    public async Task<IActionResult> SetActivePostGameAnalysisWithPlayerTeamAndLane(
        [FromRoute] string componentType,
        [FromRoute] uint gameId,
        [FromRoute] Team teamSide,
        [FromRoute] Lane lane,
        [FromBody] PostGameActivationRequest? body = null)
    {
        var playerIndex = PostGamePlayerStatsExtensions.ToPlayerIndex(teamSide, lane);
        if (_postGameMockController.Enabled.Value)
        {
            var matchId = _postGameMockController.GetDefaultMockIds().MatchId;
            _postGameMockController.SetSelectedPlayerIndex(playerIndex);
            _postGameController.SetActiveComponent(componentType, matchId, gameId, teamSide: teamSide, playerIndex: playerIndex, componentSettings: body?.ComponentSettings);
            PinExternalIfMocking(componentType);
            TrackCommand("postgame_show", componentType);
            return Ok();
        }

        await _postGameController.SetActiveComponentWithPlayerPositionAsync(componentType, gameId, playerIndex, body?.ComponentSettings);
        TrackCommand("postgame_show", componentType);
        return Ok();
    }

    /// <summary>
    /// Records the externally activated component in the rotation service only while mocking is on;
    /// with mocking off it does nothing. This goes through PinExternal, not the Pin used by the pin
    /// endpoint.
    /// </summary>
    private void PinExternalIfMocking(string componentType)
    {
        if (_postGameMockController.Enabled.Value)
        {
            _postGameMockRotationService.PinExternal(componentType);
        }
    }

    /// <summary>
    /// Records one telemetry event per successful activation or clear. The origin is named by
    /// passing the current request and the string "panel" to RestCommandOrigin.Resolve.
    /// </summary>
    private void TrackCommand(string name, string? componentType = null)
    {
        CasterCommandTelemetry.Track(name, RestCommandOrigin.Resolve(Request, "panel"), componentType);
    }

    /// <summary>
    /// Returns 200 in both cases: an empty body when no component is active, otherwise the active
    /// component.
    /// </summary>
    [HttpGet("active-component")]
    [ProducesResponseType(typeof(ActiveComponentChangedEventArgs), 200)]
    [ProducesResponseType(200)]
    public async Task<IActionResult> GetActivePostGameAnalysis()
    {
        _logger.LogTrace("Getting active post-game analysis component");
            var activeComponent = _postGameController.GetActiveComponent();
            if (activeComponent == null)
            {
        return Ok();
            }
        return Ok(activeComponent);
    }

    /// <summary>
    /// Clears through the active view service and records "postgame_clear" with no component type
    /// attached.
    /// </summary>
    [HttpDelete("active-component")]
    public async Task<IActionResult> ClearActivePostGameAnalysis()
    {
        _postGameActiveView.Clear();
        TrackCommand("postgame_clear");
                return Ok();
        }

    /// <summary>
    /// Returns the first failing rule as a 400, or null when the query may run. The order matters:
    /// the pairing checks come first so that the null-forgiving endDate! and endGameId! further
    /// down cannot see a missing value. Example: startDate alone fails the first check, and
    /// startGameId=20 with endGameId=10 fails the range check.
    /// </summary>
    private BadRequestObjectResult? ValidateMatchFilter(
        DateTime? startDate,
        DateTime? endDate,
        uint? startGameId,
        uint? endGameId,
        uint? teamId,
        uint? seasonId)
    {
        if (startDate.HasValue != endDate.HasValue)
        {
            return BadRequest("Both startDate and endDate must be provided together.");
        }

        if (startGameId.HasValue != endGameId.HasValue)
        {
            return BadRequest("Both startGameId and endGameId must be provided together.");
        }
        // Only the start values are tested here, because the pairing checks above already ensure
        // each end value is present exactly when its start value is.
        if (startDate is null &&
            startGameId is null &&
            teamId is null &&
            seasonId is null)
        {
            return BadRequest("At least one filter must be provided.");
        }

        // Equal bounds pass, so a single day or a single game id is a valid range.
        if (startDate.HasValue && startDate.Value > endDate!.Value)
        {
            return BadRequest("startDate must be earlier than or equal to endDate.");
        }

        if (startGameId.HasValue && startGameId.Value > endGameId!.Value)
        {
            return BadRequest("startGameId must be less than or equal to endGameId.");
        }

        // Zero is rejected for team and season ids, so a filter value of 0 never reaches the
        // query.
        if (teamId.HasValue && teamId.Value == 0)
        {
            return BadRequest("teamId must be greater than 0.");
        }

        if (seasonId.HasValue && seasonId.Value == 0)
        {
            return BadRequest("seasonId must be greater than 0.");
        }

        return null;
    }

    /// <summary>
    /// Each filter that is given narrows the sequence further, so all of them must match, and every
    /// bound is inclusive. The Where calls are deferred and run only when the result is enumerated
    /// during serialization.
    /// </summary>
    private static IEnumerable<MatchWithGamesAndTeams> FilterMatches(
        IEnumerable<MatchWithGamesAndTeams> matches,
        DateTime? startDate,
        DateTime? endDate,
        uint? startGameId,
        uint? endGameId,
        uint? teamId,
        uint? seasonId)
    {
        if (startDate.HasValue)
        {
            // A match with no Date is excluded whenever a date range is given.
            matches = matches.Where(match =>
                match.Date.HasValue &&
                match.Date.Value >= startDate.Value &&
                match.Date.Value <= endDate!.Value);
        }

        if (startGameId.HasValue)
        {
            // A match is kept if any of its games falls in the range. Example: a match with games
            // 12 and 13 and a range of 13 to 20 is kept.
            matches = matches.Where(match => match.Games.Any(game =>
                game.GameId >= startGameId.Value &&
                game.GameId <= endGameId!.Value));
        }

        if (teamId.HasValue)
        {
            // Keeps matches in which any listed team has the requested id.
            matches = matches.Where(match => match.Teams.Any(team => team.TeamId == teamId.Value));
        }

        if (seasonId.HasValue)
        {
            // Season matching is exact equality on the match's SeasonId.
            matches = matches.Where(match => match.SeasonId == seasonId.Value);
        }

        return matches;
    }
}
