/*
 * Stores uploaded images under the hosted style folder and returns web URLs for them,
 * deduplicating by SHA-256 of the file content. On host start a background task scans the folder
 * and fills a hash-to-URL map. Imports with duplicate checking read and add to that map, and
 * deletions remove the file's hash from it. Each URL returned by an import, including a duplicate
 * hit, is pushed onto the persistent recently-uploaded list, which every access guards with one
 * lock. Named saves bypass both the hash map and the recent list.
 */
using System.Collections.Concurrent;
using System.Security.Cryptography;
using MiviDex.Common.Config;
using MiviDex.Common.Data.AppState;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services;

public class AssetManagerService : IAssetManager, IHostedService
{
    private readonly ILogger<AssetManagerService> _logger;
    private readonly string _rootAssetPath;

    /// <summary>
    /// Web-facing prefix for asset URLs, with a leading slash added; it is prepended when URLs are
    /// built and stripped when they are mapped back to disk paths.
    /// </summary>
    private readonly string _relativeAssetRoot;

    /// <summary>
    /// Maps the hex SHA-256 of file content to the asset's web URL; it is concurrent because the
    /// startup scan writes to it while imports may read and write it.
    /// </summary>
    private readonly ConcurrentDictionary<string, string> _assetCache;

    private readonly Lock _recentAssetsLock;

    private readonly PersistentDataCache _persistentDataCache;

