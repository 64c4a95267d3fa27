/*
 * Serves the HTTP endpoints under api/database/cloud for checking the cloud copies of the local
 * database, uploading a new copy, restoring or deleting a copy, and changing sync preferences. The
 * controller keeps no state of its own. Instead it reads and writes the injected CloudDbConfig,
 * which holds the preferences, the cached cloud version count and the last backup hash and time.
 * Listing goes through DbCloudSyncService.ListAsync, and both the status and versions actions
 * refresh the cached count from it. A backup is handed to the auto-backup service with force set.
 * A restore downloads to a temporary file, passes that file to the refresh service, records the
 * restored version as the latest backup and then deletes the file.
 */
using System;
using System.IO;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using MiviDex.Common.Auth.Filters;
using MiviDex.Common.Config;
using MiviDex.Common.Database;
using MiviDex.Web.Api.Dto;
using MiviDex.Web.Config;
using MiviDex.Web.Services;
using MiviDex.Web.Utils;
using Farsight.Auth;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Controllers;

/// <summary>
/// The class-level RequiresFeature filter applies to every action below, not only to selected ones.
/// </summary>
[ApiController]
[Route("api/database/cloud")]
[ControllerName("DbCloudSync")]
[Produces("application/json")]
[RequiresFeature(NordeTecIPC.LeagueBroadcast.Commands.Feature.CloudDatabase)]
public class DbCloudSyncController : Controller
{
    private readonly DbCloudSyncService _cloudSyncService;
    private readonly CloudDbAutoBackupService _autoBackupService;
    private readonly DatabaseRefreshService _databaseRefreshService;
    /// <summary>
    /// Config shared by several actions; writes here change what later status calls and the
    /// auto-backup service's inputs report.
    /// </summary>
    private readonly CloudDbConfig _config;
    private readonly IFeatureProvider _featureProvider;
    private readonly ILogger<DbCloudSyncController> _logger;

    public DbCloudSyncController(
        DbCloudSyncService cloudSyncService,
        CloudDbAutoBackupService autoBackupService,
        DatabaseRefreshService databaseRefreshService,
        CloudDbConfig config,
        IFeatureProvider featureProvider,
        ILogger<DbCloudSyncController> logger)
    {
        _cloudSyncService = cloudSyncService;
        _autoBackupService = autoBackupService;
        _databaseRefreshService = databaseRefreshService;
        _config = config;
        _featureProvider = featureProvider;
        _logger = logger;
    }

    /// <summary>
    /// Gets the cloud database sync status: feature availability, preferences, last-sync info,
    /// and quota usage.
    /// </summary>
    [HttpGet("status")]
    [ProducesResponseType(typeof(DbCloudStatusResponse), 200)]
    [ProducesResponseType(403)]
    public async Task<IActionResult> GetStatus(CancellationToken cancellationToken)
    {
        // Feature availability is reported from the provider directly, independent of whether the
        // cloud listing below succeeds.
        var hasFeature = _featureProvider.HasFeature(NordeTecIPC.LeagueBroadcast.Commands.Feature.CloudDatabase);

        // Quota from the live cloud listing (best-effort; null if unreachable/not logged in).
        var cloud = await _cloudSyncService.ListAsync(cancellationToken);
        // When the listing is null the cached KnownVersionCount is left as is, so the response can
        // still show the last count seen.
        if (cloud != null)
        {
            // Keep the known version count fresh for the UI.
            _config.KnownVersionCount = cloud.Databases.Count;
        }

        // The time is stored as raw ticks and rebuilt as UTC, so a value written from
        // DateTime.UtcNow.Ticks in Restore comes back as the same instant; no stored ticks gives
        // null.
        var lastBackupAt = _config.LastBackupAtTicks is { } ticks ? new DateTime(ticks, DateTimeKind.Utc) : (DateTime?)null;

        return Ok(new DbCloudStatusResponse
        {
            HasFeature = hasFeature,
            SyncOnLaunch = _config.SyncOnLaunch,
            AutoBackup = _config.AutoBackup,
            LastBackupAt = lastBackupAt,
            HasLocalChanges = _autoBackupService.HasLocalChanges,
            CloudVersionCount = cloud?.Databases.Count ?? _config.KnownVersionCount,
            CloudBytesUsed = cloud?.TotalStorageUsed ?? 0,
            MaxBytes = cloud?.MaxTotalStorage ?? 0,
            MaxVersions = cloud?.MaxDatabases ?? 0,
            CloudReachable = cloud != null
        });
    }

