using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;
using MiviDex.Rpc.Contracts.Generated;
using MiviDex.Common.Config;

namespace MiviDex.Web.Services.HostedData;

/// <summary>
/// Local disk cache + prefetcher for hosted-data assets (icons and uploaded images).
/// The React grid requests local paths synchronously, so it can never wait on a network fetch:
/// row ingestion calls <see cref="IngestAsset"/> to learn asset → key/size, and <see cref="ResolveIconPath"/>
/// serves whatever is already cached and kicks off a background download for the rest.
///
/// Downloads are two-step: permission-gated URL issue over the
/// CommandChannel (<c>hostedasset.get_asset_download</c>), then a plain HTTP GET of the presigned
/// URL. Files are written atomically (temp + rename) so a half-downloaded file is never
/// served, and valid entries are skipped by size match.
/// </summary>
public sealed class HostedAssetCache
{
    private const string AssetsSubfolder = "hosted-assets";

    /// <summary>Virtual URL prefix the React grid expands into a cache path.</summary>
    private const string CacheUriPrefix = "cache/hosted-assets/";

    private readonly IBroadcastRpcConnection _hub;
    private readonly ILogger<HostedAssetCache> _logger;
    private readonly HttpClient _http;
    private readonly string _assetRoot;

    // Tracked by ingestion so metadata stays bounded by what rows actually reference.
    private readonly ConcurrentDictionary<long, AssetMeta> _metadata = new();
    private readonly object _prefetchLock = new();
    private readonly Dictionary<long, Task> _inFlight = new();

    /// <summary>Raised (background thread) when an asset finishes downloading and is servable.</summary>
    public event Action<long>? AssetReady;

    /// <summary>The currently active workspace, used as the target of uploads.</summary>
    private volatile string? _activeWorkspaceId;

    public HostedAssetCache(IBroadcastRpcConnection hub, ILogger<HostedAssetCache> logger, HttpClient? httpClient = null, string? hostedDataRootOverride = null)
    {
        _hub = hub;
        _logger = logger;
        // Without an injected client the cache creates its own for the presigned-URL requests.
        _http = httpClient ?? new HttpClient();
        var root = hostedDataRootOverride ?? ConfigUtils.HostedDataPath;
        _assetRoot = Path.Combine(root, AssetsSubfolder);
    }

    /// <summary>True once any asset metadata is known (enables subscribing to the asset view).</summary>
    public bool HasAnyAsset => !_metadata.IsEmpty;

    /// <summary>Called by the folder session when a mint adopts a workspace.</summary>
    public void SetActiveWorkspace(string? workspaceId) => _activeWorkspaceId = workspaceId;

    /// <summary>Record metadata for a batch of asset rows (called on row ingestion).</summary>
    public void IngestAssets(IEnumerable<HostedAssetDto> assets)
    {
        foreach (var asset in assets)
            IngestAsset(asset);
    }

    /// <summary>
    /// Record a single asset row as streamed. Deletions drop the metadata and leave any cached file
    /// in place.
    /// </summary>
    public void IngestAsset(HostedAssetDto asset)
    {
        if (asset.IsDeleted)
        {
            // The cached file stays on disk; without metadata, ResolveIconPath returns null for
            // this id.
            _metadata.TryRemove(asset.AssetId, out _);
            return;
        }
        _metadata[asset.AssetId] = new AssetMeta(asset.WorkspaceId, asset.MimeType, asset.ContentHash, asset.SizeBytes);
    }

    /// <summary>
    /// Resolve an asset to a cache URL the React grid can render. If the file is not cached (or its
    /// size does not match), a background prefetch is started and
    /// <see cref="AssetReady"/> fires on completion.
    /// </summary>
    /// <returns>A <c>cache/hosted-assets/{id}.{ext}</c> path, or null when the asset id is 0/unknown.</returns>
    public string? ResolveIconPath(long assetId)
    {
        // Zero means "no asset" and never triggers a download.
        if (assetId == 0)
            return null;
        if (!_metadata.TryGetValue(assetId, out var meta))
            return null;

        var ext = ExtForMime(meta.MimeType);
        var file = Path.Combine(_assetRoot, $"{assetId}.{ext}");
        // A missing file or a size mismatch starts a fire-and-forget download; PrefetchCoreAsync
        // catches its own failures.
        if (!FileMatches(file, meta.SizeBytes))
            _ = PrefetchAsync(assetId);

        // The path is returned even when the file is not there yet; the grid can re-render once
        // AssetReady fires for this id.
        return $"{CacheUriPrefix}{assetId}.{ext}";
    }

