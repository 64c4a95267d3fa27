using Farsight.Auth;
using MiviDex.Common.Data.AppState;
using MiviDex.Common.Database;
using MiviDex.Common.Telemetry;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.State;
using MiviDex.GameLib.Ingame.State.Serialization;
using MiviDex.GameLib.Ingame.State.Data;
using MiviDex.Web.Services;
using Hotkey = MiviDex.Common.Hotkey;
using MiviDex.Web.Services.Telemetry;
using MiviDex.Web.Utils;
using NordeTecIPC.LeagueBroadcast.Snapshot;
using NordeTecIPC.LeagueBroadcast.Commands;
using MiviDex.Common;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace MiviDex.Web.Controllers.InGame;


/// <summary>
/// Controller for handling ingame
/// </summary>
[ApiController]
[Route("api/ingame/")]
[ControllerName("Ingame")]
[GenerateTypeScriptApi("IngameApi", "In-game overlay and serialization endpoints")]
public class IngameWebController : Controller
{
    private readonly IngameController _gameController;
    private readonly AppStateContext _appCtx;
    private readonly WebServerInfoService _webServerInfoService;
    private readonly ILogger<IngameWebController> _logger;
    private readonly IngameSerializationManager _serializationManager;
    private readonly MatchDatabase _matchDb;
    private readonly GameDatabase _gameDb;
    private readonly IFeatureProvider _featureProvider;
    private static readonly IngameStateSerializationData _commonPreTeamfightSerializationCondition = new IngameStateSerializationData();

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="gameController"></param>
    /// <param name="logger"></param>
    /// <param name="appCtx"></param>
    /// <param name="webServerInfoService"></param>
    /// <param name="serializationManager"></param>
    /// <param name="matchDb"></param>
    /// <param name="gameDb"></param>
    public IngameWebController(IngameController gameController, ILogger<IngameWebController> logger, AppStateContext appCtx, Services.WebServerInfoService webServerInfoService, IngameSerializationManager serializationManager, MatchDatabase matchDb, GameDatabase gameDb, IFeatureProvider featureProvider)
    {
        _gameController = gameController;
        _appCtx = appCtx;
        _webServerInfoService = webServerInfoService;
        _logger = logger;
        _serializationManager = serializationManager;
        _matchDb = matchDb;
        _gameDb = gameDb;
        _featureProvider = featureProvider;
    }

    /// <summary>
    /// The command origin is resolved from the request, with "panel-feed" as the fallback origin.
    /// </summary>
    private void TrackCommand(string name) =>
        CasterCommandTelemetry.Track(name, RestCommandOrigin.Resolve(Request, "panel-feed"));

    /// <summary>
    /// Returns an ObjectResult with 402 status if the overlay requires a feature the caster doesn't have.
    /// </summary>
    private ObjectResult? CheckOverlayFeature(string overlayName)
    {
        // The required feature is resolved from the overlay name alone, so callers must pass the
        // exact overlay name string.
        var required = Hotkey.CasterFeatureGate.GetRequiredFeature(overlayName);
        if (Hotkey.CasterFeatureGate.IsAllowed(_featureProvider, required)) return null;
        _logger.LogWarning("Access denied to overlay {OverlayName} requiring feature {RequiredFeature}",
            overlayName, required);
        // A 402 status marks a missing paid feature, separate from 400 for a game that is not
        // running.
        return new ObjectResult($"Access denied. Requires feature: {required}") { StatusCode = StatusCodes.Status402PaymentRequired };
    }

    /// <summary>
    /// Gets the current status of the ingame component.
    /// </summary>
    /// <returns>Returns the current game status.</returns>
    [HttpGet("status")]
    [ProducesResponseType<int>(200)]
    public IActionResult GetGameState()
    {
        // The status enum is sent as its integer value, so clients must share the enum numbering.
        return Ok((int)_gameController.CurrentGameStatus.Value);
    }

    /// <summary>
    /// Enables the Ingame component, starting all services and game detection.
    /// </summary>
    /// <returns>Returns OK if successful.</returns>
    [HttpPost("enable")]
    public async Task<IActionResult> EnableComponent()
    {
        _logger.LogTrace("Enabling Ingame component");

        // Enable the Ingame component
        await _gameController.Enable(WebAppGlobals.MainThreadContext);

        return Ok();
    }

