using MiviDex.Common;
using MiviDex.Common.Data;
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.Game;
using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Database.Model.Member;
using MiviDex.Common.Database.Model.Team;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.Config;
using MiviDex.GameLib.PostGame;
using NordeTecIPC.LeagueBroadcast.Snapshot;
using Microsoft.AspNetCore.Mvc;
using System.Text.Json;

namespace MiviDex.Web.Controllers;

[ApiController]
[Route("api/game/")]
[GenerateTypeScriptApi("GameApi", "Game CRUD and draft (picks/bans) endpoints")]
public class GameController : Controller
{
    private readonly ILogger<GameController> _logger;
    private readonly GameDatabase _gameDb;
    private readonly MatchDatabase _matchDb;
    private readonly TeamDatabase _teamDb;
    private readonly SeasonDatabase _seasonDb;
    private readonly IngameConfigFile _gameConfig;

    private readonly IngameController _ingameController;
    private readonly PostGameController _postGameController;

    public GameController(ILogger<GameController> logger, GameDatabase gameDb, MatchDatabase matchDb, TeamDatabase teamDb,
        SeasonDatabase seasonDb, IngameConfigFile ingameConfig, IngameController ingameController,
        PostGameController postGameController)
    {
        _logger = logger;
        _gameDb = gameDb;
        _matchDb = matchDb;
        _teamDb = teamDb;
        _seasonDb = seasonDb;
        _gameConfig = ingameConfig;

        _ingameController = ingameController;
        _postGameController = postGameController;
    }

    [ProducesResponseType(typeof(GameWithTeams), 200)]
    [HttpGet("current")]
    public async Task<IActionResult> GetCurrentGame()
    {
        _logger.LogTrace("Getting current game");

        var currentGame = await _gameDb.GetCurrentGameAsync();
        if (currentGame == null)
        {
            return NotFound();
        }

        return Ok(currentGame);
    }

    [ProducesResponseType(typeof(GameWithTeams), 200)]
    [HttpPost("current/start")]
    public async Task<IActionResult> StartCurrentOrScheduledGame()
    {
        _logger.LogTrace("Starting current or scheduled game");

        // The condition is written as "is not true" so that both false and null count as "nothing
        // to start".
        if (await _gameDb.StartNextGameAsync() is not true)
        {
            return BadRequest("No game available to start");
        }

        // The game is read back after starting it. A start that succeeds but leaves no current
        // game is reported as a server fault, not as a bad request.
        var currentGame = await _gameDb.GetCurrentGameAsync();

        if (currentGame == null)
        {
            return StatusCode(500, "Game was started but no current game could be resolved");
        }

        return Ok(currentGame);
    }

    /// <summary>
    /// Only the previous game's id is returned, not the full game.
    /// </summary>
    [ProducesResponseType(typeof(uint), 200)]
    [HttpGet("previous")]
    public async Task<IActionResult> GetPreviousGame()
    {
        _logger.LogTrace("Getting last played game");

        var lastPlayedGame = await _gameDb.GetPreviousGameAsync();

        if (lastPlayedGame == null)
        {
            _logger.LogWarning("No previous game found");

            return NotFound();
        }

        return Ok(lastPlayedGame.GameId);
    }

    [ProducesResponseType(typeof(GameWithTeams), 200)]
    [HttpGet("{gameid}")]
    public async Task<IActionResult> GetGame([FromRoute] uint gameid)
    {
        _logger.LogTrace("Getting game {gameid}", gameid);

        var game = await _gameDb.GetGameAsync(gameid);
        if (game == null)
        {
            return NotFound();
        }

        return Ok(game);
    }

