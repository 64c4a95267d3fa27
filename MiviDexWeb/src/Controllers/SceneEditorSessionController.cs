/*
 * Drives a scene editor authoring session for local requests only. It begins and ends the session
 * through BroadcastRuntimeModeService, imports replays and launches or stops the game through
 * IGameSessionService, and opens or closes the editor window through IWindowService. It also reads
 * or moves replay playback through IReplayPlaybackEndpoint. Most actions answer with CreateStatus,
 * which pairs the runtime mode with the game session status. When a window cannot be created, the
 * actions that open windows call EndAuthoringSession again before answering 500.
 */
using MiviDex.Common.Auth.Filters;
using MiviDex.Common.Runtime;
using MiviDex.GameLib.Replay.Data;
using MiviDex.Web.Services;
using MiviDex.Web.Services.LeagueUi;
using NordeTecIPC.LeagueBroadcast.Commands;
using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Web.Controllers;

[ApiController]
[Route("api/scene-editor/session")]
[RequiresAnyFeature(Feature.SceneEditorViewer, Feature.SceneEditorOperator, Feature.SceneEditorDirector)]
[LocalRequestOnly]
public sealed class SceneEditorSessionController : ControllerBase
{
    private readonly BroadcastRuntimeContext _runtimeContext;
    private readonly BroadcastRuntimeModeService _runtimeModeService;
    private readonly IGameSessionService _gameSessionService;
    private readonly IWindowService _windowService;
    private readonly IReplayPlaybackEndpoint _playback;
    private readonly LeagueUiVisibilityApplier _leagueUiApplier;

    public SceneEditorSessionController(
        BroadcastRuntimeContext runtimeContext,
        BroadcastRuntimeModeService runtimeModeService,
        IGameSessionService gameSessionService,
        IWindowService windowService,
        IReplayPlaybackEndpoint playback,
        LeagueUiVisibilityApplier leagueUiApplier)
    {
        _runtimeContext = runtimeContext;
        _runtimeModeService = runtimeModeService;
        _gameSessionService = gameSessionService;
        _windowService = windowService;
        _playback = playback;
        _leagueUiApplier = leagueUiApplier;
    }

    [HttpGet]
    public ActionResult<SceneEditorSessionDto> GetStatus()
    {
        return Ok(CreateStatus());
    }

    [HttpGet("launch-options")]
    public ActionResult<IReadOnlyList<SceneEditorLaunchOptionDto>> GetLaunchOptions()
    {
        return Ok(_gameSessionService.GetLaunchOptions());
    }

    [HttpPost("begin")]
    public ActionResult<SceneEditorSessionDto> Begin()
    {
        var result = _runtimeModeService.BeginAuthoringSession(false);
        // Both outcomes carry the current status, so a 409 still tells the client which mode is
        // active.
        return result.Success ? Ok(CreateStatus()) : Conflict(CreateStatus());
    }

    [HttpPost("end")]
    public ActionResult<SceneEditorSessionDto> End()
    {
        var result = _runtimeModeService.EndAuthoringSession();
        return result.Success ? Ok(CreateStatus()) : Conflict(CreateStatus());
    }

    /// <summary>
    /// Uploads are capped at 536,870,912 bytes, which is 512 MiB.
    /// </summary>
    [HttpPost("replays")]
    [Consumes("multipart/form-data")]
    [RequestSizeLimit(536_870_912)]
    public async Task<ActionResult<ReplayImportResult>> ImportReplay(IFormFile file, CancellationToken cancellationToken)
    {
        // A missing or zero-byte upload is refused before any stream is opened.
        if (file == null || file.Length == 0)
        {
            return BadRequest(new ReplayImportResult(false, "Select a .rofl replay file.", null));
        }

        // await using disposes the upload stream after the import ends, including when it throws
        // or is cancelled.
        await using var stream = file.OpenReadStream();
        var result = await _gameSessionService.ImportReplayAsync(file.FileName, stream, cancellationToken);
        return result.Success ? Ok(result) : BadRequest(result);
    }

    [HttpPost("window")]
    public ActionResult<SceneEditorSessionDto> OpenWindow()
    {
        // The begin result is ignored here, so the window is focused or opened even if the session
        // did not begin.
        _runtimeModeService.BeginAuthoringSession(false);
        // An existing editor window is brought to the front instead of opening a second one.
        if (_windowService.GetWindow(WindowType.SceneEditor) != null)
        {
            _windowService.FocusWindow(WindowType.SceneEditor);
            return Ok(CreateStatus());
        }

        var window = _windowService.OpenWebWindow(WindowType.SceneEditor, null, "webui/scene?window=1");
        if (window == null)
        {
            _runtimeModeService.EndAuthoringSession();
            return StatusCode(StatusCodes.Status500InternalServerError, CreateStatus());
        }

        return Ok(CreateStatus());
    }

