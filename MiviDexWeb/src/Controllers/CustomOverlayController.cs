/*
 * Exposes the HTTP API for custom overlays: listing, registering, updating and deleting them,
 * reporting their runtime state, running their dev servers, moving them in and out as .lboverlay
 * packages, and syncing them with the cloud. Each action looks up the overlay through
 * CustomOverlayManager and answers 404 when the id is unknown. Dev-mode overlays are tied to
 * CustomOverlayDevServerManager: editing their source path or script, or deleting them, stops any
 * running server. Packaging is handed to CustomOverlayPackageService, and cloud work to
 * CustomOverlayCloudSyncService. Errors come back as JSON objects whose error field holds a short
 * code.
 */
using MiviDex.Common;
using MiviDex.Common.Auth.Filters;
using MiviDex.Common.CustomOverlay;
using MiviDex.Common.Style.Set;
using MiviDex.Web.Api.Dto;
using MiviDex.Web.Services;
using MiviDex.Web.Utils;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Controllers;

[ApiController]
[Route("api/customoverlay")]
[ControllerName("CustomOverlay")]
[Produces("application/json")]
[GenerateTypeScriptApi("CustomOverlayApi", "Custom overlay management and hosting")]
public class CustomOverlayController : Controller
{
    /// <summary>
    /// The manager is the store that every action reads first. The dev server manager holds
    /// per-overlay server state and logs, keyed by overlay id.
    /// </summary>
    private readonly CustomOverlayManager _overlayManager;
    private readonly CustomOverlayPackageService _packageService;
    private readonly CustomOverlayDevServerManager _devServerManager;
    private readonly CustomOverlayCloudSyncService _cloudSyncService;
    private readonly ILogger<CustomOverlayController> _logger;

    public CustomOverlayController(
        CustomOverlayManager overlayManager,
        CustomOverlayPackageService packageService,
        CustomOverlayDevServerManager devServerManager,
        CustomOverlayCloudSyncService cloudSyncService,
        ILogger<CustomOverlayController> logger)
    {
        _overlayManager = overlayManager;
        _packageService = packageService;
        _devServerManager = devServerManager;
        _cloudSyncService = cloudSyncService;
        _logger = logger;
    }

    [HttpGet("")]
    [ProducesResponseType(typeof(List<CustomOverlayDescriptor>), 200)]
    public IActionResult GetAll()
    {
        // Every stored overlay is projected to a descriptor. An empty store gives an empty list,
        // not 404.
        var overlays = _overlayManager.GetAll()
            .Select(CustomOverlayDescriptor.FromOverlay)
            .ToList();

        return Ok(overlays);
    }

    [HttpPost("")]
    [ProducesResponseType(typeof(CustomOverlayDescriptor), 201)]
    [ProducesResponseType(400)]
    public IActionResult Register([FromBody] RegisterOverlayRequest req)
    {
        // The checks run in a fixed order and stop at the first failure, so a request missing both
        // name and path reports only name-required.
        if (string.IsNullOrWhiteSpace(req.Name))
        {
            return BadRequest(new { error = "name-required" });
        }

        if (string.IsNullOrWhiteSpace(req.SourcePath))
        {
            return BadRequest(new { error = "source-path-required" });
        }

        // The folder must already exist on this machine at registration time. Later, GetRuntime
        // re-checks it on every call.
        if (!Directory.Exists(req.SourcePath))
        {
            return BadRequest(new { error = "source-path-not-found" });
        }

        if (!TryParsePhase(req.Phase, out var phase))
        {
            return BadRequest(new { error = "invalid-phase" });
        }

        // The request defaults are 1920 by 1080, so leaving the size out passes this check.
        if (!IsValidPreviewSize(req.PreviewWidth, req.PreviewHeight))
        {
            return BadRequest(new { error = "invalid-preview-size" });
        }

        // Overlays registered here point at a user-owned folder, so isManagedPackage is false.
        // Delete therefore never removes that folder.
        var overlay = _overlayManager.Add(
            req.Name,
            req.Mode,
            req.SourcePath,
            req.DevScript,
            req.Description,
            phase,
            req.Version,
            isManagedPackage: false,
            req.PreviewWidth,
            req.PreviewHeight
        );

        // Answers 201 with the descriptor form, not the fuller details returned by Update and
        // GetDetails.
        return StatusCode(201, CustomOverlayDescriptor.FromOverlay(overlay));
    }