    [HttpPatch("{gameid}")]
    public async Task<IActionResult> UpdateGame([FromRoute] uint gameid, [FromBody] OptionalGameData game)
    {
        _logger.LogTrace("Updating game {gameid}", gameid);

        var currentGame = await _gameDb.GetGameAsync(gameid);
        if (currentGame == null)
        {
            return NotFound();
        }

        // Fields are applied one at a time in this order, with no rollback. If a later call
        // throws, the earlier changes stay in place.
        if (game.GameWinnerId != null)
        {
            await _gameDb.SetGameWinner(currentGame, game.GameWinnerId.Value);
        }

        // IsActive true ends whichever game is current and then starts this one. IsActive false
        // ends this game only if it is the current one.
        if (game.IsActive == true)
        {
            await _gameDb.FinishCurrentGameAsync();
            await _gameDb.StartGameAsync(currentGame);
        }
        else if (game.IsActive == false && currentGame.IsActive)
        {
            await _gameDb.FinishCurrentGameAsync();
        }

        if (game.IsComplete != null)
        {
            await _gameDb.SetGameComplete(currentGame, game.IsComplete.Value);
        }

        if (game.GameDate != null)
        {
            await _gameDb.SetGameDate(currentGame, game.GameDate.Value);
        }

        if (game.RuleSet != null)
        {
            await _gameDb.SetGameRuleSet(currentGame, game.RuleSet.Value);
        }

        if (game.Patch != null)
        {
            await _gameDb.SetGamePatch(currentGame, game.Patch);
        }

        return Ok();
    }

    [HttpPut("{gameid}/teams")]
    public async Task<IActionResult> SetSideSelection([FromRoute] uint gameid, [FromBody] List<uint> teams)
    {
        var game = await _gameDb.GetGameAsync(gameid);
        if (game == null)
        {
            return NotFound();
        }

        // The order of ids in the list sets the order of game.Teams. That order decides side
        // numbering in GetPlayersInGame.
        await _gameDb.ReorderTeamsInGame(game, teams);

        return Ok();
    }

    [ProducesResponseType(typeof(List<TeamWithMembers>), 200)]
    [HttpGet("{gameid}/teams")]
    public async Task<IActionResult> GetTeamsInGame([FromRoute] uint gameid)
    {
        var game = await _gameDb.GetGameAsync(gameid);
        if (game == null)
        {
            return NotFound();
        }

        return Ok(game.Teams);
    }

    [HttpDelete("{gameid}/winner")]
    public async Task<IActionResult> RemoveGameWinner([FromRoute] uint gameid)
    {
        var game = await _gameDb.GetGameAsync(gameid);
        if (game == null)
        {
            return NotFound();
        }

        // Passing null clears the winner. The route's teamid overload below is used to set one.
        await _gameDb.SetGameWinner(game, null);
        return Ok();
    }

    [HttpPut("{gameid}/winner/{teamid}")]
    public async Task<IActionResult> SetGameWinner([FromRoute] uint gameid, [FromRoute] uint teamid)
    {
        var game = await _gameDb.GetGameAsync(gameid);
        if (game == null)
        {
            return NotFound();
        }

        await _gameDb.SetGameWinner(game, teamid);

        return Ok();
    }

    [ProducesResponseType(typeof(List<SimpleChampionData>), 200)]
    [HttpGet("{gameid}/bans")]
    public async Task<IActionResult> GetBans([FromRoute] uint gameid)
    {
        var game = await _gameDb.GetGameAsync(gameid);
        if (game == null)
        {
            return NotFound();
        }

        var bans = await _gameDb.GetBansInGameAsync(game);
        if (bans == null)
        {
            return NotFound();
        }

        return Ok(bans);
    }

    [ProducesResponseType(typeof(List<SimpleChampionData>), 200)]
    [HttpGet("{gameid}/bans/{teamid}")]
    public async Task<IActionResult> GetBansForTeam([FromRoute] uint gameid, [FromRoute] uint teamid)
    {
        var game = await _gameDb.GetGameAsync(gameid);
        if (game == null)
        {
            return NotFound();
        }

        var bans = await _gameDb.GetBansForTeamInGameAsync(game, teamid);
        // An empty ban list for the team is answered with 404, so a client cannot tell "no bans
        // yet" apart from an unknown team.
        if (bans.Count == 0)
        {
            return NotFound();
        }

        return Ok(bans);
    }

