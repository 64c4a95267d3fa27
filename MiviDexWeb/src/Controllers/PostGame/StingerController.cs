/*
 * Lists the stinger videos for the active postgame set as site-relative URL paths. GetStingers
 * resolves the active set, makes sure the shared stingers folder exists, and picks the set's own
 * subfolder if present or else the shared folder. GetVideoPathsInFolder then turns the matching
 * files into paths under the hosted style URL.
 */
using MiviDex.Common.Auth.Filters;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Set;
using MiviDex.Web.Utils;

using NordeTecIPC.LeagueBroadcast.Commands;

using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Web.Controllers.PostGame
{
    [ApiController]
    [Route("api/postgame/stingers")]
    [ControllerName("PostgameStyle")]
    [RequiresFeature(Feature.Stingers)]
    public class StingerController : Controller
    {
        private readonly ActiveSet _activeSet;
        private readonly ILogger<StingerController> _logger;

        public StingerController(ActiveSet activeSet, ILogger<StingerController> logger)
        {
            _activeSet = activeSet;
            _logger = logger;
        }

        [HttpGet]
        public IActionResult GetStingers()
        {
            _logger.LogTrace("Getting stingers for active set {ActiveSet}", _activeSet.ActiveSets[SetPhaseType.PostGame]);
            // An empty or missing set name yields 404 rather than an empty list, so a client can
            // tell "no set configured" apart from "no videos".
            string? activeSet = _activeSet.ActiveSets[SetPhaseType.PostGame];

            if (string.IsNullOrEmpty(activeSet))
            {
                _logger.LogWarning("No active postgame set configured during stinger retrieval");
                return NotFound();
            }

            string stingerFolder = Path.Combine(ConfigUtils.HostedStylePath, "stingers");
            // Built with forward slashes instead of Path.Combine because it is a URL path, not a
            // file system path.
            string relativeStingerFolder = "/" + ConfigUtils.RelativeHostedStylePath + "/stingers";

            if (!Directory.Exists(stingerFolder))
            {
                // Creates the folder on the first request and answers with an empty array, not
                // 404.
                Directory.CreateDirectory(stingerFolder);
                _logger.LogWarning("Stinger folder does not exist at path {StingerFolder}, created it", stingerFolder);
                return Ok(Array.Empty<string>());
            }

            string folderPathSet = Path.Combine(stingerFolder, activeSet);
            string relativeFolderPathSet = relativeStingerFolder + "/" + activeSet;

            // We give preference to the specific set's stingers folder.
            if (!Directory.Exists(folderPathSet))
            {
                // In this fallback only files directly in the shared folder are listed, because
                // the search is top-level only.
                return Ok(GetVideoPathsInFolder(stingerFolder, relativeStingerFolder));
            }

            return Ok(GetVideoPathsInFolder(folderPathSet, relativeFolderPathSet));
        }

        /// <summary>
        /// This is an iterator, so the directory is read when the result is enumerated during
        /// response serialization, not when GetStingers returns. Extensions are matched
        /// case-insensitively. For example, active set Finals with stingers/Finals/intro.MP4 gives
        /// /&lt;RelativeHostedStylePath&gt;/stingers/Finals/intro.MP4.
        /// </summary>
        private static IEnumerable<string> GetVideoPathsInFolder(string folderPath, string relativeFolderPath)
        {
            IEnumerable<string> videoPathsInFolder = Directory.GetFiles(folderPath, "*.*", SearchOption.TopDirectoryOnly)
                .Where(file => file.EndsWith(".webm", StringComparison.OrdinalIgnoreCase)
                    || file.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase)
                    || file.EndsWith(".ogg", StringComparison.OrdinalIgnoreCase)
                    || file.EndsWith(".mov", StringComparison.OrdinalIgnoreCase));

            foreach (string videoPath in videoPathsInFolder)
            {
                string fileName = Path.GetFileName(videoPath);
                // Only the file name is kept, so the disk location never appears in the response.
                string relativeVideoPath = relativeFolderPath + "/" + fileName;

                yield return relativeVideoPath;
            }
        }
    }
}
