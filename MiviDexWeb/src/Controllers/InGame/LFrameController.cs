/*
 * Serves the web paths of image files in the hosted lframe style folder for the in-game phase.
 * GetIcons uses the active in-game set's subfolder when it exists and otherwise the shared lframe
 * folder. GetRelativePathsInFolder turns each matching file there into a path under the hosted
 * style root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiviDex.Common.Auth.Filters;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Set;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using MiviDex.Web.Utils;

namespace MiviDex.Web.Controllers.InGame;

[ApiController]
[Route("api/lframe")]
[ControllerName("IngameStyle")]
[RequiresFeature(NordeTecIPC.LeagueBroadcast.Commands.Feature.InGame)]
public class LFrameController : Controller
{
    private readonly ActiveSet _activeSet;
    private readonly ILogger<LFrameController> _logger;

    public LFrameController(ActiveSet activeSet, ILogger<LFrameController> logger)
    {
        _activeSet = activeSet;
        _logger = logger;
    }
    
    [HttpGet("icons")]
    public IActionResult GetIcons()
    {
        _logger.LogTrace("Getting LFrame icons for active set {ActiveSet}", _activeSet.ActiveSets[SetPhaseType.InGame]);

        var activeSetName = _activeSet.ActiveSets[SetPhaseType.InGame];
        // With no in-game set selected there is no subfolder to pick, so the request gets a 404.
        if (string.IsNullOrEmpty(activeSetName))
        {
            _logger.LogWarning("No active set configured during LFrame icon retrieval");
            return NotFound();
        }
        
        var lframeFolder = Path.Combine(ConfigUtils.HostedStylePath, "lframe");
        var lframeRelativePath = "/" + ConfigUtils.RelativeHostedStylePath + "/lframe";
        // A missing lframe folder is created so that later requests find it, but this request
        // still returns 404 because the new folder is empty.
        if (!Directory.Exists(lframeFolder))
        {
            Directory.CreateDirectory(lframeFolder);
            _logger.LogWarning("LFrame folder does not exist at path {LFrameFolder}", lframeFolder);
            return NotFound();
        }
        
        var lframeActiveSetFolder = Path.Combine(lframeFolder, activeSetName);
        var lframeActiveSetRelativePath = lframeRelativePath + "/" + activeSetName;
        // Sets without their own subfolder fall back to the images shared in the lframe root.
        if (!Directory.Exists(lframeActiveSetFolder))
        {
            return Ok(GetRelativePathsInFolder(lframeFolder, lframeRelativePath));
        }
        return Ok(GetRelativePathsInFolder(lframeActiveSetFolder, lframeActiveSetRelativePath));
    }
    
    /// <summary>
    /// This is an iterator, so the directory is read only when the result is enumerated. It returns
    /// top-level files with the listed image extensions in any letter case. For example, logo.PNG
    /// in a set named Finals becomes /&lt;hosted style path&gt;/lframe/Finals/logo.PNG.
    /// </summary>
    private static IEnumerable<string> GetRelativePathsInFolder(string folderPath, string relativeFolderPath)
    {
        var files = Directory.GetFiles(folderPath, "*.*", SearchOption.TopDirectoryOnly)
            .Where(file => file.EndsWith(".png", StringComparison.OrdinalIgnoreCase)
                           || file.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase)
                           || file.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase)
                           || file.EndsWith(".gif", StringComparison.OrdinalIgnoreCase)
                           || file.EndsWith(".svg", StringComparison.OrdinalIgnoreCase)
                           || file.EndsWith(".webp", StringComparison.OrdinalIgnoreCase));
        
        foreach (var file in files)
        {
            var relativePath = Path.GetFileName(file);
            var frontendRelativePath = relativeFolderPath + "/" + relativePath;
            yield return frontendRelativePath;
        }
    }
}
