/*
 * Contract for assets: import base64 data under a logical path with optional duplicate checking,
 * delete by relative URL, save a named asset and get its SHA-256, and list a given number of
 * recent assets.
 */
namespace MiviDex.Web.Services;

public interface IAssetManager
{
    Task<string> ImportAssetAsync(string base64Data, string logicalPath, bool checkDuplicates = true, string? originalFileName = null);
    Task<bool> DeleteAssetAsync(string relativeUrl);
    Task<(bool success, string sha256)> SaveNamedAssetAsync(string base64Data, string assetName, string logicalPath);
    List<string> GetRecentAssets(int count);
}
