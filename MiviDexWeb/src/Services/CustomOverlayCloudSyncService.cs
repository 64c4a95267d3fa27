/*
 * Keeps custom overlays in step between the local overlay manager and a remote overlay-sync API.
 * Each public operation first validates and refreshes credentials. It then calls the API through a
 * named HTTP client, passing the region, the execute-api service name and the AWS credentials,
 * while package bytes travel through a plain client to a URL the API hands back. Uploading exports
 * a static overlay, hashes and counts the package, asks for an upload URL, PUTs the bytes,
 * confirms the upload and stores the returned cloud id. Downloading asks for a download URL,
 * fetches the bytes, imports them and stores the cloud id, and SyncAllAsync combines both
 * directions.
 */
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Amazon;
using Amazon.Runtime;
using System.Text.Json.Serialization;
using MiviDex.Common.Auth.Services;
using MiviDex.Common.CustomOverlay;
using MiviDex.Web.Api.Dto;

namespace MiviDex.Web.Services;

/// <summary>
/// Service for syncing custom overlays to/from the cloud (overlay-sync API).
/// </summary>
public sealed class CustomOverlayCloudSyncService
{
	/// <summary>
	/// Region system name passed with every overlay-sync API call, together with
	/// SERVICE_EXECUTE_API and the credentials.
	/// </summary>
	private static readonly RegionEndpoint SERVICE_REGION = RegionEndpoint.EUCentral1;
	private const string SERVICE_EXECUTE_API = "execute-api";
	/// <summary>
	/// The overlay sync endpoint of the cloud; a run or a test may point it elsewhere.
	/// </summary>
	public static string BaseUrl { get; set; } = "https://overlay-sync-api.example/";
	/// <summary>
	/// Appended directly after BaseUrl, so BaseUrl must end in a slash: BaseUrl + this + "list"
	/// gives ".../overlay-sync/list".
	/// </summary>
	private const string OVERLAY_SYNC_PATH = "overlay-sync/";
	/// <summary>
	/// Named client used for the API calls only; the package PUT and GET use an unnamed client
	/// against the URL the API returns.
	/// </summary>
	private const string AWS_EXECUTE_API_CLIENT_NAME = "aws-execute-api";

	private readonly IHttpClientFactory _httpClientFactory;
	private readonly AWSCredentials _awsCredentials;
	private readonly ICredentialsValidationService _validationService;
	private readonly CustomOverlayManager _overlayManager;
	private readonly CustomOverlayPackageService _packageService;
	private readonly ILogger<CustomOverlayCloudSyncService> _logger;

	/// <summary>
	/// Shared by request and response bodies: property names are camelCase and null properties are
	/// left out, so a first upload with no CloudId sends no existingCloudId, and a null Phase sends
	/// no phase.
	/// </summary>
	private static readonly JsonSerializerOptions s_jsonOptions = new()
	{
		PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
		DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
	};

	public CustomOverlayCloudSyncService(
		IHttpClientFactory httpClientFactory,
		AWSCredentials awsCredentials,
		ICredentialsValidationService validationService,
		CustomOverlayManager overlayManager,
		CustomOverlayPackageService packageService,
		ILogger<CustomOverlayCloudSyncService> logger)
	{
		_httpClientFactory = httpClientFactory;
		_awsCredentials = awsCredentials;
		_validationService = validationService;
		_overlayManager = overlayManager;
		_packageService = packageService;
		_logger = logger;
	}

	/// <summary>
	/// Lists overlays available in the cloud.
	/// </summary>
	public async Task<CloudOverlaysResponse> ListCloudOverlaysAsync(CancellationToken cancellationToken = default)
	{
		// A failed check yields an empty response rather than an error, so SyncAllAsync then sees
		// no cloud overlays and downloads nothing.
		var credentialsValid = await _validationService.ValidateAndRefreshAsync(cancellationToken);
		if (!credentialsValid)
		{
			_logger.LogWarning("Failed to validate credentials for cloud overlay list");
			return new CloudOverlaysResponse();
		}

		using var client = _httpClientFactory.CreateClient(AWS_EXECUTE_API_CLIENT_NAME);

		try
		{
			var url = new Uri(BaseUrl + OVERLAY_SYNC_PATH + "list");

			var response = await client.GetAsync(url, SERVICE_REGION.SystemName, SERVICE_EXECUTE_API, _awsCredentials, cancellationToken);

			if (!response.IsSuccessStatusCode)
			{
				_logger.LogError("Failed to fetch cloud overlays: {StatusCode}", response.StatusCode);
				return new CloudOverlaysResponse();
			}

			var result = await response.Content.ReadFromJsonAsync<CloudOverlaysResponse>(s_jsonOptions, cancellationToken);
			// A JSON null body also maps to an empty response; every failure path in this method
			// returns an empty object, never null.
			return result ?? new CloudOverlaysResponse();
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Error fetching cloud overlays");
			return new CloudOverlaysResponse();
		}
	}

