using Microsoft.AspNetCore.Mvc;
using MiviDex.Web.Services;
using MiviDex.Web.Websocket;
using MiviDex.Web.Websocket.Messages.UI;
using MiviDex.Common.Auth.Filters;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Web.Controllers;

/// <summary>
/// API controller for Script Editor window operations.
/// </summary>
[ApiController]
[Route("api/scripting/editor")]
[RequiresAnyFeature(Feature.SceneEditorEdit, Feature.SceneEditorView, Feature.ScriptEditorAccess)]
public class ScriptEditorWindowController : Controller
{
    private readonly ILogger<ScriptEditorWindowController> logger;
    private readonly IWindowService windowService;
    private readonly WebUISocketServer uiSocketServer;

    public ScriptEditorWindowController(
        ILogger<ScriptEditorWindowController> logger,
        IWindowService windowService,
        WebUISocketServer uiSocketServer)
    {
        this.logger = logger;
        this.windowService = windowService;
        this.uiSocketServer = uiSocketServer;
    }

    /// <summary>
    /// GET /api/scripting/editor/status
    /// Returns whether the Script Editor window is currently open.
    /// </summary>
    [HttpGet("status")]
    public IActionResult Status()
    {
        // The check reads the current window state on each call and keeps no cache.
        var isOpen = windowService.GetWindow(WindowType.ScriptEditor) != null;
        return Ok(new { isOpen });
    }

    /// <summary>
    /// POST /api/scripting/editor/open
    /// Opens the Script Editor window. If already open, focuses it and sends a switch message.
    /// </summary>
    [HttpPost("open")]
    public async Task<IActionResult> Open([FromQuery] string? scriptId = null, [FromQuery] string? scene = null)
    {
        logger.LogTrace("Opening Script Editor window (scriptId={ScriptId}, scene={Scene})", scriptId, scene);

        // Check if already open
        if (windowService.GetWindow(WindowType.ScriptEditor) != null)
        {
            logger.LogTrace("Script Editor window already open, sending WS switch message");

            // Bring it forward
            windowService.FocusWindow(WindowType.ScriptEditor);

            // Tell it to switch to the target script
            await uiSocketServer.BroadcastAsync(new ScriptEditorSwitchMessage(scriptId, scene));

            return Ok(new { alreadyOpen = true });
        }

        // Build URL with optional target scene and script ID
        var url = "webui/scene-editor/scripts";
        var parts = new List<string>();
        // Blank or whitespace values are dropped rather than sent as empty parameters; with
        // neither present the URL has no "?" at all.
        if (!string.IsNullOrWhiteSpace(scene))
            parts.Add("scene=" + Uri.EscapeDataString(scene));
        if (!string.IsNullOrWhiteSpace(scriptId))
            parts.Add("scriptId=" + Uri.EscapeDataString(scriptId));
        // Scene is always added before scriptId, so with both set the result reads
        // "?scene=X&scriptId=Y".
        if (parts.Count > 0)
            url += "?" + string.Join("&", parts);

        // Only this branch builds a query string; the already-open branch passes scriptId and
        // scene unfiltered, so blank values reach the switch message as given.
        var opened = windowService.OpenWebWindow(WindowType.ScriptEditor, url: url);
        if (opened == null)
        {
            // A null window means opening failed, and the caller gets a 500 with a plain text body
            // instead of the JSON flag.
            return StatusCode(500, "Could not open Script Editor window");
        }

        return Ok(new { alreadyOpen = false });
    }
}