    /// <summary>Ensure an asset is present on disk (downloading it if needed), e.g. ahead of a tiled render.</summary>
    public Task PrefetchAsync(long assetId)
    {
        if (!_metadata.TryGetValue(assetId, out var meta))
            return Task.CompletedTask;

        var ext = ExtForMime(meta.MimeType);
        var file = Path.Combine(_assetRoot, $"{assetId}.{ext}");
        if (FileMatches(file, meta.SizeBytes))
            return Task.CompletedTask;

        lock (_prefetchLock)
        {
            // Concurrent requests for the same id share one download instead of starting another.
            if (_inFlight.TryGetValue(assetId, out var inFlight))
                return inFlight;
            var task = PrefetchCoreAsync(assetId, meta, file);
            if (!task.IsCompleted)
                _inFlight[assetId] = task;
            return task;
        }
    }

    private async Task PrefetchCoreAsync(long assetId, AssetMeta meta, string file)
    {
        try
        {
            var client = _hub.RpcClient;
            // Without a connection nothing is fetched; a later resolve or prefetch tries again.
            if (client == null || !client.IsConnected)
            {
                _logger.LogDebug("[HostedAssetCache] Skipping prefetch of asset {AssetId}: not connected", assetId);
                return;
            }

            // Step one: the server decides access and issues a presigned URL for this workspace
            // and asset.
            var download = await client.CallAsync<HostedAssetDownloadDto>(
                "hostedasset.get_asset_download",
                new GetAssetDownload_Args
                {
                    Args = new HostedAssetDownloadArgsDto
                    {
                        WorkspaceId = meta.WorkspaceId,
                        AssetId = assetId
                    }
                }).ConfigureAwait(false);

            if (string.IsNullOrEmpty(download.DownloadUrl))
            {
                _logger.LogWarning("[HostedAssetCache] Asset {AssetId} has no download url", assetId);
                return;
            }

            // Step two: a plain GET; the presigned URL itself carries the authorization.
            var bytes = await _http.GetByteArrayAsync(download.DownloadUrl).ConfigureAwait(false);
            await WriteAtomicAsync(file, bytes).ConfigureAwait(false);
            _logger.LogDebug("[HostedAssetCache] Prefetched asset {AssetId} ({Bytes} bytes) -> {File}", assetId, bytes.Length, file);
            // Raised only after the atomic write, so a listener that reads the file sees it
            // complete.
            AssetReady?.Invoke(assetId);
        }
        catch (Exception ex)
        {
            // Failures are logged, not rethrown, because callers often discard this task.
            _logger.LogWarning(ex, "[HostedAssetCache] Prefetch of asset {AssetId} failed", assetId);
        }
        finally
        {
            // Always removed, even on failure, so a later call can retry the download.
            lock (_prefetchLock)
                _inFlight.Remove(assetId);
        }
    }

    /// <summary>
    /// Download an asset's bytes over the CommandChannel + HTTP (the same two-step flow as
    /// <see cref="PrefetchCoreAsync"/>), returning the content type alongside the bytes.
    /// </summary>
    /// <returns>(bytes, mimeType), or null when the asset has no download url.</returns>
    public async Task<(byte[] Bytes, string MimeType)?> DownloadBytesAsync(long assetId, string workspaceId, CancellationToken ct = default)
    {
        // Ids of zero or below are not requested from the server.
        if (assetId <= 0)
            return null;

        var client = _hub.RpcClient;
        if (client == null || !client.IsConnected)
            return null;

        var download = await client.CallAsync<HostedAssetDownloadDto>(
            "hostedasset.get_asset_download",
            new GetAssetDownload_Args
            {
                Args = new HostedAssetDownloadArgsDto { WorkspaceId = workspaceId, AssetId = assetId }
            }, ct).ConfigureAwait(false);

        if (string.IsNullOrEmpty(download.DownloadUrl))
            return null;

        // These bytes are returned to the caller only; nothing is written to the disk cache.
        var bytes = await _http.GetByteArrayAsync(download.DownloadUrl, ct).ConfigureAwait(false);
        return (bytes, download.MimeType);
    }

