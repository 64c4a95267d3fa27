/*
 * Serves the cloud style set REST API: each action checks its route or query input, looks up local
 * sets through StyleSetManager where needed, then delegates the cloud work to
 * StyleCloudSyncService. Service results that carry a Success flag become 200 when it is true and
 * 400 when it is false, with the result object as the body in both cases. Null returns from the
 * service are turned into 401 for the listing and 404 for metadata lookups. Download reads cloud
 * metadata before the overwrite check. Push runs a change check before uploading whenever a cloud
 * ID is given.
 */
using MiviDex.Common.Auth.Filters;
using MiviDex.Common.Style.Set;
using MiviDex.Web.Api.Dto;
using MiviDex.Web.Services;
using NordeTecIPC.LeagueBroadcast.Commands;
using MiviDex.Web.Utils;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Controllers;

/// <summary>
/// REST API controller for cloud style set operations.
/// </summary>
[ApiController]
[Route("api/style/cloud")]
[ControllerName("StyleCloudSync")]
[Produces("application/json")]
[RequiresFeature(Feature.Utility)]
public class StyleCloudSyncController(
    StyleCloudSyncService cloudSyncService,
    StyleSetManager styleSetManager,
    ILogger<StyleCloudSyncController> logger) : Controller
{
    /// <summary>
    /// The fields hold the primary-constructor parameters; the controller keeps no other state
    /// between requests.
    /// </summary>
    private readonly StyleCloudSyncService _cloudSyncService = cloudSyncService;
    private readonly StyleSetManager _styleSetManager = styleSetManager;
    private readonly ILogger<StyleCloudSyncController> _logger = logger;

    /// <summary>
    /// Lists all style sets stored in the cloud.
    /// </summary>
    [HttpGet("list")]
    [ProducesResponseType<CloudStyleSetsResponse>(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(StatusCodes.Status403Forbidden)]
    public async Task<IActionResult> GetCloudStyleSets(
        CancellationToken cancellationToken)
    {
        // A null response is reported as a failed cloud login (401); the code gives null no other
        // meaning here.
        var response = await _cloudSyncService.GetCloudStyleSetsAsync(cancellationToken);
        if (response == null)
        {
            return Unauthorized("Failed to authenticate with cloud service.");
        }

        // Determine which cloud style sets are synced locally
        foreach (var cloudStyle in response.StyleSets)
        {
            // Phase arrives as a friendly string. Entries whose phase does not parse are skipped,
            // so their IsSyncedLocally keeps whatever value the service set.
            if (SetPhaseTypeExtensions.TryFromFriendlyString(cloudStyle.Phase, out var setPhase))
            {
                // A cloud set counts as synced when a local set with the same phase and name
                // exists; content and cloud ID are not compared.
                cloudStyle.IsSyncedLocally = _styleSetManager.GetStyleSet(setPhase, cloudStyle.Name) is not null;
            }
        }

        return Ok(response);
    }

    /// <summary>
    /// Gets metadata for a specific cloud style set.
    /// </summary>
    [HttpGet("metadata/{cloudId}")]
    [ProducesResponseType<CloudStyleSetMetadata>(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    public async Task<IActionResult> GetCloudStyleSetMetadata(
        string cloudId,
        CancellationToken cancellationToken)
    {
        // Unlike the write actions, the read actions answer bad input with a plain string rather
        // than a CloudSyncResult.
        if (string.IsNullOrWhiteSpace(cloudId))
        {
            return BadRequest("Cloud ID cannot be empty.");
        }

        var metadata = await _cloudSyncService.GetCloudStyleSetMetadataAsync(cloudId, cancellationToken);
        if (metadata == null)
        {
            return NotFound($"Cloud style set with ID '{cloudId}' not found.");
        }

        return Ok(metadata);
    }

    /// <summary>
    /// Uploads a local style set to the cloud.
    /// </summary>
    [HttpPost("upload/{phase}/{name}")]
    [ProducesResponseType<CloudSyncResult>(StatusCodes.Status200OK)]
    [ProducesResponseType<CloudSyncResult>(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    public async Task<IActionResult> UploadStyleSet(
        SetPhaseType phase,
        string name,
        CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return BadRequest(CloudSyncResult.Failed("Style set name cannot be empty.", false));
        }

        // The loaded set is used only as an existence check, so an unknown local set gives 404
        // before any cloud call. The service receives just the phase and name.
        var localStyleSet = _styleSetManager.GetStyleSet(phase, name);
        if (localStyleSet == null)
        {
            return NotFound($"Local style set '{name}' not found for phase {phase.ToFriendlyString()}.");
        }

        _logger.LogInformation("Uploading style set {Name} for phase {Phase} to cloud", name, phase);
        // Passing the token by name leaves the cloud ID argument, which PushChanges supplies, at
        // its default.
        var result = await _cloudSyncService.UploadStyleSetAsync(phase, name, cancellationToken: cancellationToken);

        return result.Success ? Ok(result) : BadRequest(result);
    }

    /// <summary>
    /// Downloads a style set from the cloud.
    /// </summary>
    [HttpPost("download/{cloudId}")]
    [ProducesResponseType<CloudSyncResult>(StatusCodes.Status200OK)]
    [ProducesResponseType<CloudSyncResult>(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status409Conflict)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    public async Task<IActionResult> DownloadStyleSet(
        string cloudId,
        [FromQuery] bool overwriteExisting = false,
        CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(cloudId))
        {
            return BadRequest(CloudSyncResult.Failed("Cloud ID cannot be empty.", false));
        }

        // First check if the style set exists
        var metadata = await _cloudSyncService.GetCloudStyleSetMetadataAsync(cloudId, cancellationToken);
        // The metadata fetch turns an unknown ID into 404. It also supplies the phase and name
        // that the conflict check below needs.
        if (metadata == null)
        {
            return NotFound($"Cloud style set with ID '{cloudId}' not found.");
        }

        // Check if we would overwrite an existing local style set
        if (!overwriteExisting && SetPhaseTypeExtensions.TryFromFriendlyString(metadata.Phase, out var setPhase))
        {
            // The check runs only when overwriteExisting is false and the metadata phase parses.
            // For example, overwriteExisting=false with a matching local set returns 409. An
            // unparseable phase skips the check, and the download goes ahead.
            var localStyleSet = _styleSetManager.GetStyleSet(setPhase, metadata.Name);
            if (localStyleSet != null)
            {
                return Conflict(CloudSyncResult.Failed(
                    $"Local style set '{metadata.Name}' already exists. Set overwriteExisting=true to replace it."));
            }
        }

        _logger.LogInformation("Downloading style set {CloudId} ({Name}) from cloud", cloudId, metadata.Name);
        // overwriteExisting is forwarded so the service can apply the same choice when it writes
        // the set.
        var result = await _cloudSyncService.DownloadStyleSetAsync(cloudId, overwriteExisting, cancellationToken);

        return result.Success ? Ok(result) : BadRequest(result);
    }

    /// <summary>
    /// Deletes a style set from the cloud.
    /// </summary>
    [HttpDelete("{cloudId}")]
    [ProducesResponseType<CloudSyncResult>(StatusCodes.Status200OK)]
    [ProducesResponseType<CloudSyncResult>(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    public async Task<IActionResult> DeleteCloudStyleSet(
        string cloudId,
        CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(cloudId))
        {
            return BadRequest(CloudSyncResult.Failed("Cloud ID cannot be empty.", false));
        }

        _logger.LogInformation("Deleting style set {CloudId} from cloud", cloudId);
        // No existence check precedes the delete, so an unknown ID comes back as whatever the
        // service result says, mapped to 400 rather than 404.
        var result = await _cloudSyncService.DeleteCloudStyleSetAsync(cloudId, cancellationToken);

        return result.Success ? Ok(result) : BadRequest(result);
    }

    /// <summary>
    /// Checks whether a local style set differs from its cloud counterpart.
    /// </summary>
    [HttpGet("changes/{phase}/{name}/{cloudId}")]
    [ProducesResponseType<ChangeDetectionResponse>(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    public async Task<IActionResult> CheckForChanges(
        SetPhaseType phase,
        string name,
        string cloudId,
        CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return BadRequest("Style set name cannot be empty.");
        }

        if (string.IsNullOrWhiteSpace(cloudId))
        {
            return BadRequest("Cloud ID cannot be empty.");
        }

        // A missing local set gives 404 before the cloud is contacted, so hashes are compared only
        // for sets that exist locally.
        var localStyleSet = _styleSetManager.GetStyleSet(phase, name);
        if (localStyleSet == null)
        {
            return NotFound($"Local style set '{name}' not found for phase {phase.ToFriendlyString()}.");
        }

        var result = await _cloudSyncService.CheckForChangesAsync(phase, name, cloudId, cancellationToken);
        // A null HasChanges means the comparison could not be made. It is logged but still
        // returned as 200, so callers must check for null rather than treat it as false.
        if (result.HasChanges == null)
        {
            _logger.LogWarning("Could not determine changes for style set {Name}: {Reason}",
                name, result.ErrorMessage);
        }

        // The service result is copied field by field into the public response type, including any
        // ErrorMessage.
        return Ok(new ChangeDetectionResponse
        {
            HasChanges = result.HasChanges,
            LocalHash = result.LocalHash,
            CloudHash = result.CloudHash,
            ErrorMessage = result.ErrorMessage
        });
    }

    /// <summary>
    /// Performs a cloud sync operation for all configured style sets.
    /// </summary>
    [HttpPost("sync")]
    [ProducesResponseType<CloudSyncResult>(StatusCodes.Status200OK)]
    [ProducesResponseType<CloudSyncResult>(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    public async Task<IActionResult> SyncAll(
        [FromBody] CloudSyncConfig config,
        CancellationToken cancellationToken)
    {
        // The count comes from the request body, and the launch-time sync routine is reused for
        // this manual run.
        _logger.LogInformation("Starting manual sync for {Count} configured style sets", config.SyncedStyleSets.Count);
        var result = await _cloudSyncService.SyncAllOnLaunchAsync(config, cancellationToken);

        return result.Success ? Ok(result) : BadRequest(result);
    }

    /// <summary>
    /// Pushes changes for a specific style set to the cloud.
    /// </summary>
    [HttpPost("push/{phase}/{name}")]
    [ProducesResponseType<CloudSyncResult>(StatusCodes.Status200OK)]
    [ProducesResponseType<CloudSyncResult>(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    public async Task<IActionResult> PushChanges(
        SetPhaseType phase,
        string name,
        [FromQuery] string? cloudId,
        CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return BadRequest(CloudSyncResult.Failed("Style set name cannot be empty.", false));
        }

        // Check if local style set exists
        var localStyleSet = _styleSetManager.GetStyleSet(phase, name);
        if (localStyleSet == null)
        {
            return NotFound($"Local style set '{name}' not found for phase {phase.ToFriendlyString()}.");
        }

        // Refuse to push when we have a cloud counterpart and it already matches the local set.
        if (!string.IsNullOrWhiteSpace(cloudId))
        {
            // Three outcomes follow from the check: null stops with 400, false ends with a
            // successful no-op, and true falls through to the upload. Without a cloud ID no check
            // is made, and the set is always uploaded.
            var changeCheck = await _cloudSyncService.CheckForChangesAsync(phase, name, cloudId, cancellationToken);
            if (changeCheck.HasChanges == null)
            {
                _logger.LogWarning("Could not determine changes for style set {Name}: {Reason}",
                    name, changeCheck.ErrorMessage);
                return BadRequest(CloudSyncResult.Failed(
                    $"Could not push '{name}': {changeCheck.ErrorMessage}"));
            }

            if (changeCheck.HasChanges == false)
            {
                _logger.LogInformation("No changes detected for style set {Name}, skipping push", name);
                // A push with nothing to change is reported as success, with the reason in the
                // message list, so clients need not treat it as an error.
                return Ok(CloudSyncResult.Successful(null, 0, new List<string> { "No changes detected, nothing to push." }, null));
            }
        }

        // Upload the latest version to cloud
        _logger.LogInformation("Pushing changes for style set {Name} to cloud", name);
        // cloudId, which may be null, is passed on so the service gets the same target that was
        // checked for changes.
        var result = await _cloudSyncService.UploadStyleSetAsync(phase, name, cloudId, cancellationToken);

        return result.Success ? Ok(result) : BadRequest(result);
    }

    /// <summary>
    /// Pulls the latest version of a style set from the cloud.
    /// </summary>
    [HttpPost("pull/{cloudId}")]
    [ProducesResponseType<CloudSyncResult>(StatusCodes.Status200OK)]
    [ProducesResponseType<CloudSyncResult>(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    public async Task<IActionResult> PullChanges(
        string cloudId,
        CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(cloudId))
        {
            return BadRequest(CloudSyncResult.Failed("Cloud ID cannot be empty.", false));
        }

        _logger.LogInformation("Pulling latest version of style set {CloudId} from cloud", cloudId);
        // Pull always overwrites and skips the metadata and conflict checks that DownloadStyleSet
        // makes. An unknown ID therefore surfaces as a 400 from the service result rather than a
        // 404.
        var result = await _cloudSyncService.DownloadStyleSetAsync(cloudId, overwriteExisting: true, cancellationToken);

        return result.Success ? Ok(result) : BadRequest(result);
    }
}
