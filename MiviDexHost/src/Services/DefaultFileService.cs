/*
 * Fetches hosted default assets from an S3 bucket into the local style folder, then seeds a demo
 * scene. DownloadDefaultAssets runs the work on a background task and brackets it with start and
 * complete status broadcasts to the web UI. DownloadAllHostedAssets refreshes credentials and
 * lists the bucket. It makes sure the current season has an icon, extracting an embedded image
 * when the file is missing, and downloads in parallel only the keys that have no local file.
 * ImportDemoSceneAsync then imports an embedded scene archive once per DemoSceneVersion and
 * records that in a JSON marker file.
 */
using System.Linq;
using Amazon.S3;
using Amazon.S3.Transfer;
using Amazon.Runtime.SharedInterfaces;
using MiviDex.Common;
using MiviDex.Common.Auth.Services;
using MiviDex.Common.Config;
using MiviDex.Common.Database;
using MiviDex.Common.Utils;
using MiviDex.Web.Websocket;
using MiviDex.Web.Websocket.Messages.UI;
using NordeTecIPC.LeagueBroadcast.Commands;
using Farsight;
using Farsight.Auth;
using Farsight.BBObject;
using Microsoft.Extensions.Logging;

namespace MiviDex.Host.Services;

public class DefaultFileService
{
    private readonly ILogger<DefaultFileService> _logger;
    private readonly IAmazonS3 _s3Client;
    private readonly WebUISocketServer _webUISocketServer;
    private readonly SeasonDatabase _seasonDb;
    private readonly ICredentialsValidationService _credentialsValidationService;
    private readonly SceneManager _sceneManager;
    private readonly IFeatureProvider _featureProvider;

    public const string BUCKET_NAME = "leaguebroadcast-assets";

    // Bumping this version re-seeds the Demo Scene on already-deployed machines
    // without clobbering the listener's local modifications of the original seed.
    private const string DemoSceneName = "Scene Demo";
    private const string DemoSceneResourceName = "MiviDex.Interface.Assets.Scenes.SceneDemo.zip";
    /// <summary>
    /// Compared against the marker's stored Version using &gt;=, so the import runs again only when
    /// this value exceeds the stored one.
    /// </summary>
    private const int DemoSceneVersion = 1;
    private const string DemoSceneMarkerFile = ".demoscene.json";

    public DefaultFileService(ILogger<DefaultFileService> logger, IAmazonS3 s3Client, WebUISocketServer webUISocketServer, SeasonDatabase seasonDb, ICredentialsValidationService credentialsValidationService, SceneManager sceneManager, IFeatureProvider featureProvider)
    {
        _logger = logger;
        _s3Client = s3Client;
        _webUISocketServer = webUISocketServer;
        _seasonDb = seasonDb;
        _credentialsValidationService = credentialsValidationService;
        _sceneManager = sceneManager;
        _featureProvider = featureProvider;
    }

    public Task DownloadDefaultAssets(CancellationToken cancellationToken)
    {
        // If any step throws, the complete status is never broadcast, and the exception surfaces
        // through the returned task.
        return Task.Run(async () =>
        {
            await _webUISocketServer.BroadcastAsync(new ApplicationLifetimeMessage("appstatus.resources.hosted.start"));
            await DownloadAllHostedAssets(cancellationToken);
            await _webUISocketServer.BroadcastAsync(new ApplicationLifetimeMessage("appstatus.resources.hosted.complete"));
        }, cancellationToken);
    }

