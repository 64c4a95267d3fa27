/*
 * Serves champion-select endpoints: it toggles and reports a mock of champion select, reads
 * fearless bans for the current match, builds a frontend URL from the request host, and broadcasts
 * route changes over the pre-game socket server. The two stage-side lookups combine three sources
 * in order: the current match from MatchDatabase, the team at the requested stage position, and
 * the in-memory ChampSelectState.Current. The team is then matched by TeamId against the blue or
 * red team's MetaData. If any step yields nothing, the endpoint answers 404.
 */
using System.Linq;
using MiviDex.Common;
using MiviDex.Common.Data;
using MiviDex.Common.Data.AppState;
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.Match;
using MiviDex.GameLib.Pregame;
using MiviDex.GameLib.Pregame.Data;
using MiviDex.GameLib.Pregame.Data.Mocking;
using MiviDex.GameLib.Pregame.State;
using MiviDex.Web.Services;
using MiviDex.Web.Websocket;
using MiviDex.Web.Websocket.Messages.ChampionSelect;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;

namespace MiviDex.Web.Controllers;

/// <summary>
/// With two Route attributes, every action is reachable under both prefixes, so GET
/// api/pregame/mock and GET api/championselect/mock reach the same method.
/// </summary>
[ApiController]
[Route("api/championselect/")]
[Route("api/pregame/")]
[GenerateTypeScriptApi("PreGameApi", "Champion select (pre-game) endpoints")]
public class ChampionSelectController : Controller
{
    private readonly ILogger<ChampionSelectController> _logger;
    private readonly ChampSelectStateMock _champSelectStateMock;
    private readonly MatchDatabase _matchDb;
    private readonly GameDatabase _gameDb;
    private readonly ChampSelectState _championSelectState;
    private readonly PreGameSocketServer _preGameSocketServer;
    private readonly WebServerInfoService _webInfoService;
    private readonly AppStateContext _appCtx;

    public ChampionSelectController(ILogger<ChampionSelectController> logger, ChampSelectStateMock csMocking, MatchDatabase matchDb, GameDatabase gameDb, AppStateContext appCtx, ChampSelectState csState, PreGameSocketServer preGameSocketServer, WebServerInfoService webServerInfoService)
    {
        _logger = logger;
        _champSelectStateMock = csMocking;
        _matchDb = matchDb;
        _gameDb = gameDb;
        _championSelectState = csState;
        _preGameSocketServer = preGameSocketServer;
        _webInfoService = webServerInfoService;
        _appCtx = appCtx;
    }

    /// <summary>
    /// Starts or stops mocking of champion select and returns the resulting mocking status
    /// </summary>    
    [ProducesResponseTypeAttribute(typeof(bool), StatusCodes.Status200OK)]
    [HttpPost("mock/{doMocking}")]
    public IActionResult MockChampionSelect(bool doMocking, [FromQuery] float randomizationinterval = 0)
    {
        _logger.LogTrace("Mocking Champion Select request: {doMocking}", doMocking);
        // The randomization interval is used only when starting; a stop request ignores it.
        if (doMocking)
        {
            _champSelectStateMock.StartMocking(randomizationinterval);
        } else {
            _champSelectStateMock.StopMocking();
            }
        // The returned flag is read from AppStateContext after the start or stop call rather than
        // echoing doMocking.
        return Ok(_appCtx.IsMockingChampionSelect());
    }

    /// <summary>
    /// Gets the mocking status of champion select
    /// </summary>
    [ProducesResponseTypeAttribute(typeof(bool), StatusCodes.Status200OK)]
    [HttpGet("mock")]
    public IActionResult GetMockingStatus()
    {
        _logger.LogTrace("Getting mocking status for champion select");
        return Ok(_appCtx.IsMockingChampionSelect());
    }

    /// <summary>
    /// Gets bans in current match (requires being in a match)
    /// </summary>
    [ProducesResponseTypeAttribute(typeof(Dictionary<uint, Dictionary<uint, List<SimpleChampionData>>>), StatusCodes.Status200OK)]
    [HttpGet("bans")]
    public async Task<IActionResult> GetBans()
    {
        _logger.LogTrace("Getting fearless bans in match");
        var currentBans = await _matchDb.GetFearlessBansInCurrentMatch();
        // The property pattern matches only null, so an empty ban collection still returns 200.
        if (currentBans is not { } bans)
        {
            return NotFound();
        }
        return Ok(bans);
    }