    /// <summary>
    /// Disables the Ingame component, stopping all services and game detection.
    /// </summary>
    /// <returns>Returns OK if successful.</returns>
    [HttpPost("disable")]
    public IActionResult DisableComponent()
    {
        _logger.LogTrace("Disabling Ingame component");

        // Disable the Ingame component
        _gameController.Disable();
        
        return Ok();
    }

    /// <summary>
    /// Sets whether mocking is enabled or not for the Ingame component.
    /// </summary>
    /// <param name="doMocking"></param>
    /// <returns></returns>
    [HttpPost("mock/{doMocking}")]
    public IActionResult MockIngame(bool doMocking)
    {
        _logger.LogTrace("Mocking Ingame request: {doMocking}", doMocking);

        // Set mocking state in the controller
        if (doMocking)
        {
            _gameController.StartMocking();
        }
        else
        {
            _gameController.StopMocking();
        }

        return Ok();
    }

    /// <summary>
    /// Gets whether the Ingame component is currently mocking data or not.
    /// </summary>
    /// <returns>Returns true if mocking, false otherwise.</returns>
    [HttpGet("mock")]
    [ProducesResponseType<bool>(200)]
    public IActionResult GetMockingStatus()
    {
        return Ok(_appCtx.IsMockingIngame());
    }

    /// <summary>
    /// Gets the frontend URL for the Ingame component.
    /// </summary>
    /// <returns>Returns the frontend URL for the available ip address.</returns>
    [HttpGet("frontend")]
    [ProducesResponseType<string>(200)]
    public IActionResult GetFrontendUrl()
    {
        string? ip = Request.Host.Value;
        _logger.LogTrace("Getting frontend url for ip {ip}", ip);
        // The host header can be empty, for example on HTTP/1.0 requests, and then no usable URL
        // can be built.
        if (string.IsNullOrWhiteSpace(ip))
        {
            return BadRequest("Could not get ip address");
        }
        // The host and port come from the incoming request, so the link points back through the
        // same address the caller used. The backend port is passed as a query value for the
        // frontend.
        return Ok($"http://{ip}/ingame/?backendport={_webServerInfoService.GetPort()}");
    }

    /// <summary>
    /// Gets the current serialization options for all clients.
    /// This controls what information is currently displayed in the overlay.
    /// </summary>
    /// <returns>Returns the common serialization options.</returns>
    [HttpGet("showing")]
    [SwaggerResponse(200, Type = typeof(IngameStateSerializationData))]
    public IActionResult GetCurrentCommonSerializationOptions()
    {
        _logger.LogTrace("Getting common serialization options");
        return Ok(_serializationManager.Common);
    }

    /// <summary>
    /// Sets the current serialization options for all clients.
    /// This controls what information is currently displayed in the overlay.
    /// </summary>
    /// <param name="data">The serialization options to set.</param>
    /// <returns>Returns OK if successful.</returns>
    [HttpPost("showing")]
    public IActionResult SetCurrentCommonSerializationOptions([FromBody] IngameStateSerializationData data)
    {
        _logger.LogTrace("Setting common serialization options: {@data}", data);

        if (data == null)
        {
            _logger.LogWarning("Serialization data is null.");
            return BadRequest("data cannot be null.");
        }

        // Only an exact IngameState counts as a running game; a subclass or any other state type
        // is rejected with 400 here, the same as no state at all.
        if (!_gameController.TryGetState(out var state) || state.GetType() != typeof(IngameState))
        {
            return BadRequest("Game not running.");
        }

        // Only overlays that are being newly turned on are gated. An overlay that is already
        // visible stays allowed even if the feature is now missing, so resending the current
        // settings never fails.
        var gatedOverlays = data.GetActiveOverlays()
            .Where(overlayName => !_serializationManager.IsOverlayVisible(overlayName))
            .Where(overlayName => !Hotkey.CasterFeatureGate.IsAllowed(
                _featureProvider, Hotkey.CasterFeatureGate.GetRequiredFeature(overlayName)))
            .ToList();
        // The whole update is rejected if any single overlay is gated. Nothing is applied
        // partially, and the response lists every overlay that was refused.
        if (gatedOverlays.Count > 0)
        {
            _logger.LogWarning("Rejected showing update enabling gated overlays {Overlays}", gatedOverlays);
            return StatusCode(StatusCodes.Status402PaymentRequired,
                "Access denied. Overlays require a missing feature: " + string.Join(", ", gatedOverlays));
        }

        // With no game info the timestamp falls back to 0, so the update is still applied,
        // recorded at game time zero.
        _serializationManager.UpdateSerializationCondition(data, state.CurrentGameInfo?.Value?.GameTime ?? 0);

        // If side-info fields are set, add the corresponding info page to the overlay
        if (data.SideInfoCreepscore != null || data.SideInfoGold != null ||
            data.SideInfoExp != null || data.SideInfoDamage != null ||
            data.SideInfoRoleQuest != null || data.SideInfoTowerPlatings != null)
        {
            // This cast is safe because the check above proved that the exact runtime type is
            // IngameState.
            var ingameState = (IngameState)state;
            // The page type is read after UpdateSerializationCondition, so it reflects the
            // side-info fields just sent rather than the previous ones.
            var pageType = _serializationManager.GetActiveSideInfoType();
            if (pageType == IngameSideInfoPage.IngameSideInfoPageType.RoleQuest)
            {
                // Role quest replaces the stats page; never paired with other pages
                ingameState.ClearInfoPages();
            }
            else
            {
                // Pages are cleared before adding, so at most one side-info page is present after
                // this. Sending the same request twice leaves one page, not two.
                ingameState.ClearInfoPages();
                ingameState.AddInfoPageType(pageType);
            }
        }

        // Telemetry is recorded only after a successful update, so rejected requests are not
        // counted.
        TrackCommand("ingame_showing_update");
        return Ok();
    }