    [HttpPut("{id:guid}")]
    [ProducesResponseType(typeof(CustomOverlayDetails), 200)]
    [ProducesResponseType(404)]
    public IActionResult Update(Guid id, [FromBody] UpdateOverlayRequest req)
    {
        var existing = _overlayManager.GetById(id);
        if (existing == null)
        {
            return NotFound();
        }

        // A null field means "leave unchanged". Only a supplied but blank value is rejected; for
        // example, Name "  " fails while a missing Name passes.
        if (req.Name != null && string.IsNullOrWhiteSpace(req.Name))
        {
            return BadRequest(new { error = "name-required" });
        }

        if (req.SourcePath != null && !Directory.Exists(req.SourcePath))
        {
            return BadRequest(new { error = "source-path-not-found" });
        }

        if (req.DevScript != null && string.IsNullOrWhiteSpace(req.DevScript))
        {
            return BadRequest(new { error = "dev-script-required" });
        }

        if (req.Version != null && string.IsNullOrWhiteSpace(req.Version))
        {
            return BadRequest(new { error = "version-required" });
        }

        // A null or blank Phase parses to a null phase without error, so an unknown phase name is
        // the only way to fail here.
        if (!TryParsePhase(req.Phase, out var phase))
        {
            return BadRequest(new { error = "invalid-phase" });
        }

        // The size is checked as it will be after the merge. For example, stored 1920x1080 with
        // only PreviewWidth 200 sent gives 200x1080, which fails because the width is below 320.
        var effectivePreviewWidth = req.PreviewWidth ?? existing.PreviewWidth;
        var effectivePreviewHeight = req.PreviewHeight ?? existing.PreviewHeight;
        if (!IsValidPreviewSize(effectivePreviewWidth, effectivePreviewHeight))
        {
            return BadRequest(new { error = "invalid-preview-size" });
        }

        // These are captured before the update so they can be compared with the values read back
        // afterwards.
        var previousSourcePath = existing.SourcePath;
        var previousDevScript = existing.DevScript;

        // The raw, possibly null preview values are passed on, not the merged ones. The req.Phase
        // != null flag lets the manager tell a blank phase that was sent, which arrives as null,
        // from one that was left out.
        var updated = _overlayManager.Update(
            id,
            req.Name,
            req.Description,
            req.SourcePath,
            req.DevScript,
            phase,
            req.Phase != null,
            req.Version,
            req.PreviewWidth,
            req.PreviewHeight
        );

        if (!updated)
        {
            return NotFound();
        }

        // Update returned true just above, so the overlay is assumed to still exist when read
        // back.
        var overlay = _overlayManager.GetById(id)!;

        // If a dev overlay's source path or script changed, stop any running server so the new
        // settings take effect on next start.
        if (overlay.Mode == CustomOverlayMode.Dev &&
            (previousSourcePath != overlay.SourcePath || previousDevScript != overlay.DevScript))
        {
            _devServerManager.StopServer(id);
        }

        return Ok(CustomOverlayDetails.FromOverlay(overlay));
    }

    [HttpGet("{id:guid}/details")]
    [ProducesResponseType(typeof(CustomOverlayDetails), 200)]
    [ProducesResponseType(404)]
    public IActionResult GetDetails(Guid id)
    {
        var overlay = _overlayManager.GetById(id);
        return overlay == null ? NotFound() : Ok(CustomOverlayDetails.FromOverlay(overlay));
    }

    [HttpGet("runtime")]
    [ProducesResponseType(typeof(CustomOverlayRuntimeCollection), 200)]
    public IActionResult GetRuntime()
    {
        // SourceAvailable is worked out from the disk on each call. Server state is only looked up
        // for Dev-mode overlays; static ones get null.
        var runtimeOverlays = _overlayManager.GetAll()
            .Select(overlay => new CustomOverlayRuntimeDescriptor(
                overlay.Id,
                Directory.Exists(overlay.SourcePath),
                overlay.Mode == CustomOverlayMode.Dev
                    ? _devServerManager.GetState(overlay.Id)
                    : null))
            .ToList();

        return Ok(new CustomOverlayRuntimeCollection(
            CustomOverlayDevServerManager.NodeAvailable == true,
            runtimeOverlays));
    }