    private async Task DownloadAllHostedAssets(CancellationToken cancellationToken)
    {
        // Validate and refresh credentials before S3 asset downloads
        await _credentialsValidationService.ValidateAndRefreshAsync(cancellationToken);

        _logger.LogDebug("Downloading default ingame assets from S3 bucket {BucketName}", BUCKET_NAME);

        var filesToFetch = await _s3Client.GetAllObjectKeysAsync(BUCKET_NAME, "", null);

        if (filesToFetch == null || filesToFetch.Count < 1)
        {
            _logger.LogWarning("No default ingame assets found in S3 bucket {BucketName}", BUCKET_NAME);
            return;
        }

        _logger.LogDebug("Found {Count} default ingame assets in S3 bucket {BucketName}", filesToFetch.Count, BUCKET_NAME);

        var newFilesToFetch = new List<string>();
        // Keys ending in '/' name only a folder prefix, so they are dropped; each remaining key is
        // one file.
        newFilesToFetch.AddRange(filesToFetch.Where(k => !k.EndsWith('/')));
        filesToFetch = newFilesToFetch;

        var tasks = new List<Task>();
        var season = await _seasonDb.GetCurrentSeasonAsync();
        // Without an IconUri the icon lives at a per-season path under the hosted data folder.
        // That relative form is what gets stored back on the season.
        var relativeDefaultIconPath = season.IconUri ?? $"{ConfigUtils.RelativeHostedData}/season/{season.SeasonId}/mainIcon.png";
        var defaultIconPath = ConfigUtils.RelativeToAbsolutePath(relativeDefaultIconPath);
        
        // Ensure the directory exists
        var directory = Path.GetDirectoryName(defaultIconPath);
        if (directory != null)
        {
            Directory.CreateDirectory(directory);
        }
        
        // IconUri is saved regardless of whether extraction succeeded, because
        // ExtractEmbeddedResourceIcon logs its errors instead of throwing.
        if (string.IsNullOrEmpty(defaultIconPath) || !File.Exists(defaultIconPath))
        {
            _logger.LogInformation("Downloading default season icon for season {SeasonId}", season.SeasonId);
            // Extract embedded resource icon
            await ExtractEmbeddedResourceIcon(defaultIconPath);
            
            season.IconUri = relativeDefaultIconPath;
            await _seasonDb.UpdateSeasonAsync(season);
        }

        foreach (var asset in filesToFetch)
        {
            // Each key is treated as a relative path under the hosted style folder. A file that
            // already exists is never downloaded again.
            var fileLocation = Path.Combine(ConfigUtils.HostedStylePath, asset);
            if (!File.Exists(fileLocation))
            {
                _logger.LogInformation("Downloading default ingame asset {@Asset}", asset);
                Directory.CreateDirectory(Path.GetDirectoryName(fileLocation)!);
                // Downloads start at once and run concurrently. Task.WhenAll waits for all of
                // them, then rethrows the first failure.
                tasks.Add(DownloadFromS3(asset, fileLocation, cancellationToken));
            }
        }

        if (tasks.Count > 0)
        {
            await Task.WhenAll(tasks);
        }

        _logger.LogInformation("Default ingame assets downloaded");

        // Runs only after every download has completed.
        await ImportDemoSceneAsync();
    }

    private static string DemoSceneMarkerPath =>
        Path.Combine(ConfigUtils.SceneLibraryPath, "Scenes", DemoSceneMarkerFile);