    /// <summary>
    /// Gets the serialization options for a specific client/socket.
    /// </summary>
    /// <returns>Returns the serialization options for the specified client.</returns>
    [HttpGet("showing/{socketid}")]
    [SwaggerResponse(200, Type = typeof(IngameStateSerializationData))]
    public IActionResult GetCurrentFrontendSerializationOptions(string socketid)
    {
        if (!_serializationManager.TryGetSerializationCondition(socketid, out var data))
        {
            _logger.LogWarning("Could not get serialization condition for socket {socketid}.", socketid);
            return BadRequest("Serialization data for client " + socketid + " not found");
        }

        return Ok(data);
    }

    /// <summary>
    /// Sets the serialization options for a specific client/socket.
    /// </summary>
    /// <param name="socketid">The socket ID of the client.</param>
    /// <param name="data">The serialization options to set.</param>
    /// <returns>Returns OK if successful.</returns>
    [HttpPost("showing/{socketid}")]
    public IActionResult SetCurrentFrontendSerializationOptions(string socketid, [FromBody] IngameStateSerializationData data)
    {
        // Validate input
        if (string.IsNullOrWhiteSpace(socketid))
        {
            _logger.LogWarning("Socket ID is null or empty.");
            return BadRequest("Socket ID cannot be null or empty.");
        }

        if (data == null)
        {
            _logger.LogWarning("Serialization data is null for socket {socketid}.", socketid);
            return BadRequest("Serialization data cannot be null.");
        }

        // A false result from the manager is passed on as 400. Why it fails depends on the
        // manager.
        if (!_serializationManager.TryAddSerializationCondition(socketid, data))
        {
            _logger.LogWarning("Failed to add serialization condition for socket {socketid}.", socketid);
            return BadRequest("Failed to set serialization condition for client " + socketid);
        }

        return Ok();
    }

    /// <summary>
    /// Enables or disables the teamfight serialization state.
    /// When disabled, also restores the pre-teamfight serialization settings.
    /// </summary>
    /// <param name="active">True to enter teamfight mode, false to exit.</param>
    /// <param name="trackDamage">If true, also starts damage tracking from the current game time.</param>
    /// <returns>Returns OK if successful.</returns>
    [HttpPost("showing/teamfight/{active}")]
    [SwaggerOperation(Summary = "Enter/exit the teamfight overlay view; optionally start damage tracking")]
    public IActionResult SetCurrentTeamfightSerializationOptions(bool active, [FromQuery] bool trackDamage = false)
    {
        // Validate game state
        if (!_gameController.TryGetState(out var state) || state.GetType() != typeof(IngameState))
        {
            return BadRequest("Game not running.");
        }

        if (active)
        {
            // Entering teamfight mode: capture current serialization state as fallback and set teamfight state
            _serializationManager.Common.EnterTeamfight();
            // Damage tracking is only started when asked for, so entering teamfight mode alone
            // keeps any earlier damage window.
            if (trackDamage)
            {
                // Use current game time as the window start, with no end time
                _serializationManager.Common.StartDamageTracking(
                    gameTime: state.CurrentGameInfo?.Value?.GameTime ?? 0,
                    customEndTime: null);
            }
        }
        else
        {
            // Exiting teamfight mode: restore previous overlay state
            _serializationManager.Common.ExitTeamfight();
            // On exit, damage tracking is only stopped when trackDamage is set, so a window
            // started separately keeps running after the teamfight view closes.
            if (trackDamage)
            {
                _serializationManager.Common.StopDamageTracking();
            }
        }

        return Ok();
    }

