/*
 * Serves the HTTP API for matches (series): listing them per season or overall, tracking which
 * match is current, and reading or changing a match's teams, best-of type, rule set, name, winner,
 * date, stage flag and fearless bans. Most handlers load a match through MatchDatabase, either by
 * id or as the current one, and answer 404 when it is missing. Most setters change the loaded
 * object and save it with UpdateMatchAsync or a more specific MatchDatabase call, answering 400
 * when that returns false. Completing or switching the current match first checks the live game
 * state from IngameController and the client state string in LcuState, and may close the open game
 * record through GameDatabase before MatchDatabase moves on. When the app context says champion
 * select is mocked, fearless-ban reads come from ChampSelectStateMock instead of the database.
 */
using MiviDex.Common;
using MiviDex.Common.Auth.Filters;
using MiviDex.Common.Data;
using MiviDex.Common.Data.AppState;
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.Game;
using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Database.Model.Team;
using MiviDex.Common.Utils;
using MiviDex.GameLib;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.Config;
using MiviDex.GameLib.Pregame.Data.Mocking;
using MiviDex.GameLib.Pregame.State;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Http.Connections.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing.Matching;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;
using PuppeteerSharp;
using PuppeteerSharp.Input;
using PuppeteerSharp.Media;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using System.Web;
using static System.Collections.Specialized.BitVector32;


namespace MiviDex.Web.Controllers;

/// <summary>
/// Routes are relative to api/match/. ASP.NET Core routing prefers literal segments such as current
/// or simple over parameters such as {matchid}, so current/... requests never reach the id-based
/// handlers.
/// </summary>
[ApiController]
[Route("api/match/")]
[GenerateTypeScriptApi("MatchApi", "Match (series) management endpoints")]
public class MatchController : Controller
{
    /// <summary>
    /// Body for the PATCH in UpdateMatch. A property left null means keep the stored value, so a
    /// field can be changed, but this shape offers no way to clear Date back to null.
    /// </summary>
    public class OptionalMatchData
    {
        public DateTime? Date { get; set; }
        public MatchRuleSet? RuleSet { get; set; }
        public bool? OnStage { get; set; }
    }

    /// <summary>
    /// Body for AddMatch. Its values are copied into a new MatchData, and SeasonId and OnStage get
    /// fallbacks when they are missing.
    /// </summary>
    public class AddMatchRequestArgs
    {
        public string? Name  { get; set; }
        /// <summary>
        /// Type is read and written as its numeric enum value, while RuleSet below uses the enum
        /// member name.
        /// </summary>
        [JsonConverter(typeof(JsonNumberEnumConverter<BestOfType>))]
        public BestOfType Type { get; set; }
        public bool IsCurrent { get; set; }
        public uint? SeasonId { get; set; }
        public uint? NextMatchId { get; set; }
        public uint? WinnerNextMatchId { get; set; }
        public uint? LoserNextMatchId { get; set; }
        /// <summary>
        /// Parsed with DateTime.Parse in AddMatch, so a string it cannot parse throws there, before
        /// anything is stored. Whether it is present also decides whether a time per game is sent.
        /// </summary>
        public string? MatchDate { get; set; }
        /// <summary>
        /// Minutes per game, used only when MatchDate is set; for example, 45 becomes a 45-minute
        /// TimeSpan.
        /// </summary>
        public int? TimePerGame { get; set; }
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public MatchRuleSet RuleSet { get; set; }
        /// <summary>
        /// Team ids are handed unchanged to AddMatchAsync. An omitted list arrives as empty rather
        /// than null.
        /// </summary>
        public List<uint> Teams { get; set; } = new List<uint>();
        /// <summary>
        /// Defaults to false, and AddMatch also stores an explicit null as false.
        /// </summary>
        public bool? OnStage { get; set; } = false;
    }