    [HttpDelete("{id:guid}")]
    [ProducesResponseType(204)]
    [ProducesResponseType(404)]
    public IActionResult Delete(Guid id)
    {
        var overlay = _overlayManager.GetById(id);
        if (overlay == null)
        {
            return NotFound();
        }

        // Always stop any running dev server first.
        _devServerManager.StopServer(id);

        // Only folders of managed packages are deleted; registered overlays keep their source
        // folder.
        if (overlay.IsManagedPackage && Directory.Exists(overlay.SourcePath))
        {
            try
            {
                Directory.Delete(overlay.SourcePath, recursive: true);
            }
            catch (Exception ex)
            {
                // A failed folder delete is only logged. The overlay is still removed and 204 is
                // returned.
                _logger.LogWarning(ex, "Failed to delete managed folder for overlay {Id}", id);
            }
        }

        _overlayManager.Remove(id);

        return NoContent();
    }

    [HttpGet("{id:guid}/url")]
    [ProducesResponseType(typeof(object), 200)]
    [ProducesResponseType(404)]
    public IActionResult GetUrl(Guid id)
    {
        var overlay = _overlayManager.GetById(id);
        if (overlay == null)
        {
            return NotFound();
        }

        // The address is always on localhost with the app's own port, using the slug as the path
        // segment under /custom/.
        var url = $"http://localhost:{WebAppGlobals.Port}/custom/{overlay.Slug}/";
        return Ok(new { url });
    }