    private async Task ImportDemoSceneAsync()
    {
        if (!_featureProvider.HasFeature(Feature.EnterpriseTier))
        {
            _logger.LogDebug("Skipping demo scene import — EnterpriseTier not active");
            return;
        }

        // A missing, older or unreadable marker falls through to the checks below.
        if (IsDemoSceneMarkerCurrent())
        {
            _logger.LogDebug("Demo scene already seeded (marker v{Version}); skipping import", DemoSceneVersion);
            return;
        }

        // An existing scene with the demo name is left untouched and only the marker is written,
        // so later runs skip straight past this.
        if (_sceneManager.SceneExists(DemoSceneName))
        {
            // User already has a scene with this name.
            _logger.LogDebug("Demo scene '{SceneName}' already exists, recording marker without re-import", DemoSceneName);
            WriteDemoSceneMarker();
            return;
        }

        try
        {
            // Looks for the resource in the loaded MiviDex.Interface assembly, and otherwise in
            // this assembly.
            var embeddedAssembly = AppDomain.CurrentDomain.GetAssemblies()
                                       .FirstOrDefault(a => a.GetName().Name == "MiviDex.Interface")
                                  ?? System.Reflection.Assembly.GetExecutingAssembly();
            // A null stream means the resource is absent; no marker is written, so the import is
            // tried again on the next run.
            using var resourceStream = embeddedAssembly.GetManifestResourceStream(DemoSceneResourceName);

            if (resourceStream == null)
            {
                _logger.LogWarning("Could not find embedded demo scene resource {ResourceName}", DemoSceneResourceName);
                return;
            }

            // The GUID prefix keeps temp archives from colliding. The finally block deletes the
            // file whether or not the import succeeded.
            var tempPath = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}_SceneDemo.zip");

            try
            {
                // The inner using closes the temp file before ImportSceneAsync reads it.
                using (var fs = new FileStream(tempPath, FileMode.Create, FileAccess.Write))
                {
                    await resourceStream.CopyToAsync(fs);
                }

                _logger.LogInformation("Importing demo scene '{SceneName}'", DemoSceneName);
                var scene = await _sceneManager.ImportSceneAsync(tempPath, DemoSceneName);

                // The marker is written only after a non-null scene has been activated and saved.
                // A null result leaves no marker, so the next run retries.
                if (scene != null)
                {
                    scene.IsActive = true;
                    await scene.SaveAsync();
                    WriteDemoSceneMarker();
                    _logger.LogInformation("Successfully imported demo scene '{SceneName}'", DemoSceneName);
                }
                else
                {
                    _logger.LogWarning("Failed to import demo scene '{SceneName}'", DemoSceneName);
                }
            }
            finally
            {
                if (File.Exists(tempPath))
                {
                    File.Delete(tempPath);
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error importing demo scene");
        }
    }

    private bool IsDemoSceneMarkerCurrent()
    {
        try
        {
            var markerPath = DemoSceneMarkerPath;
            if (!File.Exists(markerPath))
                return false;

            var json = File.ReadAllText(markerPath);
            var marker = System.Text.Json.JsonSerializer.Deserialize<DemoSceneMarker>(json);
            // A stored version below DemoSceneVersion counts as stale, and so does any read or
            // JSON error.
            return marker != null && marker.Version >= DemoSceneVersion;
        }
        catch
        {
            return false;
        }
    }

    private void WriteDemoSceneMarker()
    {
        try
        {
            var markerPath = DemoSceneMarkerPath;
            Directory.CreateDirectory(Path.GetDirectoryName(markerPath)!);
            // Writes the current constant, e.g. {"Version":1}. A failure is only logged; on a
            // later run the existing scene is detected and the marker write is retried.
            var json = System.Text.Json.JsonSerializer.Serialize(new DemoSceneMarker { Version = DemoSceneVersion });
            File.WriteAllText(markerPath, json);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to write demo scene marker");
        }
    }

    private sealed class DemoSceneMarker
    {
        public int Version { get; set; }
    }

    private async Task ExtractEmbeddedResourceIcon(string destinationPath)
    {
        try
        {
            // Unlike the demo scene lookup, only the executing assembly is searched for this
            // resource.
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            var resourceName = "MiviDex.Interface.Assets.Images.nordetec.png";
            
            using var resourceStream = assembly.GetManifestResourceStream(resourceName);
            if (resourceStream == null)
            {
                _logger.LogWarning("Could not find embedded resource {ResourceName}", resourceName);
                return;
            }
            
            _logger.LogInformation("Extracting embedded resource icon to {DestinationPath}", destinationPath);
            
            // FileMode.Create overwrites any existing file. The caller has already created the
            // parent directory.
            using var fileStream = new FileStream(destinationPath, FileMode.Create, FileAccess.Write);
            await resourceStream.CopyToAsync(fileStream);
            
            _logger.LogInformation("Successfully extracted embedded resource icon");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to extract embedded resource icon to {DestinationPath}", destinationPath);
        }
    }

    private async Task DownloadFromS3(string assetKey, string fileLocation, CancellationToken cancellationToken)
    {
        // Validate and refresh credentials before each S3 download operation
        await _credentialsValidationService.ValidateAndRefreshAsync(cancellationToken);

        await _s3Client.DownloadToFilePathAsync(BUCKET_NAME, assetKey, fileLocation, null, cancellationToken);
    }
}