    private readonly ILogger<MatchController>     _logger;
    /// <summary>
    /// Optional and null by default. Each use goes through ?. and is compared with true, so a
    /// missing gateway counts as hosted capture not active.
    /// </summary>
    private readonly IHostedCaptureGateway?       _captureGateway;
    private readonly IOptions<JsonOptions>        _jsonOptions;
    private readonly GameDatabase                 _gameDb;
    private readonly MatchDatabase                _matchDb;
    private readonly TeamDatabase                 _teamDb;
    private readonly SeasonDatabase               _seasonDb;
    /// <summary>
    /// Source of DefaultTimePerGame, the fallback time per game used by AddMatch and
    /// SetMatchBestOf.
    /// </summary>
    private readonly IngameConfigFile             _gameConfig;
    /// <summary>
    /// Its CurrentGameStatus decides whether a live game blocks completing or switching the current
    /// match.
    /// </summary>
    private readonly IngameController             _ingameController;
    private readonly PreGameController            _pregameController;
    /// <summary>
    /// Its CurrentState string is compared with ChampSelect, GameStart and InProgress to detect a
    /// running champion select.
    /// </summary>
    private readonly LcuState                     _lcuState;
    private readonly AppStateContext              _appCtx;
    /// <summary>
    /// Read only by GetFearlessBansFromMock, and only when _appCtx reports that champion select is
    /// mocked.
    /// </summary>
    private readonly ChampSelectStateMock         _champSelectStateMock;


    /// <summary>
    /// captureGateway has a default of null, so the controller can be built without one.
    /// </summary>
    public MatchController(
        ILogger<MatchController> logger, 
        GameDatabase gameDb, 
        MatchDatabase matchDb, 
        TeamDatabase teamDb, 
        SeasonDatabase seasonDb, 
        IngameConfigFile ingameConfig, 
        IngameController ingameController,
        PreGameController pregameController, 
        LcuState lcuState, 
        AppStateContext appCtx, 
        ChampSelectStateMock pregameMock,
        IOptions<JsonOptions> jsonOptions,
        IHostedCaptureGateway? captureGateway = null)
    {
        _logger                 = logger;
        _captureGateway         = captureGateway;
        _jsonOptions            = jsonOptions;
        _gameDb                 = gameDb;
        _matchDb                = matchDb;
        _teamDb                 = teamDb;
        _seasonDb               = seasonDb;
        _gameConfig             = ingameConfig;
        _ingameController       = ingameController;
        _pregameController      = pregameController;
        _lcuState               = lcuState;
        _appCtx                 = appCtx;
        _champSelectStateMock   = pregameMock;
    }

    /// <summary>
    /// Serializes the value resiliently with the application-wide JSON options
    /// and returns it as application/json content.
    /// </summary>
    private IActionResult SafeJson<T>(T value) => Content(
        JsonUtils.SerializeResilient(value, _jsonOptions.Value.JsonSerializerOptions, _logger),
        "application/json");

    /// <summary>
    /// Returns the season's MatchData rows as fetched, without loading games or teams for each
    /// match; GetMatches below is the detailed variant.
    /// </summary>
    [HttpGet("season/{seasonId}/simple")]
    [ProducesResponseType<IEnumerable<MatchData>>(StatusCodes.Status200OK)]
    public async Task<IActionResult> GetSimpleMatches([FromRoute] uint seasonId)
    {
        var matches = await _matchDb.GetAllMatchDataInSeason(seasonId);
        return Ok(matches);
    }

    [HttpGet("season/{seasonId}")]
    [ProducesResponseType<List<MatchWithGamesAndTeams>>(StatusCodes.Status200OK)]
    public async Task<IActionResult> GetMatches([FromRoute] uint seasonId)
    {
        // Lists the season's matches, then reloads each one with GetMatchAsync to get its games
        // and teams. That is one extra database call per match, so 12 matches cost 13 calls.
        IEnumerable<MatchData>  matchData = await _matchDb.GetAllMatchDataInSeason(seasonId);
        List<MatchWithGamesAndTeams> matchesWithDetails = new();
        foreach (MatchData match in matchData)
        {
            MatchWithGamesAndTeams? detailedMatch = await _matchDb.GetMatchAsync(match.MatchId);
            // A match that GetMatchAsync no longer finds is dropped rather than failing the whole
            // list.
            if (detailedMatch != null){
                matchesWithDetails.Add(detailedMatch);
            }
        }

        return SafeJson(matchesWithDetails);
    }

    [HttpGet("simple")]
    [ProducesResponseType<IEnumerable<MatchData>>(StatusCodes.Status200OK)]
    public async Task<IActionResult> GetAllSimpleMatches()
    {
        // Covers every season, unlike GetSimpleMatches, and returns the rows without the per-match
        // reload done in GetAllMatches.
        var matches = await _matchDb.GetAllMatchesAsync(false);
        return Ok(matches);
    }