	/// <summary>
	/// Uploads a local overlay to the cloud.
	/// </summary>
	public async Task<CloudSyncResult> UploadOverlayAsync(Guid overlayId, CancellationToken cancellationToken = default)
	{
		var credentialsValid = await _validationService.ValidateAndRefreshAsync(cancellationToken);
		if (!credentialsValid)
		{
			return CloudSyncResult.Failed("Failed to validate credentials");
		}

		var overlay = _overlayManager.GetById(overlayId);
		if (overlay == null)
		{
			return CloudSyncResult.Failed($"Overlay {overlayId} not found");
		}

		// Rejected before any export work; SyncAllAsync applies the same mode filter before
		// calling this method.
		if (overlay.Mode != Common.CustomOverlay.CustomOverlayMode.Static)
		{
			return CloudSyncResult.Failed("Only Static overlays can be synced to the cloud");
		}

		_logger.LogInformation("Uploading overlay {Name} to cloud", overlay.Name);

		try
		{
			// Step 1: Export the overlay to a stream
			var exportResult = await _packageService.ExportAsync(overlayId, cancellationToken);
			if (!exportResult.Success || exportResult.Stream == null)
			{
				return CloudSyncResult.Failed($"Failed to export overlay: {exportResult.ErrorMessage}");
			}

			// Step 2: Read stream into memory to compute hash and size
			await using var packageStream = exportResult.Stream;
			// The package is buffered in full because the same bytes feed the hash, the size, the
			// file count and the PUT body.
			var packageBytes = await ReadAllBytesAsync(packageStream, cancellationToken);
			var contentHash = ComputeHash(packageBytes);
			// A count of 0 means the bytes could not be read as a zip; the upload still goes ahead
			// with FileCount 0.
			var fileCount = CountFilesInZip(packageBytes);

			// Step 3: Request upload URL from server
			var uploadRequest = new CloudOverlayUploadRequest
			{
				ExistingCloudId = overlay.CloudId,
				Name = overlay.Name,
				Phase = overlay.Phase?.ToString(),
				ContentHash = contentHash,
				Size = packageBytes.Length,
				FileCount = fileCount
			};

			// Kept open for the confirm call in step 5 as well as the upload-URL request.
			using var client = _httpClientFactory.CreateClient(AWS_EXECUTE_API_CLIENT_NAME);

			var json = JsonSerializer.Serialize(uploadRequest, s_jsonOptions);
			var content = new StringContent(json, Encoding.UTF8, "application/json");

			var uploadUrlResponse = await client.PostAsync(
				new Uri(BaseUrl + OVERLAY_SYNC_PATH + "upload"),
				content,
				SERVICE_REGION.SystemName,
				SERVICE_EXECUTE_API,
				_awsCredentials,
				cancellationToken);

			if (!uploadUrlResponse.IsSuccessStatusCode)
			{
				// The error body is only logged; the returned message carries just the status
				// code.
				var error = await uploadUrlResponse.Content.ReadAsStringAsync(cancellationToken);
				_logger.LogError("Failed to get upload URL: {StatusCode} - {Error}", uploadUrlResponse.StatusCode, error);
				return CloudSyncResult.Failed($"Failed to get upload URL: {uploadUrlResponse.StatusCode}");
			}

			var uploadUrlResult = await uploadUrlResponse.Content.ReadFromJsonAsync<CloudOverlayUploadResponse>(s_jsonOptions, cancellationToken);
			if (uploadUrlResult == null)
			{
				return CloudSyncResult.Failed("Invalid upload response from server");
			}

			// Step 4: Upload to S3
			using var uploadClient = _httpClientFactory.CreateClient();
			// The raw package goes to the returned upload URL through the unnamed client, so no
			// API credentials are passed with it.
			using var uploadContent = new ByteArrayContent(packageBytes);
			uploadContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x.bb.lboverlay");

			var s3Response = await uploadClient.PutAsync(uploadUrlResult.UploadUrl, uploadContent, cancellationToken);

			if (!s3Response.IsSuccessStatusCode)
			{
				_logger.LogError("Failed to upload to S3: {StatusCode}", s3Response.StatusCode);
				return CloudSyncResult.Failed($"Failed to upload file: {s3Response.StatusCode}");
			}

			// Step 5: Confirm upload
			var confirmResponse = await client.PostAsync(
				new Uri(BaseUrl + OVERLAY_SYNC_PATH + $"confirm/{uploadUrlResult.Id}"),
				new StringContent("{}", Encoding.UTF8, "application/json"),
				SERVICE_REGION.SystemName,
				SERVICE_EXECUTE_API,
				_awsCredentials,
				cancellationToken);

			if (!confirmResponse.IsSuccessStatusCode)
			{
				// A failed confirm is only logged. The cloud id is still stored and the upload is
				// still reported as a success.
				_logger.LogWarning("Failed to confirm upload for {CloudId}, but file was uploaded", uploadUrlResult.Id);
			}

			// Update local overlay with cloud ID
			_overlayManager.SetCloudId(overlayId, uploadUrlResult.Id);

			_logger.LogInformation("Successfully uploaded overlay {Name} to cloud with ID {CloudId}", overlay.Name, uploadUrlResult.Id);
			return CloudSyncResult.Successful(syncedCount: 1);
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Error uploading overlay {OverlayId}", overlayId);
			// Any exception, including cancellation inside this block, becomes a failed result
			// instead of propagating.
			return CloudSyncResult.Failed($"Upload failed: {ex.Message}");
		}
	}