    public AssetManagerService(ILogger<AssetManagerService> logger, PersistentDataCache persistentCache)
    {
        _logger = logger;
        _rootAssetPath = ConfigUtils.HostedStylePath;
        _relativeAssetRoot = "/" + ConfigUtils.RelativeHostedStylePath;
        _assetCache = new ConcurrentDictionary<string, string>();
        _recentAssetsLock = new Lock();
        _persistentDataCache = persistentCache;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        _logger.LogInformation("Starting background asset cache initialization...");

        // The scan is not awaited, so host startup is not held up by hashing every file; until it
        // ends, duplicate checks only see assets already hashed.
        Task.Run(async () => { await InitializeCacheAsync(cancellationToken); }, cancellationToken);

        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    private async Task InitializeCacheAsync(CancellationToken ct)
    {
        try
        {
            if (!Directory.Exists(_rootAssetPath))
            {
                Directory.CreateDirectory(_rootAssetPath);
                _logger.LogDebug("Created asset directory: {Path}", _rootAssetPath);
                // A freshly created folder is empty, so there is nothing to scan.
                return;
            }

            _logger.LogDebug("Scanning existing assets in {Path}...", _rootAssetPath);

            var files = Directory.GetFiles(_rootAssetPath, "*.*", SearchOption.AllDirectories);

            foreach (var file in files)
            {
                if (ct.IsCancellationRequested) return;

                var bytes = await File.ReadAllBytesAsync(file, ct);

                var hash = ComputeSha256(bytes);

                var webUrl = ConvertLocalPathToRelativeUrl(file);

                // TryAdd keeps the first URL seen for a hash, so identical files at several paths
                // map to whichever one the enumeration reached first.
                _assetCache.TryAdd(hash, webUrl);
            }
            
            _logger.LogInformation("Asset cache initialization complete. Loaded {Count} assets.", _assetCache.Count);
        }
        catch (Exception ex)
        {
            // Any failure, including cancellation during a read, ends the scan and leaves already
            // loaded entries in the map.
            _logger.LogError(ex, "Failed to initialize asset cache.");
        }
    }

    public async Task<string> ImportAssetAsync(string base64Data, string logicalPath, bool checkDuplicates = true, string? originalFileName = null)
    {
        var parsed = ParseBase64(base64Data);
        var bytes = parsed.Data;
        var format = parsed.Format;
        if (bytes == null || format == null) throw new ArgumentException("Invalid asset format");

        // Stays empty when checkDuplicates is false; the hash is then neither computed nor stored.
        string? hash = "";
        if (checkDuplicates)
        {
            hash = ComputeSha256(bytes);
            if (_assetCache.TryGetValue(hash, out var existingUrl))
            {
                _logger.LogDebug("Duplicate asset found. Returning existing URL: {Url}", existingUrl);
                // A duplicate still counts as a recent upload but is not written to disk again.
                AddRecentAsset(existingUrl);
                return existingUrl;
            }
        }
        
        string fileName;
        if (!string.IsNullOrWhiteSpace(originalFileName))
        {
            // Only the name part is kept, so directories in the supplied name are dropped; the
            // extension always comes from the parsed data format, not from the file name.
            var nameWithoutExt = Path.GetFileNameWithoutExtension(originalFileName);
            // Prevent path traversal
            nameWithoutExt = nameWithoutExt.Replace("..", "").Replace("/", "").Replace("\\", "");
            // Stripping can leave nothing, for example a name of ".." becomes empty, and a GUID is
            // used instead.
            if (string.IsNullOrWhiteSpace(nameWithoutExt))
            {
                nameWithoutExt = Guid.NewGuid().ToString();
            }
            fileName = $"{nameWithoutExt}.{format}";
        }
        else
        {
            var guid = Guid.NewGuid().ToString();
            fileName = $"{guid}.{format}";
        }
        var dirInfo = Path.Combine(_rootAssetPath, logicalPath.Replace('/', Path.DirectorySeparatorChar));
        Directory.CreateDirectory(dirInfo);
            
        var localFilePath = Path.Combine(dirInfo, fileName);

        // An existing file with the same name is overwritten.
        await File.WriteAllBytesAsync(localFilePath, bytes);
        
        // For example, logicalPath "icons/champ" and file "abc.png" give the prefix followed by
        // "/icons/champ/abc.png".
        var webUrl = $"{_relativeAssetRoot}/{logicalPath.Replace("\\", "/")}/{fileName}";

        if (checkDuplicates)
        {
            _assetCache.TryAdd(hash, webUrl);
        }

        AddRecentAsset(webUrl);
            
        _logger.LogInformation("New asset saved to {Url}", webUrl);
            
        return webUrl;
    }
    
    public async Task<(bool, string)> SaveNamedAssetAsync(string base64Data, string assetName, string logicalPath)
    {
        var parsed = ParseBase64(base64Data);
        var bytes = parsed.Data;
        var format = parsed.Format;
        // Unlike ImportAssetAsync, bad input yields (false, "") instead of an exception; on
        // success the second value is the extension used.
        if (bytes == null || format == null) return (false, "");
        
        var dirInfo = Path.Combine(_rootAssetPath, logicalPath.Replace('/', Path.DirectorySeparatorChar));
        Directory.CreateDirectory(dirInfo);
        
        var nameWithoutExt = Path.GetFileNameWithoutExtension(assetName);
        
        // The extension comes from the data, so saving "logo.jpg" with PNG data writes logo.png.
        var localFilePath = Path.Combine(dirInfo, $"{nameWithoutExt}.{format}");

        try
        {
            await File.WriteAllBytesAsync(localFilePath, bytes);
            _logger.LogInformation("Saving named asset to {iconUri}", localFilePath);
            return (true, format);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to save named asset");
            return (false, "");
        }
    }

    public async Task<bool> DeleteAssetAsync(string relativeUrl)
    {
        var localPath = ConvertRelativeUrlToLocalPath(relativeUrl);
        _logger.LogInformation("Deleting asset at {localPath}", localPath);
        
        if (!File.Exists(localPath))
        {
            _logger.LogWarning("Asset not found at {localPath}", localPath);
            return false;
        }

        try
        {
            // The map is keyed by content hash rather than URL, so the file must be read and
            // hashed before deletion to find its entry.
            var bytes = await File.ReadAllBytesAsync(localPath);
            var hash = ComputeSha256(bytes);
            
            _assetCache.TryRemove(hash, out _);

            File.Delete(localPath);
            
            RemoveRecentAsset(relativeUrl);

            _logger.LogDebug("Asset deleted.");
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to delete asset at {localPath}", localPath);
            return false;
        }
    }
    
    public List<string> GetRecentAssets(int count)
    {
        lock (_recentAssetsLock)
        {
            // Requests larger than the collection's Capacity are capped to it; a zero or negative
            // count yields an empty list.
            return _persistentDataCache.RecentlyUploadedAssets.Take(Math.Min(count, _persistentDataCache.RecentlyUploadedAssets.Capacity)).ToList();
        }
    }
    
    private (byte[]? Data, string? Format) ParseBase64(string base64)
    {
        try 
        {
            // Expects a data URL such as "data:image/png;base64,AAAA": the header before the comma
            // gives the format "png" (text after '/' up to ';'), and the part after the comma is
            // decoded.
            var parts = base64.Split(',');
            if (parts.Length < 2)
            {
                _logger.LogWarning("Invalid base64 string: missing comma separator.");
                return (null, null);
            }
            var formatSection = parts[0].Split('/')[1];
            var format = formatSection.Split(';')[0];

            // The MIME subtype svg+xml becomes the file extension svg.
            if (format == "svg+xml")
            {
                format = "svg";
            }

            var data = Convert.FromBase64String(parts[1]);
            return (data, format);
        }
        catch (Exception e)
        {
            // A header without '/' or invalid Base64 throws inside the try and is reported as
            // (null, null), the same as the missing-comma case.
            _logger.LogError(e, "Failed to parse base64 string");
            return (null, null);
        }
    }
    
    
    private static string ComputeSha256(byte[] data)
    {
        var hashBytes = SHA256.HashData(data);
        // Uppercase hex text, 64 characters for the 32-byte digest.
        return Convert.ToHexString(hashBytes);
    }

    private string ConvertLocalPathToRelativeUrl(string localPath)
    {
        var relativePath = Path.GetRelativePath(_rootAssetPath, localPath);
        
        // Backslashes become slashes, so URLs built from Windows paths match those built by
        // ImportAssetAsync.
        return _relativeAssetRoot + "/" + relativePath.Replace("\\", "/");
    }

    private string ConvertRelativeUrlToLocalPath(string relativeUrl)
    {
        // URLs that carry the asset prefix have it removed; others are treated as already relative
        // to the root.
        var cleanUrl = relativeUrl.StartsWith(_relativeAssetRoot) 
            ? relativeUrl.Substring(_relativeAssetRoot.Length) 
            : relativeUrl;

        var pathPart = cleanUrl.TrimStart('/').Replace('/', Path.DirectorySeparatorChar);
        
        return Path.Combine(_rootAssetPath, pathPart);
    }

    private void AddRecentAsset(string relativeUrl)
    {
        lock (_recentAssetsLock)
        {
            _persistentDataCache.RecentlyUploadedAssets.PushBack(relativeUrl);
        }
    }

    private bool RemoveRecentAsset(string relativeUrl)
    {
        lock (_recentAssetsLock)
        {
            return _persistentDataCache.RecentlyUploadedAssets.TryRemove(relativeUrl);
        }
    }
}