    [HttpGet]
    [ProducesResponseType<List<MatchWithGamesAndTeams>>(StatusCodes.Status200OK)]
    public async Task<IActionResult> GetAllMatches()
    {
        IEnumerable<MatchWithGamesAndTeams>  matchData = await _matchDb.GetAllMatchesAsync(false);
        List<MatchWithGamesAndTeams> matchesWithDetails = new();
        // Each element is read as MatchData only to take its MatchId. The full record is then
        // fetched again through GetMatchAsync, and ids that return null are skipped.
        foreach (MatchData match in matchData)
        {
            MatchWithGamesAndTeams? detailedMatch = await _matchDb.GetMatchAsync(match.MatchId);
            if (detailedMatch != null){
                matchesWithDetails.Add(detailedMatch);
            }
        }

        return SafeJson(matchesWithDetails);
    }

    [HttpGet("current")]
    [ProducesResponseType<MatchWithGamesAndTeams>(StatusCodes.Status200OK)]
    public async Task<IActionResult> GetCurrentMatch()
    {
        MatchWithGamesAndTeams? label = await _matchDb.GetCurrentMatchAsync();

        if (label is null)
            return NotFound(); 

        return SafeJson(label);
    }

    [HttpPost("current")]
    public async Task<IActionResult> CompleteCurrentMatch([FromQuery] bool force = false)
    {
        // Any game state other than None or GameFinished counts as in-game, so every other state
        // reported by IngameController blocks a normal completion.
        _ingameController.CurrentGameStatus.TryGetValue(out GameState gameState);
        bool isInGame = gameState != GameState.None && gameState != GameState.GameFinished;
        // Champion select counts as running while the client state string is ChampSelect,
        // GameStart or InProgress; SwitchCurrentMatch checks the same three values.
        bool isInChampSelect = _lcuState.CurrentState is "ChampSelect" or "GameStart" or "InProgress";

        // Without force, the game check comes first, so when both conditions hold the caller gets
        // the active-game message.
        if (!force)
        {
            if(isInGame)
               return BadRequest("Cannot complete match while active game running");

            if(isInChampSelect)
               return BadRequest("Cannot complete match while champion select running");
        }
        else if (isInGame || isInChampSelect)
        {
           _logger.LogWarning("Force-ending the live match while {gameState} — the game in progress will not be recorded", gameState);
           // With force, the open game record is closed before the match unless hosted capture is
           // active. A null gateway makes the ?. expression null, null != true is true, and the
           // game is finished; the pattern only checks that a current game exists.
           if (_captureGateway?.IsHostedCaptureActive != true && await _gameDb.GetCurrentGameAsync() is { } unsavedGame)
               await _gameDb.FinishCurrentGameAsync();
        }

        // Reached on the normal path and after a forced finish alike. A false result from
        // MatchDatabase becomes a 400 with no message.
        bool result = await _matchDb.FinishCurrentMatchAsync();

        if (result)
            return Ok();

        return BadRequest();
    }

    /// <summary>
    /// Loads the whole current match only to return its MatchId, or 404 when no match is current.
    /// </summary>
    [HttpGet("current/id")]
    [ProducesResponseType<uint>(StatusCodes.Status200OK)]
    public async Task<IActionResult> GetCurrentMatchId()
    {
        MatchWithGamesAndTeams? label = await _matchDb.GetCurrentMatchAsync();
        
        if (label is null)
            return NotFound(); 

        return Ok(label.MatchId);
    }

    /// <summary>
    /// GetPreviousMatchAsync decides which match counts as previous. Only its id is returned, or
    /// 404.
    /// </summary>
    [HttpGet("previous/id")]
    [ProducesResponseType<uint>(StatusCodes.Status200OK)]
    public async Task<IActionResult> GetPreviousMatchId()
    {
        MatchWithGamesAndTeams? label = await _matchDb.GetPreviousMatchAsync();
        
        if (label is null)
            return NotFound(); 

        return Ok(label.MatchId);
    }