    /// <summary>
    /// Toggles damage tracking without affecting teamfight mode or scoreboard state.
    /// Sets the damage tracking window to start now with no end time until deactivated.
    /// </summary>
    /// <param name="active">True to start tracking, false to stop.</param>
    /// <returns>Returns OK if successful.</returns>
    [HttpPost("showing/teamfight/damage/{active}")]
    [SwaggerOperation(Summary = "Start/stop the teamfight damage-tracking window at the current game time")]
    public IActionResult SetCurrentTeamfightDamageTracking(bool active)
    {
        if (!_gameController.TryGetState(out var state) || state.GetType() != typeof(IngameState))
        {
            return BadRequest("Game not running.");
        }

        if (active)
        {
            // Each start opens a new open-ended window from the current game time, or 0 with no
            // game info, and it runs until stopped.
            _serializationManager.Common.StartDamageTracking(
                gameTime: state.CurrentGameInfo?.Value?.GameTime ?? 0,
                customEndTime: null);
        }
        else
        {
            _serializationManager.Common.StopDamageTracking();
        }

        return Ok();
    }

    /// <summary>
    /// Gets the player network id for a player in game on a given stage position.
    /// Uses the match database to resolve team names, then finds the hero name from the
    /// ingame State's OrderedHeroNamesByTeam.
    /// </summary>
    /// <param name="stageSide">1 for left side, 2 for right side on stage.</param>
    /// <param name="playerSlot">0 for top, 1 for jungle, 2 for mid, 3 for bottom, 4 for utility.</param>
    /// <returns>The network id of the hero in game, or 404-result.</returns>
    [HttpGet("stage/{stageSide}/{playerSlot}/networkId")]
    [ProducesResponseType<uint>(200)]
    public async Task<IActionResult> GetPlayerPUUIDInSlot([FromRoute] uint stageSide, [FromRoute] int playerSlot)
    {
        var currentMatch = await _matchDb.GetCurrentMatchAsync();
        if (currentMatch == null)
        {
            return NotFound(); // No match set
        }

        var currentGame = await _gameDb.GetCurrentGameAsync();
        if (currentGame == null) {
            return NotFound();
        }

        // The stage side is not range-checked here. A value other than 1 or 2 only leads to 404
        // when no team is stored at that position.
        var teamOnStageSide = await _matchDb.GetTeamAtStagePosition(currentMatch.MatchId, stageSide);
        if (teamOnStageSide == null)
        {
            return NotFound(); // No team found for this stage side
        }

        // The match and game lookups come first, so when no match is set the result is 404 even if
        // the game is not running.
        if (!_gameController.TryGetState(out var state) || state.GetType() != typeof(IngameState))
        {
            _logger.LogWarning("Could not set info page because no ingame state is available");
            return BadRequest("Game not running.");
        }
        var ingameState = (IngameState)state;

        var gameInfo = ingameState.CurrentGameInfo.Value;
        if (gameInfo == null)
        {
            return NotFound();
        }

        // Find the hero name from the ordered hero names, mapping team from match DB
        string? heroName = null;
        // The first team of the current game maps to Order and the second to Chaos. If the stage
        // team matches neither, heroName stays null and the result is 404.
        if (currentGame.Teams.ElementAtOrDefault(0)?.TeamId == teamOnStageSide.TeamId)
        {
            // An out-of-range playerSlot, such as negative or 5 or more, gives null through
            // ElementAtOrDefault, which leads to a 404 instead of an exception.
            heroName = ingameState.OrderedHeroNamesByTeam.GetValueOrDefault(Team.Order)?.ElementAtOrDefault(playerSlot);
        }
        else if (currentGame.Teams.ElementAtOrDefault(1)?.TeamId == teamOnStageSide.TeamId)
        {
            heroName = ingameState.OrderedHeroNamesByTeam.GetValueOrDefault(Team.Chaos)?.ElementAtOrDefault(playerSlot);
        }

        if (heroName == null)
        {
            return NotFound();
        }

        // The hero is matched by its player's name. When the ordered name list and the live hero
        // list disagree, or Heroes is null, the result is 404.
        var matchingHero = gameInfo.Heroes?.FirstOrDefault(hero => hero.Info.Name == heroName);
        if (matchingHero == null)
        {
            return NotFound();
        }

        return Ok(matchingHero.Info.NetworkId);
    }