    [HttpPost("{id:guid}/browse")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    public IActionResult Browse(Guid id)
    {
        var overlay = _overlayManager.GetById(id);
        if (overlay == null)
        {
            return NotFound();
        }

        try
        {
            // With shell execute and the open verb, the folder path is handed to the operating
            // system's default handler for it. Nothing is checked beforehand, so a missing folder
            // shows up as the exception below.
            var psi = new System.Diagnostics.ProcessStartInfo
            {
                FileName = overlay.SourcePath,
                UseShellExecute = true,
                Verb = "open"
            };
            System.Diagnostics.Process.Start(psi);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to open file explorer for overlay {Id}", id);
            return StatusCode(500, new { error = "failed-to-open-file-explorer" });
        }

        return Ok();
    }

    [HttpGet("{id:guid}/devserver/status")]
    [ProducesResponseType(typeof(DevServerState), 200)]
    [ProducesResponseType(404)]
    public IActionResult GetDevServerStatus(Guid id)
    {
        var overlay = _overlayManager.GetById(id);
        if (overlay == null)
        {
            return NotFound();
        }

        // Static overlays are not refused here; whatever state the dev server manager holds for
        // the id is returned.
        var state = _devServerManager.GetState(id);
        return Ok(state);
    }

    [HttpPost("{id:guid}/devserver/start")]
    [ProducesResponseType(typeof(DevServerState), 200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    public async Task<IActionResult> StartDevServer(Guid id, CancellationToken cancellationToken)
    {
        var overlay = _overlayManager.GetById(id);
        if (overlay == null)
        {
            return NotFound();
        }

        // Only Dev-mode overlays can run a server. Static ones get 400 before any start is tried.
        if (overlay.Mode != CustomOverlayMode.Dev)
        {
            return BadRequest(new { error = "not-a-dev-overlay" });
        }

        try
        {
            await _devServerManager.StartServerAsync(id, cancellationToken);
        }
        catch (NodeNotFoundException)
        {
            // Only a missing Node runtime is mapped to 400, with install hints. Any other failure
            // from the start call propagates out of the action.
            return BadRequest(new
            {
                error = "node-not-found",
                url = "https://nodejs.org",
                command = "scoop install nodejs"
            });
        }

        // State is read back after the start so the response shows the server as the manager now
        // sees it.
        var state = _devServerManager.GetState(id);
        return Ok(state);
    }

    [HttpPost("{id:guid}/devserver/stop")]
    [ProducesResponseType(204)]
    [ProducesResponseType(404)]
    public IActionResult StopDevServer(Guid id)
    {
        var overlay = _overlayManager.GetById(id);
        if (overlay == null)
        {
            return NotFound();
        }

        // Stopping is called without first checking whether a server is running, and it answers
        // 204 either way.
        _devServerManager.StopServer(id);
        return NoContent();
    }

    [HttpGet("{id:guid}/devserver/logs")]
    [ProducesResponseType(typeof(List<DevServerLogEntry>), 200)]
    [ProducesResponseType(404)]
    public IActionResult GetDevServerLogs(Guid id)
    {
        var overlay = _overlayManager.GetById(id);
        if (overlay == null)
        {
            return NotFound();
        }

        // Logs come straight from the dev server manager for this id, whatever the overlay's mode.
        var logs = _devServerManager.GetLogs(id);
        return Ok(logs);
    }

    #region Export/Import Endpoints

    /// <summary>
    /// Export a static overlay as a .lboverlay package.
    /// </summary>
    [HttpGet("{id:guid}/export")]
    // Only the file answer is a package; with [Produces] the JSON errors below came out as 406.
    [ProducesResponseType(typeof(FileStreamResult), 200, "application/x.bb.lboverlay")]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    public async Task<IActionResult> Export(Guid id, CancellationToken cancellationToken)
    {
        var overlay = _overlayManager.GetById(id);
        if (overlay == null)
        {
            return NotFound();
        }

        // Only Static-mode overlays are packaged; Dev overlays are refused with 400.
        if (overlay.Mode != CustomOverlayMode.Static)
        {
            return BadRequest(new { error = "dev-overlays-not-exportable" });
        }

        var result = await _packageService.ExportAsync(id, cancellationToken);
        // A result flagged as success but without a stream is treated as a failure, and its
        // ErrorMessage is passed through as the error code.
        if (!result.Success || result.Stream == null)
        {
            return BadRequest(new { error = result.ErrorMessage });
        }

        // Spaces become underscores and a UTC timestamp is appended, so "My Overlay" becomes
        // My_Overlay_yyyyMMdd_HHmmss.lboverlay with the current values filled in.
        var fileName = $"{overlay.Name.Replace(" ", "_")}_{DateTime.UtcNow:yyyyMMdd_HHmmss}.lboverlay";
        return File(result.Stream, "application/x.bb.lboverlay", fileName);
    }

    /// <summary>
    /// Import a .lboverlay package.
    /// </summary>
    [HttpPost("import")]
    [ProducesResponseType(typeof(CustomOverlayDescriptor), 201)]
    [ProducesResponseType(400)]
    public async Task<IActionResult> Import(IFormFile file, CancellationToken cancellationToken)
    {
        // A missing upload and a zero-length one are both rejected before the package service sees
        // anything.
        if (file == null || file.Length == 0)
        {
            return BadRequest(new { error = "no-file-uploaded" });
        }

        // The upload stream is disposed when the action ends, after ImportAsync has finished
        // reading it.
        using var stream = file.OpenReadStream();
        var result = await _packageService.ImportAsync(stream, cancellationToken);

        if (!result.Success || result.Overlay == null)
        {
            return BadRequest(new { error = result.ErrorMessage });
        }

        return StatusCode(201, CustomOverlayDescriptor.FromOverlay(result.Overlay));
    }

    #endregion

    #region Cloud Sync Endpoints

    /// <summary>
    /// Get all custom overlays from the cloud.
    /// </summary>
    [HttpGet("cloud")]
    [RequiresBasicTier]
    [ProducesResponseType(typeof(CloudOverlaysResponse), 200)]
    public async Task<IActionResult> ListCloud(CancellationToken cancellationToken)
    {
        // The cloud endpoints are gated by RequiresBasicTier and always answer 200. Success or
        // failure travels inside the returned object.
        var response = await _cloudSyncService.ListCloudOverlaysAsync(cancellationToken);
        return Ok(response);
    }

    /// <summary>
    /// Upload an overlay to the cloud (create or update).
    /// </summary>
    [HttpPost("cloud/{id:guid}/upload")]
    [RequiresBasicTier]
    [ProducesResponseType(typeof(CloudSyncResult), 200)]
    public async Task<IActionResult> UploadToCloud(Guid id, CancellationToken cancellationToken)
    {
        // The id is a local overlay Guid. Download below instead takes the cloud-side id as a
        // plain string.
        var result = await _cloudSyncService.UploadOverlayAsync(id, cancellationToken);
        return Ok(result);
    }

    /// <summary>
    /// Download an overlay from the cloud.
    /// </summary>
    [HttpPost("cloud/{cloudId}/download")]
    [RequiresBasicTier]
    [ProducesResponseType(typeof(CloudSyncResult), 200)]
    public async Task<IActionResult> DownloadFromCloud(string cloudId, CancellationToken cancellationToken)
    {
        var result = await _cloudSyncService.DownloadOverlayAsync(cloudId, cancellationToken);
        return Ok(result);
    }

    /// <summary>
    /// Sync all local overlays to cloud (backup).
    /// </summary>
    [HttpPost("cloud/sync")]
    [RequiresBasicTier]
    [ProducesResponseType(typeof(CloudSyncResult), 200)]
    public async Task<IActionResult> SyncAll(CancellationToken cancellationToken)
    {
        // Pushes local overlays to the cloud in one call; the per-overlay outcome is carried in
        // the result.
        var result = await _cloudSyncService.SyncAllAsync(cancellationToken);
        return Ok(result);
    }

    #endregion

    /// <summary>
    /// Returns false only for a non-blank value that matches no SetPhaseType name. The match
    /// ignores case, so "final" and "FINAL" parse the same, while null or blank returns true with a
    /// null phase.
    /// </summary>
    private static bool TryParsePhase(string? value, out SetPhaseType? phase)
    {
        phase = null;

        if (string.IsNullOrWhiteSpace(value))
        {
            return true;
        }

        if (!Enum.TryParse<SetPhaseType>(value, ignoreCase: true, out var parsed))
        {
            return false;
        }

        phase = parsed;

        return true;
    }

    /// <summary>
    /// The accepted range is 320 to 7680 wide and 180 to 4320 high, bounds included. For example,
    /// 1280x720 passes and 300x720 fails on width.
    /// </summary>
    private static bool IsValidPreviewSize(int width, int height)
    {
        const int minDimension = 320;
        const int maxWidth = 7680;
        const int maxHeight = 4320;

        return width >= minDimension && width <= maxWidth && height >= 180 && height <= maxHeight;
    }

    /// <summary>
    /// Mode has no default and must be sent. Omitted fields fall back to dev script "dev", version
    /// "1.0.0" and a 1920x1080 preview.
    /// </summary>
    public record RegisterOverlayRequest(
        string Name,
        CustomOverlayMode Mode,
        string? SourcePath,
        string? DevScript = "dev",
        string? Description = null,
        string? Phase = null,
        string? Version = "1.0.0",
        int PreviewWidth = 1920,
        int PreviewHeight = 1080);

    /// <summary>
    /// Every field is optional. A null leaves the stored value as it is, and Update merges only the
    /// preview sizes itself before validating.
    /// </summary>
    public record UpdateOverlayRequest(
        string? Name = null,
        string? Description = null,
        string? SourcePath = null,
        string? DevScript = null,
        string? Phase = null,
        string? Version = null,
        int? PreviewWidth = null,
        int? PreviewHeight = null);

    /// <summary>
    /// One entry per stored overlay in GetRuntime. DevServer is null for non-Dev overlays.
    /// </summary>
    public record CustomOverlayRuntimeDescriptor(
        Guid Id,
        bool SourceAvailable,
        DevServerState? DevServer);

    /// <summary>
    /// Pairs the Node availability flag with the per-overlay runtime entries, so a client gets the
    /// whole runtime picture in one call.
    /// </summary>
    public record CustomOverlayRuntimeCollection(
        bool NodeAvailable,
        List<CustomOverlayRuntimeDescriptor> Overlays);
}