    [HttpPut("{gameid}/bans")]
    public async Task<IActionResult> SetBans([FromRoute] uint gameid, [FromBody] Dictionary<uint, List<string>> bans)
    {
        var game = await _gameDb.GetGameAsync(gameid);
        if (game == null)
        {
            return NotFound();
        }

        // The dictionary is keyed by team id, and each value is a list of ban names.
        await _gameDb.SetBansInGameAsync(game.GameId, bans);

        return Ok();
    }

    [HttpPut("{gameid}/bans/{teamid}")]
    public async Task<IActionResult> SetBansForTeam([FromRoute] uint gameid, [FromRoute] uint teamid, [FromBody] List<string> bans)
    {
        var game = await _gameDb.GetGameAsync(gameid);
        if (game == null)
        {
            return NotFound();
        }

        await _gameDb.SetBansForTeamInGameAsync(game, teamid, bans);

        return Ok();
    }

    [ProducesResponseType(typeof(Dictionary<uint, List<SimpleChampionData>>), 200)]
    [HttpGet("{gameid}/picks")]
    public async Task<IActionResult> GetPicks([FromRoute] uint gameid)
    {
        var game = await _gameDb.GetGameAsync(gameid);
        if (game == null)
        {
            return NotFound();
        }

        var picks = await _gameDb.GetPicksInLaneOrderInGameAsync(game);

        if (picks == null)
        {
            return NotFound();
        }

        return Ok(picks);
    }

    [ProducesResponseType(typeof(List<SimpleChampionData>), 200)]
    [HttpGet("{gameid}/picks/{teamid}")]
    public async Task<IActionResult> GetPicksForTeam([FromRoute] uint gameid, [FromRoute] uint teamid)
    {
        var game = await _gameDb.GetGameAsync(gameid);
        if (game == null)
        {
            return NotFound();
        }

        var picks = await _gameDb.GetPicksInLaneOrderForTeamInGameAsync(game, teamid);
        if (picks == null)
        {
            return NotFound();
        }

        return Ok(picks);
    }

    [HttpPut("{gameid}/picks")]
    public async Task<IActionResult> SetPicks([FromRoute] uint gameid, [FromBody] Dictionary<uint, IEnumerable<string>> picks)
    {
        var game = await _gameDb.GetGameAsync(gameid);
        if (game == null)
        {
            return NotFound();
        }

        // Picks are keyed by team id, and each sequence is stored in lane order.
        await _gameDb.SetPicksInLaneOrderInGameAsync(game.GameId, picks);

        return Ok();
    }

    [HttpPut("{gameid}/picks/{teamid}")]
    public async Task<IActionResult> SetPicksForTeam([FromRoute] uint gameid, [FromRoute] uint teamid,
        [FromBody] List<string> picks)
    {
        var game = await _gameDb.GetGameAsync(gameid);
        if (game == null)
        {
            return NotFound();
        }

        await _gameDb.SetPicksForTeamInLaneOrderInGameAsync(game, teamid, picks);

        return Ok();
    }