    /// <summary>
    /// Gets the ingame team ID of a team on a given stage side from the league stage position.
    /// </summary>
    /// <param name="stageSide">1 for left side, 2 for right side on stage.</param>
    /// <returns>The ingame team ID, or 404-result.</returns>
    [HttpGet("stage/{stageSide}/ingameteamid")]
    [ProducesResponseType<byte>(200)]
    public async Task<IActionResult> GetIngameTeamOnStageSide([FromRoute] uint stageSide)
    {
        var currentMatch = await _matchDb.GetCurrentMatchAsync();
        if (currentMatch == null)
        {
            return NotFound(); // No match set
        }

        var currentGame = await _gameDb.GetCurrentGameAsync();
        if (currentGame == null) {
            return NotFound();
        }


        var teamOnStageSide = await _matchDb.GetTeamAtStagePosition(currentMatch.MatchId, stageSide);
        if (teamOnStageSide == null)
        {
            return NotFound();
        }

        // The returned byte is 1 for Order and 2 for Chaos, following the order of Teams in the
        // current game record.
        if (currentGame.Teams.ElementAtOrDefault(0)?.TeamId == teamOnStageSide.TeamId)
        {
            return Ok((byte)1); // Order
        }
        else if (currentGame.Teams.ElementAtOrDefault(1)?.TeamId == teamOnStageSide.TeamId)
        {
            return Ok((byte)2); // Chaos
        }


        // This is also reached when the current game has fewer than two teams recorded.
        return NotFound();
    }

    /// <summary>
    /// Gets the list of currently active overlays in the ingame serialization state.
    /// </summary>
    /// <returns>Returns the list of active overlays.</returns>
    [HttpGet("state/activeOverlays")]
    [ProducesResponseType(typeof(List<string>), 200)]
    public async Task<IActionResult> GetActiveOverlays()
    {
        return Ok(_serializationManager.Common.GetActiveOverlays());
    }

    /// <summary>
    /// Gets the damage event history for the current game.
    /// </summary>
    /// <returns>The damage event history.</returns>
    [HttpGet("damage/history")]
    [ProducesResponseType(typeof(List<DamageEventHistoryEntry>), 200)]
    [SwaggerOperation(Summary = "Get the damage event history for the current game")]
    public IActionResult GetDamageEventHistory()
    {
        if (!_gameController.TryGetState(out var state) || state.GetType() != typeof(IngameState))
        {
            return BadRequest("Game not running.");
        }

        var ingameState = (IngameState)state;
        return Ok(ingameState.TransitionData.DamageTracker.GetEventHistory());
    }

    /// <summary>
    /// Selects a damage event for the DamageRecap overlay.
    /// </summary>
    /// <param name="eventId">The event ID to select (must be a player death).</param>
    /// <returns>Returns OK if successful.</returns>
    [HttpPost("damage/select/{eventId}")]
    [ProducesResponseType<DamageEventHistoryEntry>(200)]
    [SwaggerOperation(Summary = "Select a damage event to display the death recap overlay")]
    public IActionResult SelectDamageEvent(
        int eventId,
        [FromQuery] ObjectiveRecapDisplayMode? displayMode = null)
    {
        if (!_gameController.TryGetState(out var state) || state.GetType() != typeof(IngameState))
        {
            return BadRequest("Game not running.");
        }
        // The game-running check comes first, so with no game the caller gets 400 even when the
        // feature is also missing.
        var featureGate = CheckOverlayFeature("DamageRecap");
        if (featureGate != null) return featureGate;

        var ingameState = (IngameState)state;
        var eventEntry = ingameState.TransitionData.DamageTracker.GetEventById(eventId);
        if (eventEntry == null)
        {
            return NotFound($"Damage event {eventId} not found.");
        }

        // The event type is not checked here. Any recorded event id, not only a player death, can
        // be shown in the recap.
        _serializationManager.ShowDamageRecap(eventId, displayMode, state.CurrentGameInfo?.Value?.GameTime ?? 0);
        TrackCommand("damage_select");
        return Ok(eventEntry);
    }

