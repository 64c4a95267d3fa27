/*
 * Syncs local database snapshot files with a remote HTTP API by listing snapshots, reading their
 * metadata, uploading, downloading and deleting them. Every public method first calls
 * ValidateAndRefreshAsync and stops with null or a failed result when it returns false. It then
 * calls the API through the named "aws-execute-api" client, passing the region name, the
 * "execute-api" service name and the injected AWS credentials. Uploads and downloads move the file
 * bytes with a separate default client against a URL that the API returns. Errors inside each
 * request block are logged and turned into null or a failed DbCloudSyncResult.
 */
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Amazon;
using Amazon.Runtime;
using MiviDex.Common.Auth.Services;
using MiviDex.Web.Api.Dto;
using Microsoft.Extensions.Logging;
using DbCloudSyncResult = MiviDex.Web.Api.Dto.DbCloudSyncResult;

namespace MiviDex.Web.Services;

/// <summary>
/// Instance fields are set only in the constructor, while BaseUrl is static and shared by every
/// instance, so changing it redirects all later requests from any instance.
/// </summary>
public sealed class DbCloudSyncService
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly AWSCredentials _awsCredentials;
    private readonly ICredentialsValidationService _validationService;
    private readonly ILogger<DbCloudSyncService> _logger;

    /// <summary>
    /// Service name passed with every API call, together with SERVICE_REGION.SystemName and the
    /// credentials.
    /// </summary>
    private const string SERVICE_EXECUTE_API = "execute-api";
    /// <summary>
    /// Request URLs are built by plain string concatenation with DB_SYNC_PATH, so this value must
    /// end with a slash: a base ending in "/" gives "{base}db-sync/list".
    /// </summary>
    public static string BaseUrl { get; set; } = "https://sync-api.example/";
    private const string DB_SYNC_PATH = "db-sync/";
    private static readonly RegionEndpoint SERVICE_REGION = RegionEndpoint.EUCentral1;

    /// <summary>
    /// Used for every JSON read and write: camelCase property names, and null properties left out
    /// of serialized requests, so an unset field of CloudDatabaseUploadRequest is not sent at all.
    /// </summary>
    private static readonly JsonSerializerOptions s_jsonOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
    };

    public DbCloudSyncService(
        IHttpClientFactory httpClientFactory,
        AWSCredentials awsCredentials,
        ICredentialsValidationService validationService,
        ILogger<DbCloudSyncService> logger)
    {
        _httpClientFactory = httpClientFactory;
        _awsCredentials = awsCredentials;
        _validationService = validationService;
        _logger = logger;
    }

    public async Task<CloudDatabasesResponse?> ListAsync(CancellationToken cancellationToken = default)
    {
        // A false result and an HTTP failure both return null, and only the log entry tells them
        // apart.
        var validationResult = await _validationService.ValidateAndRefreshAsync(cancellationToken);
        if (!validationResult)
        {
            _logger.LogWarning("Failed to validate credentials for cloud database list fetch");
            return null;
        }

        // Disposed when the method returns, and a new client is requested from the factory on each
        // call.
        using var client = _httpClientFactory.CreateClient("aws-execute-api");

        try
        {
            var response = await client.GetAsync(
                new Uri($"{BaseUrl}{DB_SYNC_PATH}list"),
                SERVICE_REGION.SystemName,
                SERVICE_EXECUTE_API,
                _awsCredentials,
                cancellationToken);

            if (!response.IsSuccessStatusCode)
            {
                _logger.LogError("Failed to fetch cloud databases: {StatusCode}", response.StatusCode);
                return null;
            }

            // This can still be null if the response body is the JSON literal null.
            var result = await response.Content.ReadFromJsonAsync<CloudDatabasesResponse>(s_jsonOptions, cancellationToken);
            return result;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error fetching cloud databases");
            return null;
        }
    }

    public async Task<CloudDatabaseVersion?> GetMetadataAsync(
        string databaseId,
        CancellationToken cancellationToken = default)
    {
        var validationResult = await _validationService.ValidateAndRefreshAsync(cancellationToken);
        if (!validationResult)
        {
            // Unlike ListAsync, a validation failure here returns null without writing a log
            // entry.
            return null;
        }

        using var client = _httpClientFactory.CreateClient("aws-execute-api");

        try
        {
            // The id is appended to the path as given, so "abc" gives
            // "{BaseUrl}db-sync/metadata/abc".
            var response = await client.GetAsync(
                new Uri($"{BaseUrl}{DB_SYNC_PATH}metadata/{databaseId}"),
                SERVICE_REGION.SystemName,
                SERVICE_EXECUTE_API,
                _awsCredentials,
                cancellationToken);

            if (!response.IsSuccessStatusCode)
            {
                _logger.LogError("Failed to fetch cloud database metadata for {DatabaseId}: {StatusCode}",
                    databaseId, response.StatusCode);
                return null;
            }

            var result = await response.Content.ReadFromJsonAsync<CloudDatabaseVersion>(s_jsonOptions, cancellationToken);
            return result;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error fetching cloud database metadata for {DatabaseId}", databaseId);
            return null;
        }
    }

    public async Task<DbCloudSyncResult> UploadAsync(
        string filePath,
        string name,
        string machineName,
        string appVersion,
        CancellationToken cancellationToken = default)
    {
        var validationResult = await _validationService.ValidateAndRefreshAsync(cancellationToken);
        if (!validationResult)
        {
            return DbCloudSyncResult.Failed("Failed to validate credentials");
        }

        // Checked before the try block so that a missing file gives a specific message instead of
        // an exception text.
        if (!File.Exists(filePath))
        {
            return DbCloudSyncResult.Failed($"Snapshot file not found: {filePath}");
        }

        _logger.LogInformation("Uploading database snapshot {Name} to cloud", name);

        try
        {
            // The whole snapshot is held in memory, and its length becomes both the Size in the
            // request and the body of the later PUT.
            var fileBytes = await File.ReadAllBytesAsync(filePath, cancellationToken);

            // The hash comes from a second, streamed read of the file on disk as 64 lowercase hex
            // characters of SHA-256. DownloadAsync later compares against this form, ignoring
            // case.
            string contentHash = await ComputeHashAsync(filePath, cancellationToken);

            var uploadRequest = new CloudDatabaseUploadRequest
            {
                Name = name,
                ContentHash = contentHash,
                Size = fileBytes.Length,
                AppVersion = appVersion,
                MachineName = machineName
            };

            using var client = _httpClientFactory.CreateClient("aws-execute-api");
            var requestJson = JsonSerializer.Serialize(uploadRequest, s_jsonOptions);
            using var requestContent = new StringContent(requestJson, Encoding.UTF8, "application/json");

            // The first of three steps asks the API for an upload slot, and its JSON response
            // carries the Id and the UploadUrl used by the next two steps.
            var uploadUrlResponse = await client.PostAsync(
                new Uri($"{BaseUrl}{DB_SYNC_PATH}upload"),
                requestContent,
                SERVICE_REGION.SystemName,
                SERVICE_EXECUTE_API,
                _awsCredentials,
                cancellationToken);

            if (!uploadUrlResponse.IsSuccessStatusCode)
            {
                // The error body is read only for the log, and the returned message holds just the
                // status code.
                var error = await uploadUrlResponse.Content.ReadAsStringAsync(cancellationToken);
                _logger.LogError("Failed to get database upload URL: {StatusCode} - {Error}",
                    uploadUrlResponse.StatusCode, error);
                return DbCloudSyncResult.Failed($"Failed to get upload URL: {uploadUrlResponse.StatusCode}");
            }

            var uploadResponse = await uploadUrlResponse.Content.ReadFromJsonAsync<CloudDatabaseUploadResponse>(
                s_jsonOptions, cancellationToken);

            if (uploadResponse == null)
            {
                return DbCloudSyncResult.Failed("Invalid upload response from server");
            }

            // This default client is called without the region, service and credential arguments,
            // so the returned UploadUrl is used exactly as given for the PUT.
            using var uploadClient = _httpClientFactory.CreateClient();
            using var fileContent = new ByteArrayContent(fileBytes);
            // The snapshot is sent as raw bytes under this fixed media type.
            fileContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x.bb.lbdb");

            var uploadResult = await uploadClient.PutAsync(uploadResponse.UploadUrl, fileContent, cancellationToken);

            if (!uploadResult.IsSuccessStatusCode)
            {
                _logger.LogError("Failed to upload database to S3: {StatusCode}", uploadResult.StatusCode);
                return DbCloudSyncResult.Failed($"Failed to upload file: {uploadResult.StatusCode}");
            }

            // In the third step, the API is told the bytes are in place by posting an empty JSON
            // object to the confirm path with the Id from the upload slot.
            var confirmResponse = await client.PostAsync(
                new Uri($"{BaseUrl}{DB_SYNC_PATH}confirm/{uploadResponse.Id}"),
                new StringContent("{}", Encoding.UTF8, "application/json"),
                SERVICE_REGION.SystemName,
                SERVICE_EXECUTE_API,
                _awsCredentials,
                cancellationToken);

            // A failed confirmation is only logged as a warning, and the method still reports
            // success because the PUT itself succeeded.
            if (!confirmResponse.IsSuccessStatusCode)
            {
                _logger.LogWarning("Failed to confirm database upload for {DatabaseId}, but file was uploaded", uploadResponse.Id);
            }

            // The version is built locally from the inputs instead of being read back from the
            // API, so both timestamps are the current UTC time and Status is fixed to "ready".
            var version = new CloudDatabaseVersion
            {
                Id = uploadResponse.Id,
                Name = name,
                LastModified = DateTime.UtcNow,
                CreatedAt = DateTime.UtcNow,
                Size = fileBytes.Length,
                ContentHash = contentHash,
                AppVersion = appVersion,
                MachineName = machineName,
                Status = "ready"
            };

            _logger.LogInformation("Successfully uploaded database snapshot {Name} to cloud with ID {DatabaseId}", name, uploadResponse.Id);
            return DbCloudSyncResult.Successful(version);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error uploading database snapshot {Name}", name);
            return DbCloudSyncResult.Failed($"Upload failed: {ex.Message}");
        }
    }

    public async Task<DbCloudSyncResult> DownloadAsync(
        string databaseId,
        string destinationPath,
        CancellationToken cancellationToken = default)
    {
        var validationResult = await _validationService.ValidateAndRefreshAsync(cancellationToken);
        if (!validationResult)
        {
            return DbCloudSyncResult.Failed("Failed to validate credentials");
        }

        _logger.LogInformation("Downloading database snapshot {DatabaseId} from cloud", databaseId);

        try
        {
            using var client = _httpClientFactory.CreateClient("aws-execute-api");

            // The first request fetches a download URL and optional metadata for the id from the
            // API.
            var urlResponse = await client.GetAsync(
                new Uri($"{BaseUrl}{DB_SYNC_PATH}download/{databaseId}"),
                SERVICE_REGION.SystemName,
                SERVICE_EXECUTE_API,
                _awsCredentials,
                cancellationToken);

            if (!urlResponse.IsSuccessStatusCode)
            {
                _logger.LogError("Failed to get database download URL for {DatabaseId}: {StatusCode}", databaseId, urlResponse.StatusCode);
                return DbCloudSyncResult.Failed($"Failed to get download URL: {urlResponse.StatusCode}");
            }

            var downloadResponse = await urlResponse.Content.ReadFromJsonAsync<CloudDatabaseDownloadResponse>(
                s_jsonOptions, cancellationToken);

            if (downloadResponse == null)
            {
                return DbCloudSyncResult.Failed("Invalid download response from server");
            }

            using var downloadClient = _httpClientFactory.CreateClient();

            // The whole file is loaded into memory. GetByteArrayAsync throws on a non-success
            // status, and the catch block turns that into a failed result.
            var fileBytes = await downloadClient.GetByteArrayAsync(downloadResponse.DownloadUrl, cancellationToken);

            // For a bare file name GetDirectoryName yields an empty string, so no folder is
            // created and the file is written relative to the current directory.
            var directory = Path.GetDirectoryName(destinationPath);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // The file is written before it is verified, which is why each failed check below must
            // remove it again through TryDelete.
            await File.WriteAllBytesAsync(destinationPath, fileBytes, cancellationToken);

            var metadata = downloadResponse.Metadata;

            if (metadata != null)
            {
                // A Size of 0 or less skips this check. For example, metadata.Size 1000 with 980
                // bytes received deletes the file and fails.
                if (metadata.Size > 0 && fileBytes.Length != metadata.Size)
                {
                    TryDelete(destinationPath);
                    _logger.LogError(
                        "Downloaded database {DatabaseId} is the wrong size: got {Actual} bytes, expected {Expected}",
                        databaseId, fileBytes.Length, metadata.Size);
                    return DbCloudSyncResult.Failed(
                        "The downloaded backup is incomplete (size mismatch). Restore was aborted; your current database is unchanged.");
                }

                // The check is skipped when no hash is given. Otherwise the SHA-256 of the
                // received bytes is compared ignoring case, which matches the lowercase hex
                // produced by ComputeHashAsync.
                if (!string.IsNullOrEmpty(metadata.ContentHash))
                {
                    var actualHash = Convert.ToHexStringLower(SHA256.HashData(fileBytes));
                    if (!actualHash.Equals(metadata.ContentHash, StringComparison.OrdinalIgnoreCase))
                    {
                        TryDelete(destinationPath);
                        _logger.LogError(
                            "Downloaded database {DatabaseId} failed checksum verification",
                            databaseId);
                        return DbCloudSyncResult.Failed(
                            "The downloaded backup is corrupted (checksum mismatch). Restore was aborted; your current database is unchanged.");
                    }
                }
            }

            _logger.LogInformation("Successfully downloaded database snapshot {DatabaseId} to {Path}", databaseId, destinationPath);
            // Metadata may be null here, and in that case the success carries no version and no
            // size or hash check has run.
            return DbCloudSyncResult.Successful(downloadResponse.Metadata);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error downloading database snapshot {DatabaseId}", databaseId);
            return DbCloudSyncResult.Failed($"Download failed: {ex.Message}");
        }
    }

    public async Task<DbCloudSyncResult> DeleteAsync(
        string databaseId,
        CancellationToken cancellationToken = default)
    {
        var validationResult = await _validationService.ValidateAndRefreshAsync(cancellationToken);
        if (!validationResult)
        {
            return DbCloudSyncResult.Failed("Failed to validate credentials");
        }

        _logger.LogInformation("Deleting database snapshot {DatabaseId} from cloud", databaseId);

        try
        {
            using var client = _httpClientFactory.CreateClient("aws-execute-api");

            // The delete is an HTTP DELETE on "{BaseUrl}db-sync/delete/{databaseId}", and any
            // non-success status becomes a failed result.
            var response = await client.DeleteAsync(
                new Uri($"{BaseUrl}{DB_SYNC_PATH}delete/{databaseId}"),
                SERVICE_REGION.SystemName,
                SERVICE_EXECUTE_API,
                _awsCredentials,
                cancellationToken);

            if (!response.IsSuccessStatusCode)
            {
                _logger.LogError("Failed to delete cloud database snapshot {DatabaseId}: {StatusCode}",
                    databaseId, response.StatusCode);
                return DbCloudSyncResult.Failed($"Failed to delete: {response.StatusCode}");
            }

            _logger.LogInformation("Successfully deleted database snapshot {DatabaseId} from cloud", databaseId);
            // The result reports success with no version attached.
            return DbCloudSyncResult.Successful(null);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error deleting cloud database snapshot {DatabaseId}", databaseId);
            return DbCloudSyncResult.Failed($"Delete failed: {ex.Message}");
        }
    }

    /// <summary>
    /// Streams the file instead of loading it into memory, and returns the 32-byte digest as 64
    /// lowercase hex characters.
    /// </summary>
    private static async Task<string> ComputeHashAsync(string filePath, CancellationToken cancellationToken)
    {
        await using var stream = File.OpenRead(filePath);
        var hash = await SHA256.HashDataAsync(stream, cancellationToken);
        return Convert.ToHexStringLower(hash);
    }

    /// <summary>
    /// Any exception during removal is logged as a warning and swallowed, so the verification
    /// failure that DownloadAsync is about to return is still the result the caller sees.
    /// </summary>
    private void TryDelete(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to delete temp download file {Path}", path);
        }
    }
}