    /// <summary>
    /// Same route without /switch. The call is forwarded to SwitchCurrentMatch, so both endpoints
    /// share its checks and results.
    /// </summary>
    [RequiresBasicTier]
    [HttpPost("current/{seriesid}")]
    public async Task<IActionResult> SetCurrentMatch(uint seriesid)
    {
        return await SwitchCurrentMatch(seriesid);
    }

    [RequiresBasicTier]
    [HttpPost("current/{seriesid}/switch")]
    public async Task<IActionResult> SwitchCurrentMatch(uint seriesid)
    {
        // Get the desired match first to validate it exists
        MatchWithGamesAndTeams? match = await _matchDb.GetMatchAsync(seriesid);
        
        if (match is null)
            return NotFound();

        // A match counts as finished if its lifecycle says Completed or a winner is stored.
        // RemoveMatchWinner clears both, after which switching to that match is allowed again.
        if (match.LifecycleState == MatchLifecycleState.Completed || match.WinnerId.HasValue)
            return BadRequest("Cannot switch to a completed match");

        // Check if there's an active game, if there is, we can't switch matches 
        _ingameController.CurrentGameStatus.TryGetValue(out GameState gameState);
        // Only None and GameFinished let the switch go ahead; every other game state falls to the
        // default branch and is refused.
        switch(gameState)
        {
            case GameState.None:
            case GameState.GameFinished:

                if (_lcuState.CurrentState is "ChampSelect" or "GameStart" or "InProgress" )
                    return BadRequest("Cannot switch match while champion select running");

                // Closes the open game record, if any, before the new match becomes current,
                // unless hosted capture is active. As in CompleteCurrentMatch, a null gateway
                // counts as inactive.
                if (_captureGateway?.IsHostedCaptureActive != true && await _gameDb.GetCurrentGameAsync() is { } unsavedGame)
                    await _gameDb.FinishCurrentGameAsync();

                // Runs only after every refusal check has passed and the open game has been
                // closed. A false result gives a 400 with no message.
                bool result = await _matchDb.SetCurrentMatchAsync(seriesid);

                if(!result)
                    return BadRequest();

                return Ok();
            default:
                return BadRequest("Cannot switch match while active game running");
        }
    }

    [HttpGet("current/bestof")]
    [ProducesResponseType<BestOfType>(StatusCodes.Status200OK)]
    public async Task<IActionResult> GetCurrentMatchBestOf()
    {
        MatchWithGamesAndTeams? match = await _matchDb.GetCurrentMatchAsync();
        
        if (match is null)
            return NotFound();

        return Ok(match.Type);
    }

    [HttpPut("current/bestof")]
    public async Task<IActionResult> SetCurrentMatchBestOf([FromBody] BestOfType type)
    {
        MatchWithGamesAndTeams? match = await _matchDb.GetCurrentMatchAsync();
        
        if (match is null)
            return NotFound();

        // Changes only Type and saves with UpdateMatchAsync, whereas SetMatchBestOf for a given id
        // goes through UpdateMatchBestOfType with the default time per game.
        match.Type = type;
        bool result = await _matchDb.UpdateMatchAsync(match, true);

        if (!result)
            return BadRequest();

        return Ok();
    }

    [HttpGet("current/teams")]
    [ProducesResponseType<List<TeamWithMembers>>(StatusCodes.Status200OK)]
    public async Task<IActionResult> GetCurrentMatchTeams()
    {
        MatchWithGamesAndTeams? match = await _matchDb.GetCurrentMatchAsync();
        
        if (match is null)
            return NotFound();

        return Ok(match.Teams);
    }

    [HttpPut("current/teams")]
    public async Task<IActionResult> SetCurrentMatchTeams([FromBody] List<uint> teamIds)
    {
        MatchWithGamesAndTeams? match = await _matchDb.GetCurrentMatchAsync();
     
        if (match is null)
            return NotFound();

        // The id list from the body is passed as received to UpdateTeamsInMatchAsync; an empty
        // list is not rejected here.
        bool result = await _matchDb.UpdateTeamsInMatchAsync(match.MatchId, teamIds);

        if (!result)
            return BadRequest();

        return Ok();
    }