	/// <summary>
	/// Downloads an overlay from the cloud and imports it locally.
	/// </summary>
	public async Task<CloudSyncResult> DownloadOverlayAsync(string cloudId, CancellationToken cancellationToken = default)
	{
		var credentialsValid = await _validationService.ValidateAndRefreshAsync(cancellationToken);
		if (!credentialsValid)
		{
			return CloudSyncResult.Failed("Failed to validate credentials");
		}

		_logger.LogInformation("Downloading overlay {CloudId} from cloud", cloudId);

		try
		{
			using var client = _httpClientFactory.CreateClient(AWS_EXECUTE_API_CLIENT_NAME);

			// Step 1: Get download URL
			var downloadUrlResponse = await client.GetAsync(
				new Uri(BaseUrl + OVERLAY_SYNC_PATH + $"download/{cloudId}"),
				SERVICE_REGION.SystemName,
				SERVICE_EXECUTE_API,
				_awsCredentials,
				cancellationToken);

			if (!downloadUrlResponse.IsSuccessStatusCode)
			{
				_logger.LogError("Failed to get download URL for {CloudId}: {StatusCode}", cloudId, downloadUrlResponse.StatusCode);
				return CloudSyncResult.Failed($"Failed to get download URL: {downloadUrlResponse.StatusCode}");
			}

			var downloadUrlResult = await downloadUrlResponse.Content.ReadFromJsonAsync<CloudOverlayDownloadResponse>(s_jsonOptions, cancellationToken);
			if (downloadUrlResult == null)
			{
				return CloudSyncResult.Failed("Invalid download response from server");
			}

			// Step 2: Download file from S3
			using var downloadClient = _httpClientFactory.CreateClient();
			// The whole package is held in memory before the import runs.
			var packageBytes = await downloadClient.GetByteArrayAsync(downloadUrlResult.DownloadUrl, cancellationToken);

			// Step 3: Import the overlay package
			using var packageStream = new MemoryStream(packageBytes);
			var importResult = await _packageService.ImportAsync(packageStream, cancellationToken);

			// On a failed import no cloud id is recorded, so a later SyncAllAsync will try this
			// download again.
			if (!importResult.Success || importResult.Overlay == null)
			{
				return CloudSyncResult.Failed($"Failed to import overlay: {importResult.ErrorMessage}");
			}

			// Update local overlay with cloud ID
			_overlayManager.SetCloudId(importResult.Overlay.Id, cloudId);

			_logger.LogInformation("Successfully downloaded and imported overlay {Name} from cloud", importResult.Overlay.Name);
			return CloudSyncResult.Successful(syncedCount: 1);
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Error downloading overlay {CloudId}", cloudId);
			return CloudSyncResult.Failed($"Download failed: {ex.Message}");
		}
	}

