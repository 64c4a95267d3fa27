/*
 * Serves the HTTP endpoints under api/display for uploading a base64-encoded asset, deleting an
 * asset by path and listing recent uploads. An import checks its inputs, trims one leading slash
 * from the path and hands the rest to IAssetManager. An ArgumentException from the asset manager
 * becomes a 400, and any other exception is logged and becomes a 500.
 */
using System;
using System.Threading.Tasks;
using MiviDex.Web.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Controllers;

[ApiController]
[Route("api/display/")]
public class DisplaySettingsController : Controller
{
    /// <summary>
    /// AssetPath and AssetData default to empty, so a missing JSON field fails the check in the
    /// import; OriginalFileName may be null and is passed through as is.
    /// </summary>
    public record AssetImportArgs
    {
        public string AssetPath { get; init; } = "";
        public string AssetData { get; init; } = "";
        public string OriginalFileName { get; init; }
    }

    private readonly ILogger<DisplaySettingsController> _logger;
    private readonly IAssetManager _assetManager;

    public DisplaySettingsController(ILogger<DisplaySettingsController> logger, IAssetManager assetManager)
    {
        _logger = logger;
        _assetManager = assetManager;
    }

    /// <summary>
    /// Both routes reach the same action.
    /// </summary>
    [HttpPut("asset")]
    [HttpPut("asset/import")]
    public async Task<IActionResult> ImportBase64EncodedAsset([FromBody] AssetImportArgs asset)
    {
        if (string.IsNullOrEmpty(asset.AssetData) || string.IsNullOrEmpty(asset.AssetPath))
        {
            return BadRequest("AssetPath and AssetData must be provided");
        }

        var assetPath = asset.AssetPath;
        // Only one leading slash is removed, so "/img/a.png" becomes "img/a.png" but "//img/a.png"
        // becomes "/img/a.png".
        if (assetPath.StartsWith('/'))
        {
            assetPath = assetPath.Substring(1);
        }

        try
        {
            var url = await _assetManager.ImportAssetAsync(asset.AssetData, assetPath, false, asset.OriginalFileName);
            return Ok(url);
        }
        catch (ArgumentException ex)
        {
            // The exception's message is returned to the client as the 400 text.
            return BadRequest(ex.Message);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to import asset.");
            return StatusCode(500, "An error occurred while importing the asset.");
        }
    }

    [HttpDelete("asset")]
    public async Task<IActionResult> DeleteAsset([FromQuery] string assetPath)
    {
        // A false result from the manager is reported as 404; the path is passed through without
        // checks here.
        if (await _assetManager.DeleteAssetAsync(assetPath))
            return Ok();

        return NotFound("Asset not found");
    }

    [HttpGet("assets/recent")]
    public IActionResult GetRecentlyUploadedAssets([FromQuery] int maxCount = 10)
    {
        // maxCount defaults to 10 and is passed on unchanged; the anonymous wrapper makes the JSON
        // {"assets": [...]}.
        var assets = _assetManager.GetRecentAssets(maxCount);
        return Ok(new
        {
            assets
        });
    }
}