    [HttpGet("current/game")]
    [ProducesResponseType<GameWithTeams>(StatusCodes.Status200OK)]
    public async Task<IActionResult> GetCurrentGame()
    {
        GameWithTeams? game = await _gameDb.GetCurrentGameAsync();
        
        // Unlike the other current endpoints, a missing game answers 200 with an empty body rather
        // than 404, after a warning is logged.
        if (game is null)
        {
            _logger.LogWarning("No match currently active");
            return Ok();
        }

        return Ok(game);
    }

    [HttpGet("current/ruleset")]
    [ProducesResponseType<MatchRuleSet>(StatusCodes.Status200OK)]
    public async Task<IActionResult> GetCurrentMatchRuleset()
    {
        MatchWithGamesAndTeams? match = await _matchDb.GetCurrentMatchAsync();

        if (match is null)
            return NotFound();

        return Ok(match.RuleSet);
    }

    /// <summary>
    /// MatchRuleSet binds from the route segment. A value that does not bind fails model
    /// validation, which [ApiController] turns into a 400 before this method runs.
    /// </summary>
    [HttpPut("current/ruleset/{ruleset}")]
    public async Task<IActionResult> SetCurrentMatchRuleset([FromRoute] MatchRuleSet ruleset)
    {
        MatchWithGamesAndTeams? match = await _matchDb.GetCurrentMatchAsync();

        if (match is null)
            return NotFound();

        match.RuleSet = ruleset;
        bool result = await _matchDb.UpdateMatchAsync(match, true);

        if (!result)
            return BadRequest();

        return Ok();
    }


        [HttpGet("current/fearless/bans")]
        [ProducesResponseType<Dictionary<uint, Dictionary<uint, List<SimpleChampionData>>>>(StatusCodes.Status200OK)]
        public async Task<IActionResult> GetBans()
        {
        _logger.LogInformation("Getting fearless bans in match");
            // When champion select is mocked, the bans come from the mock and the database is not
            // queried. That path never answers 404: it passes the mock map, or null when the map
            // is empty, to Ok.
            if (_appCtx.IsMockingChampionSelect())
           return Ok(GetFearlessBansFromMock());

        Dictionary<uint, Dictionary<uint, List<SimpleChampionData>>>? result = await _matchDb.GetFearlessBansInCurrentMatch();
        if (result is null)
            return NotFound();

        return Ok(result);
    }

    [HttpGet("current/onstage")]
    [ProducesResponseType<bool>(StatusCodes.Status200OK)]
    public async Task<IActionResult> GetCurrentMatchOnStage()
    {
        MatchWithGamesAndTeams? match = await _matchDb.GetCurrentMatchAsync();

        if (match is null)
            return NotFound();

        return Ok(match.OnStage);
    }

    /// <summary>
    /// The route has no type constraint, so a non-numeric id still matches here but fails binding
    /// to uint, and [ApiController] answers 400.
    /// </summary>
    [HttpGet("{matchid}")]
    [ProducesResponseType<MatchWithGamesAndTeams>(StatusCodes.Status200OK)]
    public async Task<IActionResult> GetMatch(uint matchid)
    {
        MatchWithGamesAndTeams? match = await _matchDb.GetMatchAsync(matchid);
       
        if (match is null)
            return NotFound();

        return Ok(match);
    }   

    [HttpDelete("{matchid}")]
    [ProducesResponseType<bool>(StatusCodes.Status200OK)]
    public async Task<IActionResult> DeleteMatch(uint matchid)
    {
        MatchWithGamesAndTeams? match = await _matchDb.GetMatchAsync(matchid);

        if (match is null)
            return NotFound();

        // The match is loaded first only to give 404 for unknown ids. The boolean from DeleteMatch
        // is sent as the 200 body, so a delete that returns false still answers 200.
        bool result = await _matchDb.DeleteMatch(match);

        return Ok(result);
    }  
    
    
    [HttpGet("{matchid}/teams")]
    [ProducesResponseType<List<TeamWithMembers>>(StatusCodes.Status200OK)]
    public async Task<IActionResult> GetMatchTeams(uint matchid)
    {
        MatchWithGamesAndTeams? match = await _matchDb.GetMatchAsync(matchid);
        
        if (match is null)
            return NotFound();

        return Ok(match.Teams);
    }