    /// <summary>
    /// Lists every uploaded database version in the cloud (newest first), with storage/version limits.
    /// </summary>
    [HttpGet("versions")]
    [ProducesResponseType(typeof(DbCloudVersionsResponse), 200)]
    [ProducesResponseType(401)]
    [ProducesResponseType(403)]
    public async Task<IActionResult> GetVersions(CancellationToken cancellationToken)
    {
        var cloud = await _cloudSyncService.ListAsync(cancellationToken);
        // Unlike GetStatus, a null listing here is not tolerated and is answered with 401.
        if (cloud == null)
        {
            return Unauthorized("Failed to authenticate with cloud service.");
        }

        // Caching the count lets a later GetStatus report it even if the cloud is then
        // unreachable.
        _config.KnownVersionCount = cloud.Databases.Count;

        return Ok(new DbCloudVersionsResponse
        {
            Versions = cloud.Databases,
            TotalStorageUsed = cloud.TotalStorageUsed,
            MaxStorageAllowed = cloud.MaxTotalStorage,
            MaxVersions = cloud.MaxDatabases
        });
    }

    /// <summary>
    /// Checkpoints and snapshots the local database, then uploads it as a new cloud version.
    /// </summary>
    [HttpPost("backup")]
    [ProducesResponseType(typeof(DbCloudSyncResult), 200)]
    [ProducesResponseType(typeof(DbCloudSyncResult), 400)]
    [ProducesResponseType(401)]
    [ProducesResponseType(403)]
    public async Task<IActionResult> Backup([FromBody] DbBackupRequest? request, CancellationToken cancellationToken)
    {
        _logger.LogInformation("Creating cloud database backup");

        // A manual backup always runs, even if AutoBackup is disabled.
        var result = await _autoBackupService.BackupNowAsync(request?.Name, force: true, cancellationToken);

        // A failed result is sent as the 400 body, so the client still gets the service's message.
        if (!result.Success)
        {
            return BadRequest(result);
        }

        return Ok(result);
    }

    /// <summary>
    /// Downloads a cloud database version and applies it as the new active local database.
    /// </summary>
    [HttpPost("restore/{id}")]
    [ProducesResponseType(typeof(DbCloudSyncResult), 200)]
    [ProducesResponseType(typeof(DbCloudSyncResult), 400)]
    [ProducesResponseType(401)]
    [ProducesResponseType(403)]
    public async Task<IActionResult> Restore(string id, CancellationToken cancellationToken)
    {
        // An empty or whitespace id is rejected before any download is attempted.
        if (string.IsNullOrWhiteSpace(id))
        {
            return BadRequest(DbCloudSyncResult.Failed("Database ID cannot be empty."));
        }

        _logger.LogInformation("Restoring database from cloud version {Id}", id);

        // A random file name in the temp directory keeps concurrent restores from sharing a
        // download target.
        var tempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".lbdb");
        try
        {
            var downloadResult = await _cloudSyncService.DownloadAsync(id, tempPath, cancellationToken);
            // On a failed download the local database is left untouched, and the finally block
            // still removes any partial temp file.
            if (!downloadResult.Success)
            {
                return BadRequest(downloadResult);
            }

            // The database is replaced before the config is updated, so if this throws, the catch
            // returns 400 and the previous backup hash and time are kept.
            await _databaseRefreshService.ReplaceDatabaseAndReloadAsync(tempPath);

            // Record the restored version as the new "last backup" so we don't immediately
            // re-upload the same content.
            _config.LastBackupHash = downloadResult.Version?.ContentHash;
            // The stored time is the moment of the restore, not the version's upload time; a null
            // Version leaves the hash null.
            _config.LastBackupAtTicks = DateTime.UtcNow.Ticks;

            return Ok(DbCloudSyncResult.Successful(downloadResult.Version));
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error restoring database from cloud version {Id}", id);
            // Any exception, cancellation included, becomes a 400 result that carries the
            // exception message.
            return BadRequest(DbCloudSyncResult.Failed($"Restore failed: {ex.Message}"));
        }
        finally
        {
            try
            {
                // This runs on every path, including the early 400 return, and a failed delete
                // never replaces the response already chosen.
                if (System.IO.File.Exists(tempPath))
                {
                    System.IO.File.Delete(tempPath);
                }
            }
            catch
            {
                // Best effort.
            }
        }
    }

    /// <summary>
    /// Deletes a database version from the cloud.
    /// </summary>
    [HttpDelete("versions/{id}")]
    [ProducesResponseType(typeof(DbCloudSyncResult), 200)]
    [ProducesResponseType(typeof(DbCloudSyncResult), 400)]
    [ProducesResponseType(401)]
    [ProducesResponseType(403)]
    public async Task<IActionResult> DeleteVersion(string id, CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(id))
        {
            return BadRequest(DbCloudSyncResult.Failed("Database ID cannot be empty."));
        }

        _logger.LogInformation("Deleting cloud database version {Id}", id);

        var result = await _cloudSyncService.DeleteAsync(id, cancellationToken);

        // As with Backup, the failed result itself is the 400 body.
        if (!result.Success)
        {
            return BadRequest(result);
        }

        return Ok(result);
    }

    /// <summary>
    /// Updates cloud-sync preferences (syncOnLaunch, autoBackup).
    /// </summary>
    [HttpPost("preferences")]
    [ProducesResponseType(typeof(DbCloudSyncResult), 200)]
    [ProducesResponseType(typeof(DbCloudSyncResult), 400)]
    [ProducesResponseType(403)]
    public IActionResult SetPreferences([FromBody] DbCloudPreferencesRequest? request)
    {
        // A missing body is rejected; an empty JSON object passes and sets both flags to false.
        if (request == null)
        {
            return BadRequest(DbCloudSyncResult.Failed("Preferences body cannot be empty."));
        }

        // Both flags are always overwritten, so the body {"autoBackup": true} also turns
        // SyncOnLaunch off.
        _config.SyncOnLaunch = request.SyncOnLaunch;
        _config.AutoBackup = request.AutoBackup;

        _logger.LogInformation("Updated cloud database preferences: syncOnLaunch={SyncOnLaunch}, autoBackup={AutoBackup}",
            request.SyncOnLaunch, request.AutoBackup);

        // The service is told only after both flags are written, so it sees the new pair together.
        _autoBackupService.NotifyPreferencesChanged();

        // No version applies to a preference change, so the success result carries null.
        return Ok(DbCloudSyncResult.Successful(null));
    }
}