    [HttpPost("launch")]
    public async Task<ActionResult<GameSessionActionResult>> Launch([FromBody] LaunchSceneEditorGameDto request, CancellationToken cancellationToken)
    {
        var beginResult = _runtimeModeService.BeginAuthoringSession(false);
        if (!beginResult.Success)
        {
            return Conflict(new GameSessionActionResult(false, beginResult.Error!, _gameSessionService.GetStatus()));
        }

        // A failed launch answers 400, but the session begun above is left in place.
        var result = await _gameSessionService.LaunchAsync(request.InstallId, request.ReplayId, cancellationToken);
        return result.Success ? Ok(result) : BadRequest(result);
    }

    [HttpPost("open")]
    public async Task<ActionResult<SceneEditorSessionDto>> OpenOverlay(CancellationToken cancellationToken)
    {
        var gameStatus = _gameSessionService.GetStatus();
        // Both the game window and the Farsight connection are needed. Missing either answers 409
        // before any session is begun.
        if (!gameStatus.IsGameWindowAvailable || !gameStatus.IsFarsightConnected)
            return Conflict(CreateStatus());

        var beginResult = _runtimeModeService.BeginAuthoringSession(false);
        if (!beginResult.Success)
        {
            return Conflict(CreateStatus());
        }

        // Apply the current mode before the overlay window below is created.
        await _leagueUiApplier.ApplyCurrentModeAsync(cancellationToken);

        // overlay=1 opens the same page as OpenWindow's window=1, but as an overlay.
        var window = _windowService.OpenWebWindow(WindowType.SceneEditor, null, "webui/scene?overlay=1");
        if (window == null)
        {
            _runtimeModeService.EndAuthoringSession();
            return StatusCode(StatusCodes.Status500InternalServerError, CreateStatus());
        }

        return Ok(CreateStatus());
    }

    [HttpGet("playback")]
    public ActionResult<SceneEditorPlaybackDto> GetPlayback()
    {
        if (!_gameSessionService.GetStatus().IsGameWindowAvailable)
        {
            return NotFound();
        }

        var length = _playback.Length;
        // A NaN, infinite, zero or negative length is treated as no playback and answers 404.
        if (!float.IsFinite(length) || length <= 0f)
        {
            return NotFound();
        }

        return Ok(new SceneEditorPlaybackDto(_playback.Time, length, _playback.Paused, _playback.Seeking));
    }

    [HttpPost("playback/paused/{paused:bool}")]
    public ActionResult SetPlaybackPaused(bool paused)
    {
        if (!_gameSessionService.GetStatus().IsGameWindowAvailable)
        {
            return NotFound();
        }

        _playback.Paused = paused;
        return Ok();
    }

    /// <summary>
    /// The float route constraint makes non-numeric segments miss this route, which answers 404
    /// instead of calling the action.
    /// </summary>
    [HttpPost("playback/time/{gameTime:float}")]
    public async Task<ActionResult> SetPlaybackTime(float gameTime, CancellationToken cancellationToken)
    {
        // Non-finite times must be rejected here, because Math.Clamp returns NaN unchanged.
        if (!float.IsFinite(gameTime))
        {
            return BadRequest();
        }

        if (!_gameSessionService.GetStatus().IsGameWindowAvailable)
        {
            return NotFound();
        }

        var length = _playback.Length;
        if (!float.IsFinite(length) || length <= 0f)
        {
            return NotFound();
        }

        // Keeps the seek inside the replay. With a length of 1800, a request for -5 sets 0 and a
        // request for 2000 sets 1800.
        _playback.Time = Math.Clamp(gameTime, 0f, length);

        // The current League UI mode is applied again after the time moves.
        await _leagueUiApplier.ApplyCurrentModeAsync(cancellationToken);

        return Ok();
    }

    [HttpPost("stop")]
    public async Task<ActionResult<GameSessionActionResult>> StopOwnedGame(CancellationToken cancellationToken)
    {
        // The steps run in order: close the window, stop the game, then end the session. If ending
        // fails, that 409 replaces the stop result.
        _windowService.CloseWindow(WindowType.SceneEditor);
        var result = await _gameSessionService.StopOwnedGameAsync(cancellationToken);
        var endResult = _runtimeModeService.EndAuthoringSession();
        if (!endResult.Success)
        {
            return Conflict(new GameSessionActionResult(false, endResult.Error!, _gameSessionService.GetStatus()));
        }

        // A failed stop answers 409 with the stop result, where Launch answers 400.
        return result.Success ? Ok(result) : Conflict(result);
    }

    [HttpPost("close")]
    public ActionResult<SceneEditorSessionDto> CloseOverlay()
    {
        // The session is ended first, and the window is closed whether or not ending succeeded.
        var result = _runtimeModeService.EndAuthoringSession();
        _windowService.CloseWindow(WindowType.SceneEditor);
        return result.Success ? Ok(CreateStatus()) : Conflict(CreateStatus());
    }

    private SceneEditorSessionDto CreateStatus()
    {
        // The mode is sent as its enum name string, alongside the full game session status.
        return new SceneEditorSessionDto(_runtimeContext.Mode.ToString(), _gameSessionService.GetStatus());
    }
}
