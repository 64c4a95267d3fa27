using Amazon;
using Amazon.Runtime;
using MiviDex.Common.Auth.Services;
using MiviDex.Common.Style.Export;
using MiviDex.Common.Style.Set;
using MiviDex.Web.Api.Dto;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace MiviDex.Web.Services;

/// <summary>
/// Service for syncing style sets between local storage and the cloud (AWS S3)
/// </summary>
public sealed class StyleCloudSyncService
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly AWSCredentials _awsCredentials;
    private readonly ICredentialsValidationService _validationService;
    private readonly StyleSetManager _styleSetManager;
    private readonly StylePackageService _stylePackageService;

    private readonly ILogger<StyleCloudSyncService> _logger;
    
    private const string SERVICE_EXECUTE_API = "execute-api";
    private static readonly RegionEndpoint SERVICE_REGION = RegionEndpoint.EUCentral1;

    /// <summary>
    /// The style sync endpoint of the cloud registry; a run or a test may point it elsewhere.
    /// </summary>
    public static string BaseUrl { get; set; } = "https://style-sync-api.example/";
    private const string STYLE_SYNC_PATH = "style-sync/";

    /// <summary>
    /// With WhenWritingNull, a null ExistingCloudId is left out of the upload request body
    /// entirely.
    /// </summary>
    private static readonly JsonSerializerOptions s_jsonOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
    };

    public StyleCloudSyncService(
        IHttpClientFactory httpClientFactory,
        AWSCredentials awsCredentials,
        ICredentialsValidationService validationService,
        StyleSetManager styleSetManager,
        StylePackageService stylePackageService,
        ILogger<StyleCloudSyncService> logger)
    {
        _httpClientFactory = httpClientFactory;
        _awsCredentials = awsCredentials;
        _validationService = validationService;
        _styleSetManager = styleSetManager;
        _stylePackageService = stylePackageService;
        _logger = logger;
    }

    /// <summary>
    /// Get list of all cloud style sets for the authenticated user
    /// </summary>
    public async Task<CloudStyleSetsResponse?> GetCloudStyleSetsAsync(CancellationToken cancellationToken = default)
    {
        // Validate credentials first
        var credentialsValid = await _validationService.ValidateAndRefreshAsync(cancellationToken);
        // A credential failure yields null here, as it does for an HTTP or parse failure. Callers
        // only see that the list is unavailable.
        if (!credentialsValid)
        {
            _logger.LogWarning("Failed to validate credentials for cloud style sets fetch");
            return null;
        }

        using var client = _httpClientFactory.CreateClient("aws-execute-api");
        try
        {
            var uri = new Uri($"{BaseUrl}{STYLE_SYNC_PATH}list");
            var response = await client.GetAsync(uri, SERVICE_REGION.SystemName, SERVICE_EXECUTE_API, _awsCredentials, cancellationToken);

            if (!response.IsSuccessStatusCode)
            {
                _logger.LogError("Failed to fetch cloud style sets: {StatusCode}", response.StatusCode);
                return null;
            }

            return await response.Content.ReadFromJsonAsync<CloudStyleSetsResponse>(s_jsonOptions, cancellationToken);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error fetching cloud style sets");
            return null;
        }
    }

    /// <summary>
    /// Get metadata for a specific cloud style set
    /// </summary>
    public async Task<CloudStyleSetMetadata?> GetCloudStyleSetMetadataAsync(string cloudId, CancellationToken cancellationToken = default)
    {
        // Validate credentials first
        var credentialsValid = await _validationService.ValidateAndRefreshAsync(cancellationToken);
        // Unlike the list fetch, a credential failure here is not logged.
        if (!credentialsValid)
        {
            return null;
        }

        using var client = _httpClientFactory.CreateClient("aws-execute-api");
        try
        {
            var uri = new Uri($"{BaseUrl}{STYLE_SYNC_PATH}metadata/{cloudId}");
            var response = await client.GetAsync(uri, SERVICE_REGION.SystemName, SERVICE_EXECUTE_API, _awsCredentials, cancellationToken);

            if (!response.IsSuccessStatusCode)
            {
                _logger.LogError("Failed to fetch cloud style set metadata for {CloudId}: {StatusCode}", cloudId, response.StatusCode);
                return null;
            }

            return await response.Content.ReadFromJsonAsync<CloudStyleSetMetadata>(s_jsonOptions, cancellationToken);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error fetching cloud style set metadata for {CloudId}", cloudId);
            return null;
        }
    }

    /// <summary>
    /// Upload a local style set to the cloud
    /// </summary>
    /// <remarks>
    /// The export target directory is a throwaway temp directory that is deleted once the package has
    /// been uploaded, so referenced assets are included in the export.
    /// </remarks>
    public async Task<CloudSyncResult> UploadStyleSetAsync(SetPhaseType phase, string styleSetName, string? existingCloudId = null, CancellationToken cancellationToken = default)
    {
        // Validate credentials first
        var credentialsValid = await _validationService.ValidateAndRefreshAsync(cancellationToken);
        if (!credentialsValid)
        {
            return CloudSyncResult.Failed("Failed to validate credentials");
        }

        _logger.LogInformation("Uploading style set {StyleSetName} for phase {Phase} to cloud", styleSetName, phase);

        try
        {
            // Export to a temp directory (auto-cleaned), including assets
            var tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // A random name keeps concurrent exports, such as an upload and a hash computation,
            // from sharing a directory.
            Directory.CreateDirectory(tempDir);

            try
            {
                var exportResult = await _stylePackageService.ExportStyleSetAsync(
                    phase,
                    styleSetName,
                    new StyleExportOptions { TargetDirectory = tempDir, IncludeAssets = true },
                    cancellationToken);

                // A reported success with no export path is still treated as a failure, because
                // there is no file to read.
                if (!exportResult.Success || string.IsNullOrEmpty(exportResult.ExportPath))
                {
                    return CloudSyncResult.Failed($"Failed to export style set: {exportResult.ErrorMessage}");
                }

                // The whole package is held in memory. Its byte length is the Size reported to the
                // registry and in the metadata.
                var packageBytes = await File.ReadAllBytesAsync(exportResult.ExportPath, cancellationToken);
                // A successful export always computes the content hash (StyleExportResult.ContentHash)
                var contentHash = exportResult.ContentHash
                    ?? throw new InvalidOperationException("Export succeeded without a content hash");

                // Step 2: Get upload URL from cloud registry
                var uploadRequest = new CloudStyleSetUploadRequest
                {
                    ExistingCloudId = existingCloudId,
                    Name = styleSetName,
                    Phase = phase.ToFriendlyString(),
                    ContentHash = contentHash,
                    Size = packageBytes.Length,
                    VariantCount = exportResult.VariantsExported,
                    AssetCount = exportResult.AssetsExported
                };

                using var client = _httpClientFactory.CreateClient("aws-execute-api");
                var uploadUrlResponse = await client.PostAsync(
                    new Uri($"{BaseUrl}{STYLE_SYNC_PATH}upload"),
                    new StringContent(JsonSerializer.Serialize(uploadRequest, s_jsonOptions), System.Text.Encoding.UTF8, "application/json"),
                    SERVICE_REGION.SystemName,
                    SERVICE_EXECUTE_API,
                    _awsCredentials,
                    cancellationToken);

                if (!uploadUrlResponse.IsSuccessStatusCode)
                {
                    var errorContent = await uploadUrlResponse.Content.ReadAsStringAsync(cancellationToken);
                    _logger.LogError("Failed to get upload URL: {StatusCode} - {Error}", uploadUrlResponse.StatusCode, errorContent);
                    return CloudSyncResult.Failed($"Failed to get upload URL: {uploadUrlResponse.StatusCode}");
                }

                var uploadResponse = await uploadUrlResponse.Content.ReadFromJsonAsync<CloudStyleSetUploadResponse>(s_jsonOptions, cancellationToken);
                if (uploadResponse == null)
                {
                    return CloudSyncResult.Failed("Invalid upload response from server");
                }

                // Step 3: Upload to S3
                using var uploadClient = _httpClientFactory.CreateClient();
                using var content = new ByteArrayContent(packageBytes);
                // The request is sent with this media type, so the URL issued for the upload may
                // have to accept it.
                content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x.bb.lbstyle");

                // The returned URL is used with a plain client and no signing, so the URL itself
                // must carry the authorization.
                var s3Response = await uploadClient.PutAsync(uploadResponse.UploadUrl, content, cancellationToken);

                if (!s3Response.IsSuccessStatusCode)
                {
                    _logger.LogError("Failed to upload to S3: {StatusCode}", s3Response.StatusCode);
                    return CloudSyncResult.Failed($"Failed to upload file: {s3Response.StatusCode}");
                }

                // Step 4: Confirm upload
                var confirmResponse = await client.PostAsync(
                    new Uri($"{BaseUrl}{STYLE_SYNC_PATH}confirm/{uploadResponse.Id}"),
                    new StringContent("{}", System.Text.Encoding.UTF8, "application/json"),
                    SERVICE_REGION.SystemName,
                    SERVICE_EXECUTE_API,
                    _awsCredentials,
                    cancellationToken);

                if (!confirmResponse.IsSuccessStatusCode)
                {
                    _logger.LogWarning("Failed to confirm upload for {CloudId}, but file was uploaded", uploadResponse.Id);
                }

                // This metadata is built locally from the upload request and this machine's clock.
                // It is not read back from the cloud.
                var metadata = new CloudStyleSetMetadata
                {
                    Id = uploadResponse.Id,
                    Name = styleSetName,
                    Phase = phase.ToFriendlyString(),
                    LastModified = DateTime.UtcNow,
                    CreatedAt = DateTime.UtcNow,
                    Size = packageBytes.Length,
                    ContentHash = contentHash,
                    VariantCount = exportResult.VariantsExported,
                    AssetCount = exportResult.AssetsExported,
                    IsSyncedLocally = true,
                    HasLocalChanges = false
                };

                _logger.LogInformation("Successfully uploaded style set {StyleSetName} to cloud with ID {CloudId}",
                    styleSetName, uploadResponse.Id);

                // A success counts exactly one set and passes on the export warnings.
                return CloudSyncResult.Successful(metadata, 1, exportResult.Warnings);
            }
            finally
            {
                // Clean up temp directory
                try
                {
                    if (Directory.Exists(tempDir))
                        Directory.Delete(tempDir, true);
                }
                catch (Exception ex)
                {
                    // A cleanup failure is only logged and does not change the returned result.
                    _logger.LogWarning(ex, "Failed to cleanup temp directory {TempDir}", tempDir);
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error uploading style set {StyleSetName}", styleSetName);
            return CloudSyncResult.Failed($"Upload failed: {ex.Message}");
        }
    }

    /// <summary>
    /// Download a style set from the cloud
    /// </summary>
    /// <param name="cloudId">Cloud ID of the style set to download.</param>
    /// <param name="overwriteExisting">Replace an existing local set of the same phase+name.</param>
    public async Task<CloudSyncResult> DownloadStyleSetAsync(string cloudId, bool overwriteExisting = false, CancellationToken cancellationToken = default)
    {
        // Validate credentials first
        var credentialsValid = await _validationService.ValidateAndRefreshAsync(cancellationToken);
        if (!credentialsValid)
        {
            return CloudSyncResult.Failed("Failed to validate credentials");
        }

        _logger.LogInformation("Downloading style set {CloudId} from cloud", cloudId);

        try
        {
            // Step 1: Get download URL (authenticated)
            using var client = _httpClientFactory.CreateClient("aws-execute-api");
            var downloadUrlResponse = await client.GetAsync(
                new Uri($"{BaseUrl}{STYLE_SYNC_PATH}download/{cloudId}"),
                SERVICE_REGION.SystemName,
                SERVICE_EXECUTE_API,
                _awsCredentials,
                cancellationToken);

            if (!downloadUrlResponse.IsSuccessStatusCode)
            {
                _logger.LogError("Failed to get download URL for {CloudId}: {StatusCode}", cloudId, downloadUrlResponse.StatusCode);
                return CloudSyncResult.Failed($"Failed to get download URL: {downloadUrlResponse.StatusCode}");
            }

            var downloadResponse = await downloadUrlResponse.Content.ReadFromJsonAsync<CloudStyleSetDownloadResponse>(s_jsonOptions, cancellationToken);
            if (downloadResponse == null)
            {
                return CloudSyncResult.Failed("Invalid download response from server");
            }

            // Step 2: Download from presigned S3 URL (unauthenticated)
            using var downloadClient = _httpClientFactory.CreateClient();
            // The presigned URL is fetched without credentials through the default client.
            var fileBytes = await downloadClient.GetByteArrayAsync(downloadResponse.DownloadUrl, cancellationToken);

            // Step 3: Import the package locally
            var tempFilePath = Path.GetTempFileName();
            try
            {
                await File.WriteAllBytesAsync(tempFilePath, fileBytes, cancellationToken);

                var importResult = await _stylePackageService.ImportStylePackageAsync(
                    tempFilePath,
                    new StyleImportOptions { OverwriteExisting = overwriteExisting },
                    cancellationToken);

                if (!importResult.Success)
                {
                    return CloudSyncResult.Failed($"Failed to import style set: {importResult.ErrorMessage}");
                }

                // Update metadata to reflect sync state
                downloadResponse.Metadata.IsSyncedLocally = true;
                downloadResponse.Metadata.HasLocalChanges = false;

                _logger.LogInformation("Successfully downloaded and imported style set {StyleSetName} from cloud",
                    downloadResponse.Metadata.Name);

                return CloudSyncResult.Successful(downloadResponse.Metadata, 1, importResult.Warnings);
            }
            finally
            {
                try
                {
                    // Any cleanup error is swallowed so that it cannot mask the import result.
                    if (File.Exists(tempFilePath))
                        File.Delete(tempFilePath);
                }
                catch { /* ignore cleanup errors */ }
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error downloading style set {CloudId}", cloudId);
            return CloudSyncResult.Failed($"Download failed: {ex.Message}");
        }
    }

    /// <summary>
    /// Delete a style set from the cloud
    /// </summary>
    public async Task<CloudSyncResult> DeleteCloudStyleSetAsync(string cloudId, CancellationToken cancellationToken = default)
    {
        // Validate credentials first
        var credentialsValid = await _validationService.ValidateAndRefreshAsync(cancellationToken);
        if (!credentialsValid)
        {
            return CloudSyncResult.Failed("Failed to validate credentials");
        }

        _logger.LogInformation("Deleting style set {CloudId} from cloud", cloudId);

        try
        {
            using var client = _httpClientFactory.CreateClient("aws-execute-api");
            var uri = new Uri($"{BaseUrl}{STYLE_SYNC_PATH}delete/{cloudId}");
            var response = await client.DeleteAsync(uri, SERVICE_REGION.SystemName, SERVICE_EXECUTE_API, _awsCredentials, cancellationToken);

            if (!response.IsSuccessStatusCode)
            {
                _logger.LogError("Failed to delete cloud style set {CloudId}: {StatusCode}", cloudId, response.StatusCode);
                return CloudSyncResult.Failed($"Failed to delete: {response.StatusCode}");
            }

            _logger.LogInformation("Successfully deleted style set {CloudId} from cloud", cloudId);
            // A delete reports one set affected and returns no metadata.
            return CloudSyncResult.Successful(null, 1, null, null);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error deleting cloud style set {CloudId}", cloudId);
            return CloudSyncResult.Failed($"Delete failed: {ex.Message}");
        }
    }

    /// <summary>
    /// Sync all configured style sets on launch.
    /// </summary>
    /// <remarks>
    /// Reconciliation is three-way against a per-set <b>last-synced baseline</b>
    /// (<see cref="LocalSyncState.LastSyncedHash"/>): the local style set is exported to a temp
    /// directory and hashed (<see cref="ComputeLocalContentHashAsync"/>), and that hash is compared
    /// with the content hash the cloud recorded for the matching phase + name.
    /// </remarks>
    public async Task<CloudSyncResult> SyncAllOnLaunchAsync(CloudSyncConfig config, CancellationToken cancellationToken = default)
    {
        // Both early exits report success with zero sets synced and no warnings.
        if (!config.SyncOnLaunch)
        {
            return CloudSyncResult.Successful(null, 0, null, null);
        }

        if (config.SyncedStyleSets.Count == 0)
        {
            return CloudSyncResult.Successful(null, 0, null, null);
        }

        _logger.LogInformation("Starting sync on launch for {Count} style sets", config.SyncedStyleSets.Count);

        var warnings = new List<string>();
        var synced = 0;

        // Get all cloud style sets
        var cloudSets = await GetCloudStyleSetsAsync(cancellationToken);
        // A null covers failed credentials, a non-success status and any exception inside the list
        // fetch, and none of them can be told apart here.
        if (cloudSets == null)
        {
            return CloudSyncResult.Failed("Failed to fetch cloud style sets");
        }

        // Cloud index keyed by phase + name. First match wins; duplicates are reported.
        var cloudSetsByName = new Dictionary<string, CloudStyleSetMetadata>(StringComparer.OrdinalIgnoreCase);
        foreach (var cloudSet in cloudSets.StyleSets)
        {
            var key = $"{cloudSet.Phase}:{cloudSet.Name}";
            if (!cloudSetsByName.TryAdd(key, cloudSet))
            {
                warnings.Add($"The cloud holds more than one copy of {cloudSet.Phase}:{cloudSet.Name}. " +
                             $"Using the first and ignoring the rest - delete the duplicate to silence this.");
            }
        }

        // Compare based on local sync state configuration
        var updatedStates = new List<LocalSyncState>();
        // One timestamp is shared by every baseline advanced in this run.
        var syncedAt = DateTime.UtcNow;

        foreach (var syncState in config.SyncedStyleSets)
        {
            // Sets with AutoSync off are left out of updatedStates, so their recorded baseline is
            // never advanced here.
            if (!syncState.AutoSync) continue;

            // A cancellation between sets propagates to the caller. One raised inside the try
            // below is caught and recorded as a per-set warning instead.
            cancellationToken.ThrowIfCancellationRequested();

            try
            {
                // Match the cloud record by phase + name
                var key = $"{syncState.Phase.ToFriendlyString()}:{syncState.LocalName}";
                if (!cloudSetsByName.TryGetValue(key, out var cloudSet))
                {
                    // Not in the cloud yet - push it as new when auto-upload is allowed
                    if (config.AutoUploadChanges)
                    {
                        var uploadResult = await UploadStyleSetAsync(syncState.Phase, syncState.LocalName, null, cancellationToken);
                        if (uploadResult.Success)
                        {
                            synced++;
                            if (uploadResult.Metadata != null)
                            {
                                // On a fresh upload the new cloud id is stored together with the
                                // baseline. This is skipped when the upload returned no metadata.
                                updatedStates.Add(WithBaseline(syncState, uploadResult.Metadata.ContentHash, syncedAt, uploadResult.Metadata.Id));
                            }
                        }
                        else
                        {
                            warnings.Add($"Failed to upload {syncState.LocalName}: {uploadResult.ErrorMessage}");
                        }
                    }
                    continue;
                }

                var (localHash, localError) = await ComputeLocalContentHashAsync(syncState.Phase, syncState.LocalName, cancellationToken);
                // A hash that could not be computed skips the set. Treating it as a change could
                // push a broken export over the cloud copy.
                if (localHash == null)
                {
                    warnings.Add($"Skipped {syncState.LocalName}: {localError}");
                    continue;
                }

                // The decision uses the hash the cloud recorded at upload time, not a hash of the
                // downloaded bytes, so both sides must hash the same exported package form for
                // equality to mean anything.
                var action = DecideSyncAction(localHash, cloudSet.ContentHash, syncState.LastSyncedHash);
                switch (action)
                {
                    case SyncAction.UpToDate:
                        updatedStates.Add(WithBaseline(syncState, localHash, syncedAt));
                        break;

                    case SyncAction.NoBaselineSkip:
                        // Neither side is overwritten and no baseline is stored, so this warning
                        // repeats on every launch until the set is synced explicitly.
                        warnings.Add($"Skipped {syncState.LocalName}: local and cloud differ but no last-synced baseline is recorded, so the newer side cannot be determined. Push or pull it explicitly to resolve.");
                        break;

                    case SyncAction.TakeCloud:
                        // Only the cloud side changed since the last sync - pull it down
                        var downloadResult = await DownloadStyleSetAsync(cloudSet.Id, overwriteExisting: true, cancellationToken);
                        if (downloadResult.Success)
                        {
                            synced++;
                            // The new baseline is the cloud's recorded hash, which is what the
                            // local copy now holds after the overwrite.
                            updatedStates.Add(WithBaseline(syncState, cloudSet.ContentHash, syncedAt));
                        }
                        else
                        {
                            warnings.Add($"Failed to download {syncState.LocalName}: {downloadResult.ErrorMessage}");
                        }
                        break;

                    case SyncAction.PushLocal:
                        // Only the local side changed since the last sync - push it up when upload is allowed
                        if (!config.AutoUploadChanges)
                        {
                            // With auto-upload off, no baseline is advanced. The next launch
                            // reaches the same PushLocal decision again.
                            break;
                        }
                        // Passing the existing cloud id asks for the cloud record to be replaced
                        // rather than a second copy created. A second copy would produce a
                        // duplicate-key warning on the next launch.
                        var pushResult = await UploadStyleSetAsync(syncState.Phase, syncState.LocalName, cloudSet.Id, cancellationToken);
                        if (pushResult.Success)
                        {
                            synced++;
                            // The baseline is the hash computed before the push. The upload's own
                            // export is a separate run of the exporter.
                            updatedStates.Add(WithBaseline(syncState, localHash, syncedAt));
                        }
                        else
                        {
                            warnings.Add($"Failed to upload {syncState.LocalName}: {pushResult.ErrorMessage}");
                        }
                        break;

                    case SyncAction.ConflictSkip:
                        // The baseline is left unchanged, so the conflict is detected again on the
                        // next launch.
                        warnings.Add($"Skipped {syncState.LocalName}: it was edited both locally and in the cloud since the last sync.");
                        break;
                }
            }
            catch (Exception ex)
            {
                // Catching per set lets one failing set not stop the others. The failure becomes a
                // warning and the overall result stays successful.
                warnings.Add($"Error syncing {syncState.LocalName}: {ex.Message}");
            }
        }

        _logger.LogInformation("Sync on launch completed: {Synced} style sets synced, {Warnings} warnings, {Baselines} baselines advanced",
            synced, warnings.Count, updatedStates.Count);
        // Warnings do not turn the result into a failure. updatedStates holds only the states
        // whose baseline moved in this run, and keeping them is left to the caller.
        return CloudSyncResult.Successful(null, synced, warnings, updatedStates);
    }

    /// <summary>
    /// Three-way decision for a style set on launch-sync.
    /// Hashes are the content fingerprints (local = export content hash; cloud = the
    /// <c>style-sync/upload</c> <c>ContentHash</c>). Equal fingerprints - even before any baseline -
    /// means the sides really agree, so there is nothing to pull or skip. With a baseline present,
    /// only one side may have moved since the last sync: the other side, or both (a conflict).
    /// </summary>
    public static SyncAction DecideSyncAction(string localHash, string cloudHash, string? baseline)
    {
        // Equal hashes are accepted before the baseline is consulted, so a first sync whose two
        // sides already match records a baseline instead of being skipped. For example, local "h1"
        // and cloud "h1" with no baseline gives UpToDate.
        if (localHash == cloudHash)
        {
            // Already in agreement
            return SyncAction.UpToDate;
        }

        if (baseline == null)
        {
            // No record of what was last synced - cannot tell which side is newer
            return SyncAction.NoBaselineSkip;
        }

        // Example: baseline "a", local "a", cloud "b". The local copy still holds what was last
        // synced, so the cloud edit is taken.
        if (localHash == baseline)
        {
            return SyncAction.TakeCloud; // only the cloud side moved
        }

        // Example: baseline "a", local "c", cloud "a". Only the local copy moved, so it is pushed.
        if (cloudHash == baseline)
        {
            return SyncAction.PushLocal; // only the local side moved
        }

        // Both sides moved since the last sync - either overwrite would lose changes
        return SyncAction.ConflictSkip;
    }

    /// <summary>
    /// A copy of the sync state carrying the given baseline (and, on a fresh upload, the new cloud id)
    /// </summary>
    private static LocalSyncState WithBaseline(LocalSyncState state, string contentHash, DateTime syncedAt, string? cloudId = null)
    {
        // A new object is built so the caller's config entries are not mutated. Fields not listed
        // here are not carried over.
        return new LocalSyncState
        {
            CloudId = cloudId ?? state.CloudId,
            LocalName = state.LocalName,
            Phase = state.Phase,
            LastSyncedHash = contentHash,
            LastSyncedAt = syncedAt,
            AutoSync = state.AutoSync
        };
    }

    /// <summary>
    /// Check if a local style set has changes compared to the cloud version.
    /// The sides are only compared when the hash of the local copy could be computed - a failed
    /// export must NOT read as "has changes" and invite a re-upload.
    /// </summary>
    public async Task<StyleChangeCheck> CheckForChangesAsync(SetPhaseType phase, string styleSetName, string cloudId, CancellationToken cancellationToken = default)
    {
        try
        {
            var cloudMetadata = await GetCloudStyleSetMetadataAsync(cloudId, cancellationToken);
            // The cloud hash is null when the metadata fetch failed for any reason.
            var cloudHash = cloudMetadata?.ContentHash;

            var (localHash, localError) = await ComputeLocalContentHashAsync(phase, styleSetName, cancellationToken);
            // localError is always set when localHash is null, per ComputeLocalContentHashAsync.
            return localHash is null
                ? StyleChangeCheck.Undetermined(localError!, cloudHash)
                : StyleChangeCheck.Compared(localHash, cloudHash);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error checking for changes in {StyleSetName}", styleSetName);
            return StyleChangeCheck.Undetermined($"the comparison against the cloud failed ({ex.Message})");
        }
    }

    /// <summary>
    /// Export the local set to a throwaway temp directory and return its content hash,
    /// cleaning up afterwards.
    /// </summary>
    /// <returns>
    /// The hash plus <c>null</c> on success, or <c>(null, reason)</c> when the local copy could not
    /// be read - callers must treat that as "undetermined" and never as "changed".
    /// </returns>
    private async Task<(string? Hash, string? ErrorMessage)> ComputeLocalContentHashAsync(SetPhaseType phase, string styleSetName, CancellationToken cancellationToken)
    {
        var tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(tempDir);
        try
        {
            var exportResult = await _stylePackageService.ExportStyleSetAsync(
                phase,
                styleSetName,
                new StyleExportOptions { TargetDirectory = tempDir, IncludeAssets = true },
                cancellationToken);

            // An empty hash counts as a failure, the same as a failed export, so an empty string
            // never reaches a comparison.
            if (!exportResult.Success || string.IsNullOrEmpty(exportResult.ContentHash))
            {
                // When the export reports no error text, a fixed reason is substituted so that the
                // caller always gets a message.
                var reason = exportResult.ErrorMessage ?? "the export produced no content hash";
                _logger.LogWarning("Could not compute local content hash for {StyleSetName}: {Error}", styleSetName, reason);
                return (null, $"the local style set could not be read ({reason})");
            }

            return (exportResult.ContentHash, null);
        }
        finally
        {
            try
            {
                if (Directory.Exists(tempDir))
                    Directory.Delete(tempDir, true);
            }
            catch { /* ignore cleanup errors */ }
        }
    }

    /// <summary>
    /// Result of comparing a local style set against its cloud copy by content hash.
    /// <see cref="HasChanges"/> is <c>null</c> when the comparison could not be performed (local export
    /// failed or the comparison threw) - callers must never collapse that into a definite "changed".
    /// </summary>
    public sealed class StyleChangeCheck
    {
        /// <summary><c>null</c> when the comparison is undetermined</summary>
        public bool? HasChanges { get; private init; }

        public string? LocalHash { get; private init; }

        public string? CloudHash { get; private init; }

        /// <summary>Why the comparison is undetermined (null when <see cref="HasChanges"/> is set)</summary>
        public string? ErrorMessage { get; private init; }

        /// <summary>
        /// A null cloud hash compares unequal to any local hash.
        /// </summary>
        public static StyleChangeCheck Compared(string localHash, string? cloudHash) =>
            new() { HasChanges = localHash != cloudHash, LocalHash = localHash, CloudHash = cloudHash };

        /// <summary>
        /// LocalHash is never set on this path.
        /// </summary>
        public static StyleChangeCheck Undetermined(string reason, string? cloudHash = null) =>
            new() { HasChanges = null, ErrorMessage = reason, CloudHash = cloudHash };
    }

    /// <summary>
    /// Three-way decision that reconciling a style set on launch-sync takes (see
    /// <see cref="DecideSyncAction"/>).
    /// </summary>
    public enum SyncAction
    {
        /// <summary>Local and cloud already agree - nothing to do, just advance the baseline</summary>
        UpToDate,

        /// <summary>Only the cloud side changed since the last sync - pull it down</summary>
        TakeCloud,

        /// <summary>Only the local side changed since the last sync - push it up</summary>
        PushLocal,

        /// <summary>Both sides changed since the last sync - leave for an explicit decision</summary>
        ConflictSkip,

        /// <summary>Sides differ but no baseline is recorded, so the newer side cannot be determined</summary>
        NoBaselineSkip
    }
}
