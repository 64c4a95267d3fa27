using System.Diagnostics;
using Microsoft.AspNetCore.Mvc;
using MiviDex.GameLib.Ingame;
using MiviDex.Web.Services;

namespace MiviDex.Web.Controllers;

/// <summary>
/// This is the JSON body form for openbrowser. When both are given, its Url takes precedence over
/// the query string.
/// </summary>
public class OpenBrowserBody
{
    public string? Url { get; set; }
}

[ApiController]
[Route("api/utils/")]
public class UtilsController : Controller
{
    private readonly ILogger<UtilsController> _logger;
    private readonly IngameController _ingameController;
    private readonly PageRenderService _renderService;
    private readonly IFolderPickerService _folderPicker;

    public UtilsController(
        ILogger<UtilsController> logger,
        IngameController ingameController,
        PageRenderService renderService,
        IFolderPickerService folderPicker)
    {
        _logger = logger;
        _ingameController = ingameController;
        _renderService = renderService;
        _folderPicker = folderPicker;
    }
    
    [HttpGet("render")]
    public async Task<IActionResult> RenderPage(
        [FromQuery] string url, 
        [FromQuery] int width = 1920, 
        [FromQuery] int height = 1080, 
        [FromQuery] string format = "png", 
        [FromQuery] int timeout = 10000)
    {
        // The URL is checked before anything reaches the render service.
        if (!IsLocalAppUrl(url))
        {
            return this.BadRequest("Only local overlay URLs served by this application can be rendered.");
        }

        // Prevent resource exhaustion / insane dimensions
        width = Math.Clamp(width, 320, 3840);
        // For example, width 5000 becomes 3840 and height 100 becomes 240. Timeout and format are
        // passed on unclamped.
        height = Math.Clamp(height, 240, 2160);

        try
        {
            var bytes = await _renderService.RenderPageAsync(url, width, height, format, timeout);
            // Any format other than a case-insensitive "jpeg" is labelled image/png, even though
            // the format string itself goes to the renderer unchanged.
            var contentType = format.Equals("jpeg", StringComparison.OrdinalIgnoreCase) ? "image/jpeg" : "image/png";
            return File(bytes, contentType);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to render page: {Url}", url);
            return StatusCode(500, "Failed to render the page. Is a browser available on this system?");
        }
    }

    /// <summary>
    /// Null, relative and https URLs fail here, as does any URL with user info such as
    /// user@localhost.
    /// </summary>
    private static bool IsLocalAppUrl(string? url)
    {
        if (!Uri.TryCreate(url, UriKind.Absolute, out var parsed) ||
            parsed.Scheme != Uri.UriSchemeHttp ||
            !string.IsNullOrEmpty(parsed.UserInfo))
        {
            return false;
        }

        var isLocalHost = string.Equals(parsed.Host, "localhost", StringComparison.OrdinalIgnoreCase) ||
                          string.Equals(parsed.Host, "127.0.0.1", StringComparison.Ordinal);
        return isLocalHost && $"{parsed.Port}" == $"{WebAppGlobals.Port}";
    }

    [HttpGet("browsefolder")]
    public async Task<IActionResult> BrowseFolder()
    {
        var folderPath = await _folderPicker.PickFolderAsync();
        _logger.LogDebug("Folder picker returned path: {path}", folderPath);
        // A null path answers 204 with no body instead of the Data wrapper.
        if (folderPath == null) return NoContent();
        return Ok(new { Data = folderPath });
    }
    
    [HttpPost("openbrowser")]
    public IActionResult OpenBrowser([FromQuery] string? url, [FromBody] OpenBrowserBody? body)
    {
        string? urlToOpen = body?.Url ?? url;
        _logger.LogDebug("Attempting to open browser with url: {url}", urlToOpen);

        if (string.IsNullOrEmpty(urlToOpen))
        {
            return BadRequest("A 'url' must be provided in either the query string or the request body.");
        }

        // Schemes such as file: are rejected before the URL can reach the shell.
        if (!Uri.TryCreate(urlToOpen, UriKind.Absolute, out var parsedUrl) ||
            (parsedUrl.Scheme != Uri.UriSchemeHttp && parsedUrl.Scheme != Uri.UriSchemeHttps))
        {
            return BadRequest("Only http and https URLs can be opened.");
        }

        try
        {
            // UseShellExecute makes the OS open the URL with its registered handler instead of
            // treating it as an executable path.
            var psi = new ProcessStartInfo
            {
                FileName = urlToOpen,
                UseShellExecute = true
            };
            Process.Start(psi);
            return Ok();
        }
        catch (Exception ex)
        {
            // Failures from Process.Start are logged with the URL and answered as a generic 500.
            _logger.LogError(ex, "Failed to open browser for URL: {url}", urlToOpen);
            return StatusCode(500, "An error occurred while trying to open the URL.");
        }
    }
}