    [HttpPut("{matchid}/teams")]
    public async Task<IActionResult> SetMatchTeams(uint matchid, [FromBody] List<uint> teamIds)
    {
        // The match is looked up only to give 404. The route id is passed on, together with the
        // body's team list as received.
        MatchWithGamesAndTeams? match = await _matchDb.GetMatchAsync(matchid);

        if (match is null)
            return NotFound();

        bool result = await _matchDb.UpdateTeamsInMatchAsync(matchid, teamIds);

        if (!result)
            return BadRequest();

        return Ok();
    }

    [HttpGet("{matchid}/games")]
    [ProducesResponseType<List<GameWithTeams>>(StatusCodes.Status200OK)]
    public async Task<IActionResult> GetMatchGames(uint matchid)
    {
        MatchWithGamesAndTeams? match = await _matchDb.GetMatchAsync(matchid);
        
        if (match is null)
            return NotFound();

        return Ok(match.Games);
    }

    [HttpGet("{matchid}/winner")]
    [ProducesResponseType<TeamWithMembers>(StatusCodes.Status200OK)]
    public async Task<IActionResult> GetMatchWinner(uint matchid)
    {
        MatchWithGamesAndTeams? match = await _matchDb.GetMatchAsync(matchid);
        
        if (match is null)
            return NotFound();

        uint? winnerId = match.WinnerId;
        // An unknown match and a match without a winner both answer 404, so the status alone does
        // not tell them apart.
        if (!winnerId.HasValue)
            return NotFound();

        var winnerTeam = await _teamDb.GetTeamAsync(winnerId.Value);
        return Ok(winnerTeam);
    }

    [HttpPut("{matchid}/winner/{teamid}")]
    public async Task<IActionResult> SetMatchWinner(uint matchid, uint teamid)
    {
        MatchWithGamesAndTeams? match = await _matchDb.GetMatchAsync(matchid);

        if (match is null)
            return NotFound();

        // Setting the winner, Completed and IsActive false in one update is what
        // SwitchCurrentMatch later checks to refuse this match. teamid is stored as given.
        match.WinnerId = teamid;
        match.LifecycleState = MatchLifecycleState.Completed;
        match.IsActive = false;
        bool result = await _matchDb.UpdateMatchAsync(match, true);

        if (!result)
            return BadRequest();

        return Ok();
    }

    [HttpDelete("{matchid}/winner")]
    public async Task<IActionResult> RemoveMatchWinner(uint matchid)
    {
        MatchWithGamesAndTeams? match = await _matchDb.GetMatchAsync(matchid);

        if (match is null)
            return NotFound();

        // For uint? the default is null, so WinnerId.HasValue becomes false. IsActive is not
        // touched, so a match that SetMatchWinner made inactive goes back to Scheduled rather than
        // Current.
        match.WinnerId = default; // Reset winner to default
        // An active match goes back to current, any other to scheduled.
        match.LifecycleState = match.IsActive ? MatchLifecycleState.Current : MatchLifecycleState.Scheduled;
        bool result = await _matchDb.UpdateMatchAsync(match, true);

        if (!result)
            return BadRequest();

        return Ok();
    }

    [HttpGet("{matchid}/bestof")]
    [ProducesResponseType<BestOfType>(StatusCodes.Status200OK)]
    public async Task<IActionResult> GetMatchBestOf(uint matchid)
    {
        MatchWithGamesAndTeams? match = await _matchDb.GetMatchAsync(matchid);
        
        if (match is null)
            return NotFound();

        return Ok(match.Type);
    }

    [HttpPut("{matchid}/bestof/{type}")]
    public async Task<IActionResult> SetMatchBestOf([FromRoute] uint matchid, [FromRoute] BestOfType type)
    {
        MatchWithGamesAndTeams? match = await _matchDb.GetMatchAsync(matchid);
        _logger.LogInformation("Setting match {matchid} to best of {type}", matchid, type);
        if (match is null)
            return NotFound();

        // The type change goes through UpdateMatchBestOfType together with DefaultTimePerGame from
        // the ingame config, rather than through a plain UpdateMatchAsync.
        bool result = await _matchDb.UpdateMatchBestOfType(match, type, _gameConfig.DefaultTimePerGame);

        if (!result)
            return BadRequest();

        return Ok();
    }

