/*
 * Opens the Scene Console as a web window through IWindowService, for callers holding any one of
 * the three scene editor features. An optional scene query value is percent-escaped and appended
 * to the console page path before the window is requested.
 */
using MiviDex.Common.Auth.Filters;
using MiviDex.Web.Services;
using NordeTecIPC.LeagueBroadcast.Commands;
using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Web.Controllers;

/// <summary>
/// SceneConsoleWindow API - Scene Console window management (open / show).
/// </summary>
[ApiController]
[Route("api/scripting/console")]
[RequiresAnyFeature(Feature.SceneEditorViewer, Feature.SceneEditorOperator, Feature.SceneEditorDirector)]
public class SceneConsoleWindowController : Controller
{
    private ILogger<SceneConsoleWindowController> _logger;
    private IWindowService _windowService;

    public SceneConsoleWindowController(ILogger<SceneConsoleWindowController> logger, IWindowService windowService)
    {
        _logger = logger;
        _windowService = windowService;
    }

    [HttpPost("open")]
    public IActionResult Open([FromQuery] string? scene = null)
    {
        _logger.LogTrace("Opening Scene Console window (scene={Scene})", scene);
        var url = "webui/scene-editor/console";
        if (!string.IsNullOrWhiteSpace(scene))
        {
            // Escaping keeps characters such as & or spaces from breaking the query string: scene
            // "a b" becomes ?scene=a%20b.
            url += "?scene=" + Uri.EscapeDataString(scene);
        }

        var window = _windowService.OpenWebWindow(WindowType.SceneConsole, null, url);
        // A null window means none was opened, and the caller gets 500 with a plain text message.
        if (window == null)
        {
            return StatusCode(StatusCodes.Status500InternalServerError, "Could not open Scene Console window");
        }

        return Ok();
    }
}