    /// <summary>
    /// Deselects the currently selected damage event.
    /// </summary>
    /// <returns>Returns OK if successful.</returns>
    [HttpPost("damage/deselect")]
    [SwaggerOperation(Summary = "Hide the death recap overlay")]
    public IActionResult DeselectDamageEvent()
    {
        if (!_gameController.TryGetState(out var state) || state.GetType() != typeof(IngameState))
        {
            return BadRequest("Game not running.");
        }

        _serializationManager.HideDamageRecap(state.CurrentGameInfo?.Value?.GameTime ?? 0);
        TrackCommand("damage_deselect");
        return Ok();
    }

    /// <summary>
    /// Selects an objective event (turret/inhibitor/dragon/epic monster kill) for the
    /// ObjectiveDps overlay.
    /// </summary>
    /// <param name="eventId">The event ID to select (must be an objective kill).</param>
    /// <returns>Returns OK if successful.</returns>
    [HttpPost("objective/select/{eventId}")]
    [ProducesResponseType<DamageEventHistoryEntry>(200)]
    [SwaggerOperation(Summary = "Select an objective event to display the ObjectiveDps overlay")]
    public IActionResult SelectObjectiveForDps(int eventId)
    {
        if (!_gameController.TryGetState(out var state) || state.GetType() != typeof(IngameState))
        {
            return BadRequest("Game not running.");
        }
        var featureGate = CheckOverlayFeature("ObjectiveDps");
        if (featureGate != null) return featureGate;

        var ingameState = (IngameState)state;
        var eventEntry = ingameState.TransitionData.DamageTracker.GetEventById(eventId);
        if (eventEntry == null)
        {
            return NotFound($"Damage event {eventId} not found.");
        }
        // The ObjectiveDps overlay only accepts objective kills. Other event kinds are refused
        // before any overlay state changes.
        if (eventEntry.EventType != DamageEventType.ObjectiveKill)
        {
            return BadRequest("Event is not an objective kill.");
        }

        _serializationManager.ShowObjectiveDps(eventId, state.CurrentGameInfo?.Value?.GameTime ?? 0);
        TrackCommand("objective_select");
        return Ok(eventEntry);
    }

    /// <summary>
    /// Deselects the currently displayed ObjectiveDps objective.
    /// </summary>
    /// <returns>Returns OK if successful.</returns>
    [HttpPost("objective/deselect")]
    [SwaggerOperation(Summary = "Hide the ObjectiveDps overlay")]
    public IActionResult DeselectObjectiveForDps()
    {
        if (!_gameController.TryGetState(out var state) || state.GetType() != typeof(IngameState))
        {
            return BadRequest("Game not running.");
        }

        _serializationManager.HideObjectiveDps(state.CurrentGameInfo?.Value?.GameTime ?? 0);
        TrackCommand("objective_deselect");
        return Ok();
    }

    /// <summary>
    /// Starts tracking a teamfight from the current game time.
    /// Captures start data automatically from current game state.
    /// </summary>
    /// <returns>Returns start time/game time if successful.</returns>
    [HttpPost("teamfight/start")]
    [SwaggerOperation(Summary = "Start tracking a teamfight from the current game time")]
    public IActionResult StartTeamfightTracking()
    {
        if (!_gameController.TryGetState(out var state) || state.GetType() != typeof(IngameState))
        {
            return BadRequest("Game not running.");
        }
        // Starting tracking needs the same feature as showing the timeline, even though nothing is
        // shown yet.
        var featureGate = CheckOverlayFeature("TeamfightTimeline");
        if (featureGate != null) return featureGate;

        var ingameState = (IngameState)state;
        // Only one teamfight can be tracked at a time. A second start returns 409 and keeps the
        // original start time.
        if (ingameState.TransitionData.DamageTracker.IsTeamfightActive())
        {
            return Conflict("A teamfight is already being tracked.");
        }

        // With no game info the fight starts at game time 0.
        var gameTime = state.CurrentGameInfo?.Value?.GameTime ?? 0;
        ingameState.TransitionData.DamageTracker.StartTeamfightTracking(gameTime);

        TrackCommand("teamfight_start");
        return Ok(new { gameTime });
    }