	/// <summary>
	/// Syncs all static overlays bidirectionally with cloud.
	/// </summary>
	public async Task<CloudSyncResult> SyncAllAsync(CancellationToken cancellationToken = default)
	{
		var credentialsValid = await _validationService.ValidateAndRefreshAsync(cancellationToken);
		if (!credentialsValid)
		{
			return CloudSyncResult.Failed("Failed to validate credentials");
		}

		_logger.LogInformation("Starting full overlay cloud sync");

		// Get local overlays
		var localOverlays = _overlayManager.GetAll();

		// Get cloud overlays
		var cloudResponse = await ListCloudOverlaysAsync(cancellationToken);

		// synced counts successful uploads plus successful downloads. Problems with single
		// overlays are added to warnings and never fail the whole sync.
		var warnings = new List<string>();
		var synced = 0;

		// Upload all local static overlays
		foreach (var overlay in localOverlays.Where(o => o.Mode == CustomOverlayMode.Static))
		{
			// Throws out of SyncAllAsync on cancel. A cancel inside the try block of
			// UploadOverlayAsync instead comes back as a failed result and is recorded as a
			// warning.
			cancellationToken.ThrowIfCancellationRequested();

			try
			{
				// Every local static overlay is uploaded on each run, whether or not it already
				// has a CloudId; an existing id is sent as ExistingCloudId.
				var uploadResult = await UploadOverlayAsync(overlay.Id, cancellationToken);
				if (uploadResult.Success)
				{
					synced++;
				}
				else
				{
					warnings.Add($"Failed to upload {overlay.Name}: {uploadResult.ErrorMessage}");
				}
			}
			catch (Exception ex)
			{
				warnings.Add($"Error syncing {overlay.Name}: {ex.Message}");
			}
		}

		// Download cloud overlays that aren't local
		var localCloudIds = localOverlays
			.Where(o => o.CloudId != null)
			.Select(o => o.CloudId!)
			.ToHashSet(StringComparer.OrdinalIgnoreCase);

		// cloudResponse was listed before the uploads ran, so overlays first uploaded in this run
		// are not in it. Ids are compared without regard to case. Example: local CloudIds {"A1"}
		// and cloud ids "a1" and "b2" mean that only "b2" is downloaded.
		foreach (var cloudOverlay in cloudResponse.Overlays.Where(o => !localCloudIds.Contains(o.Id)))
		{
			cancellationToken.ThrowIfCancellationRequested();

			try
			{
				var downloadResult = await DownloadOverlayAsync(cloudOverlay.Id, cancellationToken);
				if (downloadResult.Success)
				{
					synced++;
				}
				else
				{
					warnings.Add($"Failed to download {cloudOverlay.Name}: {downloadResult.ErrorMessage}");
				}
			}
			catch (Exception ex)
			{
				warnings.Add($"Error downloading {cloudOverlay.Name}: {ex.Message}");
			}
		}

		_logger.LogInformation("Full overlay sync complete: {Synced} synced, {Warnings} warnings", synced, warnings.Count);
		// Reported as a success even when every item failed, so callers must inspect the warnings
		// to detect partial or total failure.
		return CloudSyncResult.Successful(syncedCount: synced, warnings: warnings);
	}

	// === Helper Methods ===

	private static async Task<byte[]> ReadAllBytesAsync(Stream stream, CancellationToken cancellationToken)
	{
		// Copies from the stream's current position to its end.
		using var ms = new MemoryStream();
		await stream.CopyToAsync(ms, cancellationToken);
		return ms.ToArray();
	}

	private static int CountFilesInZip(byte[] zipBytes)
	{
		try
		{
			using var ms = new MemoryStream(zipBytes);
			using var archive = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Read);
			// Entries whose names end in '/' are directory entries and are skipped. Example:
			// entries "img/", "img/a.png" and "overlay.json" give 2.
			return archive.Entries.Count(e => !e.FullName.EndsWith('/'));
		}
		catch
		{
			// Any read failure, such as bytes that are not a valid zip, gives 0 instead of an
			// exception.
			return 0;
		}
	}

	private static string ComputeHash(byte[] data)
	{
		var hash = System.Security.Cryptography.SHA256.HashData(data);
		// The lowercase hex form of a SHA-256 digest is always 64 characters long.
		return Convert.ToHexStringLower(hash);
	}
}