    [HttpGet("{gameid}/teams/players")]
    [ProducesResponseType(typeof(Dictionary<Team, List<TeamMember>>), 200)]
    [ProducesResponseType(404)]
    public async Task<IActionResult> GetPlayersInGame([FromRoute] uint gameid)
    {
        var game = await _gameDb.GetGameAsync(gameid);
        if (game is null)
            return NotFound("Game not found");

        // If the game is active and not completed and we can read the state from the injected game modification, return data from this (better granularity (accounts); includes external teams ("propers"))
        if (game.IsActive && !game.IsComplete)
        {
            // An active, incomplete game must have readable live state. Without it the endpoint
            // answers 404 and never falls back to the stored rosters below.
            if (!_ingameController.TryGetState(out var state))
                return NotFound("Game active but not running.");

            // teamNum in propers is known, with the customs order, so match reliably based on order
            var propersRosterSnapshot = state.OrderedHeroNamesByTeam;
            var propersRosters = new Dictionary<Team, List<TeamMember>>();
            // Each entry pairs a side value with that side's hero names in the live game's order.
            // The side value is converted to a zero-based index into game.Teams, so side 1 maps to
            // Teams[0] and side 2 to Teams[1]. A side with no stored team yields an empty roster,
            // not an error.
            foreach (var (teamEnum, hero) in propersRosterSnapshot)
            {
                // In case of proper teams that are not part of our bot, this will yield null
                // !!!but in this case, the external team (propers team) information cannot really be delivered on this endpoint
                // -> the line below shouldnt be an issue, as the intended purpose of this endpoint is mainly for customs
                TeamWithMembers? teamInstance = game.Teams.ElementAtOrDefault((int)teamEnum - 1);
                List<TeamMember> roster = [];

                foreach (var heroName in hero)
                {
                    // Names are expected as alias and tag joined by a single '#', as in
                    // "Name#TAG". Zero or several '#' characters give a part count other than 2,
                    // and that name is skipped, so a roster can come back with fewer than five
                    // players.
                    var parts = heroName.Split('#');
                    if (parts.Length != 2)
                    {
                        _logger.LogTrace("Could not parse hero name, most likely streamer mode: {heroName}", heroName);
                        continue;
                    }
                    // Only members flagged as players can match, and the alias and tag must both
                    // be equal using the default case-sensitive string comparison. A hero with no
                    // stored match is left out rather than reported.
                    var dbTeamMember = teamInstance?.Members.FirstOrDefault(m => m.IsPlayer && m.Alias == parts[0] && m.Tag == parts[1]); // intended nullable if player in customs is not in teaminstance
                    if (dbTeamMember is not null)
                        roster.Add(dbTeamMember);
                }
                propersRosters.Add(teamEnum, roster);
            }

            return Ok(propersRosters);
        }
        

        // Ordinary matches aka customs are guaranteed to have the proper teams set
        // Prior to the game start, the internal order for customs is teamnum, and thus the order between Blue/Red is by assigned order 
        // (which for ordinary matches should be no exception)
        if (game.Teams.All(t => t.Members.Count(m => m.IsPlayer) == 5))
        {
            // ToDictionary throws on duplicate keys. IndexOf returns the first equal element, so
            // two teams that compare equal would both map to the same key.
            var rosters = game.Teams.ToDictionary(
                t => (Team)(game.Teams.IndexOf(t) + 1),
                t => t.Members.Where(m => m.IsPlayer).ToList()
            );
            return Ok(rosters);
        }


        // Fail fast if the game has not been fully initiated, impossible to say for sure which players are which effective team
        // When a game ends, regardless if complete or incomplete, all players are still accounted as part of the game, 
        // and can be safely retrieved from post game subsystem
        if (!game.IsActive && !game.IsComplete)
            return NotFound($"Game is not active or complete and player data is not available or not deterministic which players are actually in the game.");


        // Lastly, if the game has completed, or an exception occured in the ingame lib which prevented post game update from completing,
        // fallback to the post game system and fetch match data from server based on riot_ids.
        var playersFallback = await _postGameController.GetPlayersInGameByTeamAsync(game.GameId);
        return Ok(playersFallback);
    }


    /// <summary>
    /// Patch body for UpdateGame. A null property means "leave unchanged", so no field can be
    /// cleared through this record.
    /// </summary>
    public record OptionalGameData
    {
        public uint? GameWinnerId { get; set; }
        public bool? IsActive { get; set; }
        public bool? IsComplete { get; set; }
        public DateTime? GameDate { get; set; }
        public MatchRuleSet? RuleSet { get; set; }
        public string? Patch { get; set; }
    }
}