    /// <summary>
    /// Gets the correct routing according to the ip of the api req
    /// </summary>
    [ProducesResponseTypeAttribute(typeof(string), StatusCodes.Status200OK)]
    [HttpGet("frontend")]
    public IActionResult GetFrontendUrl()
    {
        var ipEndpoint = Request.Host.Value;
        _logger.LogTrace("Getting frontend url for ip {ip}", ipEndpoint);
        if (String.IsNullOrWhiteSpace(ipEndpoint))
        {
            return BadRequest("Could not get ip address");
        }

        var wsBase = $"{ipEndpoint}/pregame/?backendport={_webInfoService.GetPort()}";

        // The scheme is always http, whatever scheme the request used.
        return Ok($"http://{wsBase}");
    }

    /// <summary>
    /// Gets the team id of the team on the given stage side.
    /// </summary>
    [ProducesResponseTypeAttribute(typeof(uint), StatusCodes.Status200OK)]
    [HttpGet("stage/{stageSide}/teamid")]
    public async Task<IActionResult> GetTeamIdOnSide([FromRoute] uint stageSide)
    {
        var currentMatch = await _matchDb.GetCurrentMatchAsync();
        if (currentMatch is not { } match)
        {
            return NotFound();
        }

        // The stage side is passed on unchecked, so the database call decides which values map to
        // a team.
        var teamOnStageSide = await _matchDb.GetTeamAtStagePosition(match.MatchId, stageSide);
        if (teamOnStageSide is not { } team)
        {
            return NotFound();
        }

        var stateData = _championSelectState.Current;
        if (stateData is null)
        {
            return NotFound();
        }

        ChampionSelectTeam relevantTeam;

        // Blue is tested before red, so blue wins if both teams carried the same TeamId. A null
        // MetaData makes the lifted comparison false, so that team is skipped.
        if (stateData.BlueTeam.MetaData?.TeamId == team.TeamId)
        {
            relevantTeam = stateData.BlueTeam;
        }
        else if (stateData.RedTeam.MetaData?.TeamId == team.TeamId)
        {
            relevantTeam = stateData.RedTeam;
        }
        else
        {
            return NotFound();
        }

        // The returned value is the TeamId that just matched the team from the match database.
        return Ok(relevantTeam.MetaData.TeamId);
    }


    /// <summary>
    /// Broadcasts a frontend route update with the given uri.
    /// </summary>
    [HttpPost("frontend")]
    public async Task<IActionResult> ChangeRouting([FromQuery] string uri)
    {
        _logger.LogTrace("Changing frontend url for {url}", uri);
        if (String.IsNullOrWhiteSpace(uri))
        {
            return BadRequest("URI must not be empty.");
        }

        try
        {
            // Any exception from the broadcast is logged and turned into a 500 whose body carries
            // the exception message.
            await _preGameSocketServer.BroadcastAsync(new FrontendRouteUpdateMessage(uri));
            return Ok();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error while changing frontend route for {url}", uri);
            return StatusCode(StatusCodes.Status500InternalServerError, $"Error while changing route: {e.Message}");
        }
    }

    /// <summary>
    /// Gets the player in the given slot of the team on the given stage side.
    /// </summary>
    [ProducesResponseTypeAttribute(typeof(string), StatusCodes.Status200OK)]
    [HttpGet("stage/{stageside}/{slotid}")]
    public async Task<IActionResult> GetPlayerPUUIDInSlot(uint stageside, int slotid)
    {
        var currentMatch = await _matchDb.GetCurrentMatchAsync();
        if (currentMatch is not { } match)
        {
            return NotFound();
        }

        var teamOnStageSide = await _matchDb.GetTeamAtStagePosition(match.MatchId, stageside);
        if (teamOnStageSide is not { } team)
        {
            return NotFound();
        }

        var stateData = _championSelectState.Current;
        if (stateData is null)
        {
            return NotFound();
        }

        ChampionSelectTeam relevantTeam;

        if (stateData.BlueTeam.MetaData?.TeamId == team.TeamId)
        {
            relevantTeam = stateData.BlueTeam;
        }
        else if (stateData.RedTeam.MetaData?.TeamId == team.TeamId)
        {
            relevantTeam = stateData.RedTeam;
        }
        else
        {
            return NotFound();
        }

        // The slot index is bounds-checked against the team's slot count; with 5 slots, 0 to 4 are
        // valid and 5 gives a 404.
        if (slotid < 0 || slotid >= relevantTeam.Slots.Count)
        {
            return NotFound();
        }

        // Returns the Player value stored on that slot.
        return Ok(relevantTeam.Slots[slotid].Player);
    }
}