    /// <summary>Upload an image through the two-step descriptor pair: create a slot (dedup may
    /// return an existing asset id; a validation / quota rejection throws
    /// <see cref="HostedAssetUploadException"/> carrying the server's conflict code), then PUT the
    /// bytes to the short-lived presigned URL and confirm the upload.</summary>
    public async Task<long> UploadAsync(byte[] bytes, string mimeType, CancellationToken ct = default)
    {
        var workspaceId = _activeWorkspaceId;
        if (string.IsNullOrEmpty(workspaceId))
            throw new InvalidOperationException("No active hosted workspace; cannot upload an asset.");
        var client = _hub.RpcClient
            ?? throw new RpcException(503, "Not connected to the Broadcast Server");

        // A lowercase hex SHA-256 of the content goes to the server with the slot request.
        var hash = Convert.ToHexStringLower(SHA256.HashData(bytes));
        // A new key on each call, so a retried UploadAsync requests a new slot rather than
        // replaying the old one.
        var idempotencyKey = Guid.NewGuid().ToString("N");

        var slot = await client.CallAsync<HostedAssetUploadDto>(
            "hostedasset.create_asset_upload",
            new CreateAssetUpload_Args
            {
                Request = new HostedAssetUploadRequestDto
                {
                    WorkspaceId = workspaceId,
                    IdempotencyKey = idempotencyKey,
                    ContentHash = hash,
                    MimeType = mimeType,
                    SizeBytes = bytes.LongLength,
                }
            }, ct).ConfigureAwait(false);

        if (!slot.Success)
            throw new HostedAssetUploadException(slot.ConflictCode, slot.Message);

        // When the server reports the content already exists, both the PUT and the confirm are
        // skipped and the existing id is used.
        if (!slot.AlreadyExists)
        {
            using var put = new HttpRequestMessage(HttpMethod.Put, slot.UploadUrl)
            {
                Content = new ByteArrayContent(bytes)
            };
            // An unparseable MIME type means the PUT goes out with no Content-Type header.
            if (MediaTypeHeaderValue.TryParse(mimeType, out var contentType))
                put.Content.Headers.ContentType = contentType;
            using var response = await _http.SendAsync(put, ct).ConfigureAwait(false);
            // A failed PUT throws here, before the confirm call, so an unconfirmed slot is never
            // remembered locally.
            response.EnsureSuccessStatusCode();

            var confirm = await client.CallAsync<HostedMutationResultDto>(
                "hostedasset.confirm_asset_upload",
                new ConfirmAssetUpload_Args
                {
                    Confirm = new HostedAssetConfirmDto
                    {
                        WorkspaceId = workspaceId,
                        IdempotencyKey = Guid.NewGuid().ToString("N"),
                        AssetId = slot.AssetId,
                    }
                }, ct).ConfigureAwait(false);
            if (!confirm.Success)
                throw new HostedAssetUploadException(confirm.ConflictCode, confirm.Message);
        }

        // Seed the metadata cache so any surface that renders the asset resolves it immediately.
        RememberCommitted(workspaceId, slot.AssetId, hash, mimeType, bytes.LongLength);
        return slot.AssetId;
    }

    /// <summary>Drop cached asset state for a workspace switch (files on disk are kept).</summary>
    public void Reset()
    {
        // Only metadata and in-flight tracking are cleared; downloads already running still finish
        // and write their files.
        _metadata.Clear();
        lock (_prefetchLock)
            _inFlight.Clear();
    }

    private void RememberCommitted(string workspaceId, long assetId, string contentHash, string mimeType, long sizeBytes)
    {
        _metadata[assetId] = new AssetMeta(workspaceId, mimeType, contentHash, sizeBytes);
    }

    private static bool FileMatches(string file, long expectedSize)
    {
        try
        {
            var info = new FileInfo(file);
            // Validity is checked by byte length only; content with the same size but different
            // bytes counts as a match.
            return info.Exists && info.Length == expectedSize;
        }
        catch
        {
            return false;
        }
    }

    private static async Task WriteAtomicAsync(string file, byte[] bytes)
    {
        var dir = Path.GetDirectoryName(file)!;
        Directory.CreateDirectory(dir);
        // The temp file is unique and sits in the target directory, so the move stays on one
        // volume and parallel writes never share a temp name.
        var tmp = Path.Combine(dir, $".{Guid.NewGuid():N}.tmp");
        await File.WriteAllBytesAsync(tmp, bytes).ConfigureAwait(false);
        File.Move(tmp, file, overwrite: true);
    }

    /// <summary>
    /// A null or unrecognized MIME type maps to "bin", so it still gets a stable cache file name.
    /// </summary>
    private static string ExtForMime(string mimeType) => (mimeType ?? "").ToLowerInvariant() switch
    {
        "image/png" => "png",
        "image/jpeg" => "jpg",
        "image/webp" => "webp",
        "image/gif" => "gif",
        _ => "bin",
    };

    private sealed record AssetMeta(string WorkspaceId, string MimeType, string ContentHash, long SizeBytes);
}

public sealed class HostedAssetUploadException : Exception
{
    public HostedAssetUploadException(string? conflictCode, string? message)
        : base(string.IsNullOrEmpty(message) ? conflictCode : message) => ConflictCode = conflictCode;

    public string? ConflictCode { get; }
}