/// <summary>Body for <see cref="DbCloudSyncController.Backup"/>.</summary>
public sealed class DbBackupRequest
{
    /// <summary>
    /// Optional. A missing name arrives as null and is passed on unchanged to BackupNowAsync.
    /// </summary>
    [JsonPropertyName("name")]
    public string? Name { get; init; }
}

/// <summary>Body for <see cref="DbCloudSyncController.SetPreferences"/>.</summary>
public sealed class DbCloudPreferencesRequest
{
    [JsonPropertyName("syncOnLaunch")]
    public bool SyncOnLaunch { get; init; }

    [JsonPropertyName("autoBackup")]
    public bool AutoBackup { get; init; }
}

/// <summary>Status for the cloud database sync.</summary>
public sealed class DbCloudStatusResponse
{
    [JsonPropertyName("hasFeature")]
    public bool HasFeature { get; init; }

    [JsonPropertyName("syncOnLaunch")]
    public bool SyncOnLaunch { get; init; }

    [JsonPropertyName("autoBackup")]
    public bool AutoBackup { get; init; }

    /// <summary>
    /// Null when no backup or restore time has been recorded.
    /// </summary>
    [JsonPropertyName("lastBackupAt")]
    public DateTime? LastBackupAt { get; init; }

    [JsonPropertyName("hasLocalChanges")]
    public bool HasLocalChanges { get; init; }

    /// <summary>
    /// Comes from the cached count when the cloud could not be listed.
    /// </summary>
    [JsonPropertyName("cloudVersionCount")]
    public int CloudVersionCount { get; init; }

    /// <summary>
    /// Zero, as are the two limits below, when the cloud could not be listed.
    /// </summary>
    [JsonPropertyName("cloudBytesUsed")]
    public long CloudBytesUsed { get; init; }

    [JsonPropertyName("maxBytes")]
    public long MaxBytes { get; init; }

    [JsonPropertyName("maxVersions")]
    public int MaxVersions { get; init; }

    [JsonPropertyName("cloudReachable")]
    public bool CloudReachable { get; init; }
}

/// <summary>A list of cloud database versions with storage/version limits.</summary>
public sealed class DbCloudVersionsResponse
{
    /// <summary>
    /// Starts as an empty list, and GetVersions sets it to the listing's own list.
    /// </summary>
    [JsonPropertyName("versions")]
    public System.Collections.Generic.List<CloudDatabaseVersion> Versions { get; init; } = new();

    [JsonPropertyName("totalStorageUsed")]
    public long TotalStorageUsed { get; init; }

    [JsonPropertyName("maxStorageAllowed")]
    public long MaxStorageAllowed { get; init; }

    [JsonPropertyName("maxVersions")]
    public int MaxVersions { get; init; }
}
