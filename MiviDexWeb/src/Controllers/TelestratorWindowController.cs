/*
 * Opens the telestrator window through the window service and points it at the drawing web page.
 * The same drawing feature gate applies here.
 */
using MiviDex.Common.Auth.Filters;
using MiviDex.Common.Window;
using MiviDex.Web.Services;
using Microsoft.AspNetCore.Mvc;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Web.Controllers;

[ApiController]
[Route("api/drawing/telestrator")]
[RequiresFeature(Feature.TelestratorDrawing)]
public class TelestratorWindowController(ILogger<TelestratorWindowController> logger, IWindowService windowService)
    : Controller
{
    [HttpPost("open")]
    public IActionResult OpenTelestrator()
    {
        logger.LogTrace("Opening Telestrator window");
        // The `as` cast gives null both when no window opened and when the window cannot navigate.
        // Either case answers 500.
        var window = windowService.OpenWindow(WindowType.Telestrator) as INavigatableWindow;
        if (window is null)
            return StatusCode(500, "Could not start telestrator window");

        window.Navigate("webui/drawing/telestrator");
        return Ok();
    }
}
