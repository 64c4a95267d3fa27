// Stand-in for the maker's Farsight.BBObject scene library (not served): one asset file of the scene library.
namespace Farsight.BBObject;

/// <param name="Name">File name without folder.</param>
/// <param name="FolderPath">Folder below the asset type's folder, "" at its top.</param>
public sealed record SceneAsset(SceneAssetType Type, string Name, string FolderPath, long Size, string FullPath);