    /// <summary>
    /// Stops tracking the current teamfight, completes data collection, and stores it.
    /// Automatically adds a TeamfightEventViewModel to the event feed.
    /// </summary>
    /// <returns>Returns the completed teamfight event entry.</returns>
    [HttpPost("teamfight/stop")]
    [ProducesResponseType<DamageEventHistoryEntry>(200)]
    [SwaggerOperation(Summary = "Stop tracking the current teamfight, store it, and add it to the event feed")]
    public IActionResult StopTeamfightTracking()
    {
        // Stopping is not feature-gated, so a fight that is already running can always be ended.
        if (!_gameController.TryGetState(out var state) || state.GetType() != typeof(IngameState))
        {
            return BadRequest("Game not running.");
        }

        var ingameState = (IngameState)state;
        var gameTime = state.CurrentGameInfo?.Value?.GameTime ?? 0;

        // A null result means no fight was active, so a stop without a start gives 400 and stores
        // nothing.
        var completedEvent = ingameState.TransitionData.DamageTracker.CompleteTeamfightTracking(gameTime);

        if (completedEvent == null)
        {
            return BadRequest("No teamfight is currently being tracked.");
        }

        TrackCommand("teamfight_stop");
        return Ok(completedEvent);
    }

    /// <summary>
    /// Gets whether a teamfight is currently being tracked.
    /// </summary>
    /// <returns>Returns teamfight active status and start time if active.</returns>
    [HttpGet("teamfight/active")]
    [SwaggerOperation(Summary = "Check if a teamfight is currently being tracked")]
    [ProducesResponseType(typeof(object), 200)]
    public IActionResult GetActiveTeamfight()
    {
        if (!_gameController.TryGetState(out var state) || state.GetType() != typeof(IngameState))
        {
            return BadRequest("Game not running.");
        }

        var ingameState = (IngameState)state;
        var activeTeamfightStart = ingameState.TransitionData.DamageTracker.GetActiveTeamfightStart();
        // startTime is null exactly when isActive is false.
        return Ok(new { isActive = activeTeamfightStart.HasValue, startTime = activeTeamfightStart });
    }

    /// <summary>
    /// Selects a stored teamfight event for the TeamfightTimeline overlay.
    /// </summary>
    /// <param name="eventId">The event ID to select (must be a teamfight).</param>
    /// <returns>Returns OK if successful.</returns>
    [HttpPost("teamfight/select/{eventId}")]
    [ProducesResponseType<DamageEventHistoryEntry>(200)]
    [SwaggerOperation(Summary = "Select a stored teamfight to display the TeamfightTimeline overlay")]
    public IActionResult SelectTeamfightTimeline(int eventId)
    {
        if (!_gameController.TryGetState(out var state) || state.GetType() != typeof(IngameState))
        {
            return BadRequest("Game not running.");
        }
        var featureGate = CheckOverlayFeature("TeamfightTimeline");
        if (featureGate != null) return featureGate;

        var ingameState = (IngameState)state;
        var eventEntry = ingameState.TransitionData.DamageTracker.GetEventById(eventId);
        if (eventEntry == null)
        {
            return NotFound($"Damage event {eventId} not found.");
        }
        // Only teamfight events can drive the timeline. A death or objective id is refused with
        // 400.
        if (eventEntry.EventType != DamageEventType.Teamfight)
        {
            return BadRequest("Event is not a teamfight.");
        }

        _serializationManager.ShowTeamfightTimeline(eventId, state.CurrentGameInfo?.Value?.GameTime ?? 0);
        TrackCommand("teamfight_select");
        return Ok(eventEntry);
    }

    /// <summary>
    /// Deselects the currently displayed TeamfightTimeline teamfight.
    /// </summary>
    /// <returns>Returns OK if successful.</returns>
    [HttpPost("teamfight/deselect")]
    [SwaggerOperation(Summary = "Hide the TeamfightTimeline overlay")]
    public IActionResult DeselectTeamfightTimeline()
    {
        if (!_gameController.TryGetState(out var state) || state.GetType() != typeof(IngameState))
        {
            return BadRequest("Game not running.");
        }

        _serializationManager.HideTeamfightTimeline(state.CurrentGameInfo?.Value?.GameTime ?? 0);
        TrackCommand("teamfight_deselect");
        return Ok();
    }