    [HttpGet("{matchid}/ruleset")]
    [ProducesResponseType<MatchRuleSet>(StatusCodes.Status200OK)]
    public async Task<IActionResult> GetMatchRuleset(uint matchid)
    {
        MatchWithGamesAndTeams? match = await _matchDb.GetMatchAsync(matchid);

        if (match is null)
            return NotFound();

        return Ok(match.RuleSet);
    }
    
    [HttpPut("{matchid}/ruleset/{ruleset}")]
    public async Task<IActionResult> SetMatchRuleset(uint matchid, [FromRoute] MatchRuleSet ruleset)
    {
        MatchWithGamesAndTeams? match = await _matchDb.GetMatchAsync(matchid);

        if (match is null)
            return NotFound();

        match.RuleSet = ruleset;
        bool result = await _matchDb.UpdateMatchAsync(match, true);

        if (!result)
            return BadRequest();

        return Ok();
    }

    [HttpGet("{matchid}/name")]
    [ProducesResponseType<string>(StatusCodes.Status200OK)]
    public async Task<IActionResult> GetMatchName(uint matchid)
    {
        MatchWithGamesAndTeams? match = await _matchDb.GetMatchAsync(matchid);
        
        if (match is null)
            return NotFound();

        return Ok(match.Name);
    }

    [HttpPatch("{matchid}/name/{matchName}")]
    public async Task<IActionResult> SetMatchName(uint matchid, [FromRoute] string matchName)
    {
        MatchWithGamesAndTeams? match = await _matchDb.GetMatchAsync(matchid);
        if (match is null)
            return NotFound();

        // If the name is already set, no update needed
        if (match.Name == matchName)
        {
            _logger.LogDebug("Match name is already set to {matchName}, no update needed", matchName);
            return Ok();
        }

        _logger.LogDebug("Setting match {matchid} name to {matchName}", matchid, matchName);
        match.Name = matchName;
        bool result = await _matchDb.UpdateMatchAsync(match, true);

        if (!result)
            return BadRequest();

        return Ok();
    }

    [HttpPatch("{matchid}")]
    public async Task<IActionResult> UpdateMatch(uint matchid, [FromBody] OptionalMatchData matchUpdate)
    {
        MatchWithGamesAndTeams? match = await _matchDb.GetMatchAsync(matchid);
        
        if (match is null)
            return NotFound();

        // Each field is applied only when present. For example, a body with only OnStage set to
        // true changes OnStage alone and keeps Date and RuleSet.
        if (matchUpdate.Date.HasValue)
            match.Date = matchUpdate.Date.Value;

        if (matchUpdate.RuleSet.HasValue)
            match.RuleSet = matchUpdate.RuleSet.Value;

        if(matchUpdate.OnStage.HasValue)
            match.OnStage = matchUpdate.OnStage.Value;

        // Saved even when no field was present, unlike SetMatchName, which skips an unchanged
        // write.
        bool result = await _matchDb.UpdateMatchAsync(match, true);

        if (!result)
            return BadRequest();

        return Ok();
    }

    /// <summary>
    /// Builds the ban map from ChampSelectStateMock. The outer keys are the keys of
    /// FearlessBlueBans, and each maps to a two-entry map: the blue list under the fixed key
    /// 4294967293u and, under 4294967294u, the red list for the same key or an empty list.
    /// </summary>
    private Dictionary<uint, Dictionary<uint, List<SimpleChampionData>>>? GetFearlessBansFromMock()
    {
        _logger.LogInformation("Mocking champion select, returning mock bans for match");
        var result = new Dictionary<uint, Dictionary<uint, List<SimpleChampionData>>>();
        var bluebans = _champSelectStateMock.FearlessBlueBans;
        var redbans = _champSelectStateMock.FearlessRedBans;
        // A null blue map is treated as empty. Because iteration runs over the blue side, keys
        // present only in FearlessRedBans do not appear in the result.
        foreach(var betteam in bluebans ?? [])
        {
            Dictionary<uint, List<SimpleChampionData>> sideBans = new Dictionary<uint, List<SimpleChampionData>>()
            {
                { 4294967293u, betteam.Value}
            };
            // Example: blue {1: [A]} and red {} give {1: {4294967293: [A], 4294967294: []}}.
            if (redbans.TryGetValue(betteam.Key, out var redbansteam))
            {
                sideBans.Add(4294967294u, redbansteam);
            }
            else
            {
                sideBans.Add(4294967294u, []);
            }
            result.Add(betteam.Key, sideBans);
        }

        // An empty map is turned into null, so callers pass null to Ok rather than an empty
        // object.
        if (result is null || result.Count == 0)
            return null;

        return result;
    }