    /// <summary>
    /// Selects the most recent player death for the DamageRecap overlay.
    /// </summary>
    /// <returns>Returns OK if successful.</returns>
    [HttpPost("damage/select/latest")]
    [ProducesResponseType<DamageEventHistoryEntry>(200)]
    [SwaggerOperation(Summary = "Select the most recent player death to display the death recap overlay")]
    public IActionResult SelectLatestDamageEvent(
        [FromQuery] ObjectiveRecapDisplayMode? displayMode = null)
    {
        if (!_gameController.TryGetState(out var state) || state.GetType() != typeof(IngameState))
        {
            return BadRequest("Game not running.");
        }
        var featureGate = CheckOverlayFeature("DamageRecap");
        if (featureGate != null) return featureGate;

        var ingameState = (IngameState)state;
        // Only the latest event of the given type is picked. If there is none yet, the result is
        // 404 and the overlay is left unchanged.
        var latestDeath = ingameState.TransitionData.DamageTracker.GetLatestEventByType(DamageEventType.PlayerDeath);
        if (latestDeath == null)
        {
            return NotFound("No player death events found.");
        }

        _serializationManager.ShowDamageRecap(latestDeath.Id, displayMode, state.CurrentGameInfo?.Value?.GameTime ?? 0);
        TrackCommand("damage_select_latest");
        return Ok(latestDeath);
    }

    /// <summary>
    /// Selects the most recent objective kill for the DamageRecap or ObjectiveDps overlay.
    /// </summary>
    /// <param name="displayMode">Display mode for the DamageRecap overlay.</param>
    /// <param name="dps">If true, selects for ObjectiveDps overlay; otherwise DamageRecap.</param>
    /// <returns>Returns OK if successful.</returns>
    [HttpPost("objective/select/latest")]
    [ProducesResponseType<DamageEventHistoryEntry>(200)]
    [SwaggerOperation(Summary = "Select the most recent objective kill to display an overlay")]
    public IActionResult SelectLatestObjectiveEvent(
        [FromQuery] ObjectiveRecapDisplayMode? displayMode = null,
        [FromQuery] bool dps = false)
    {
        if (!_gameController.TryGetState(out var state) || state.GetType() != typeof(IngameState))
        {
            return BadRequest("Game not running.");
        }
        // The feature checked depends on which overlay will be shown, so dps=true needs the
        // ObjectiveDps feature and the default needs the DamageRecap feature.
        var featureGate = CheckOverlayFeature(dps ? "ObjectiveDps" : "DamageRecap");
        if (featureGate != null) return featureGate;

        var ingameState = (IngameState)state;
        var latestObjective = ingameState.TransitionData.DamageTracker.GetLatestEventByType(DamageEventType.ObjectiveKill);
        if (latestObjective == null)
        {
            return NotFound("No objective kill events found.");
        }

        // displayMode is ignored when dps is true, because the ObjectiveDps overlay takes no
        // display mode.
        if (dps)
        {
            _serializationManager.ShowObjectiveDps(latestObjective.Id, state.CurrentGameInfo?.Value?.GameTime ?? 0);
        }
        else
        {
            _serializationManager.ShowDamageRecap(latestObjective.Id, displayMode, state.CurrentGameInfo?.Value?.GameTime ?? 0);
        }
        TrackCommand("objective_select_latest");
        return Ok(latestObjective);
    }

    /// <summary>
    /// Selects the most recent teamfight for the TeamfightTimeline overlay.
    /// </summary>
    /// <returns>Returns OK if successful.</returns>
    [HttpPost("teamfight/select/latest")]
    [ProducesResponseType<DamageEventHistoryEntry>(200)]
    [SwaggerOperation(Summary = "Select the most recent teamfight to display the TeamfightTimeline overlay")]
    public IActionResult SelectLatestTeamfightTimeline()
    {
        if (!_gameController.TryGetState(out var state) || state.GetType() != typeof(IngameState))
        {
            return BadRequest("Game not running.");
        }
        var featureGate = CheckOverlayFeature("TeamfightTimeline");
        if (featureGate != null) return featureGate;

        var ingameState = (IngameState)state;
        var latestTeamfight = ingameState.TransitionData.DamageTracker.GetLatestEventByType(DamageEventType.Teamfight);
        if (latestTeamfight == null)
        {
            return NotFound("No teamfight events found.");
        }

        _serializationManager.ShowTeamfightTimeline(latestTeamfight.Id, state.CurrentGameInfo?.Value?.GameTime ?? 0);
        TrackCommand("teamfight_select_latest");
        return Ok(latestTeamfight);
    }

}