    [HttpGet("{matchid}/fearless/bans")]
    [ProducesResponseType<Dictionary<uint, Dictionary<uint, List<SimpleChampionData>>>>(StatusCodes.Status200OK)]
    public async Task<IActionResult> GetMatchBans(uint matchid)
    {
        // With mocked champion select, matchid is ignored and the same mock map as the
        // current-match endpoint is returned.
        if (_appCtx.IsMockingChampionSelect())
            return Ok(GetFearlessBansFromMock());

        Dictionary<uint, Dictionary<uint, List<SimpleChampionData>>>? result = await _matchDb.GetFearlessBansInMatch(matchid);
        if (result is null)
            return NotFound();

        return Ok(result);
    }

    [HttpGet("{seriesid}/onstage")]
    [ProducesResponseType<bool>(StatusCodes.Status200OK)]
    public async Task<IActionResult> GetMatchOnStage(uint seriesid)
    {
        MatchWithGamesAndTeams? match = await _matchDb.GetMatchAsync(seriesid);

        if (match is null)
            return NotFound();

        return Ok(match.OnStage);
    }

    [HttpPut]
    [ProducesResponseType<uint>(StatusCodes.Status200OK)]
    public async Task<IActionResult> AddMatch([FromBody]  AddMatchRequestArgs match)
    {
        // SeasonId falls back to the current season from SeasonDatabase only when the request
        // omits it. That lookup is awaited inside the initializer, before the object is built.
        MatchData data = new MatchData()
        {
            IsActive = match.IsCurrent,
            Type = match.Type,
            SeasonId = match.SeasonId ?? await _seasonDb.GetCurrentSeasonIdAsync(),
            NextMatchId = match.NextMatchId,
            WinnerNextMatchId =  match.WinnerNextMatchId,
            LoserNextMatchId = match.LoserNextMatchId,
            RuleSet = match.RuleSet,
            Date = match.MatchDate != null ? DateTime.Parse(match.MatchDate) : null,
            Name = match.Name,
            OnStage =  match.OnStage ?? false,
        };

        // A time per game is sent only for a dated match. With MatchDate and TimePerGame 40 it is
        // 40 minutes; with MatchDate alone it is DefaultTimePerGame; without MatchDate it is null
        // even if TimePerGame is given.
        TimeSpan? tpg = match.MatchDate != null 
            ? (match.TimePerGame != null ? TimeSpan.FromMinutes((long)match.TimePerGame.Value) : _gameConfig.DefaultTimePerGame ) 
            : null;

        // The new id from AddMatchAsync is the 200 body. IsCurrent is stored as IsActive without
        // the game-state checks that SwitchCurrentMatch applies.
        uint matchId = await _matchDb.AddMatchAsync(data, match.Teams, tpg);

        return Ok(matchId);
    }

    [HttpGet("{matchId}/stage/team/{stageSide}")]
    [ProducesResponseType<TeamWithMembers>(StatusCodes.Status200OK)]
    public async Task<IActionResult> GetTeamOnStageSide(uint matchId, uint stageSide)
    {
        // stageSide is passed unchanged to GetTeamAtStagePosition, and a null team becomes 404.
        TeamWithMembers? team = await _matchDb.GetTeamAtStagePosition(matchId, stageSide);

        if (team is null)
            return NotFound();

        return Ok(team);
    }

    /// <summary>
    /// Overload for the current match, told apart from the id-based one by its literal current
    /// route. A missing current match and a missing team both give 404.
    /// </summary>
    [HttpGet("current/stage/team/{stageSide}")]
    [ProducesResponseType<TeamWithMembers>(StatusCodes.Status200OK)]
    public async Task<IActionResult> GetTeamOnStageSide(uint stageSide)
    {
        MatchWithGamesAndTeams? match = await _matchDb.GetCurrentMatchAsync();

        if (match is null)
            return NotFound();

        TeamWithMembers? team = await _matchDb.GetTeamAtStagePosition(match.MatchId, stageSide);

        if (team is null)
            return NotFound();

        return Ok(team);
    }
}
