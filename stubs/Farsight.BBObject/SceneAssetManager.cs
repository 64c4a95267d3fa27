// Stand-in for the maker's Farsight.BBObject scene library (not served): the decal, font and model files of the scene
// library, kept in their folders.
namespace Farsight.BBObject;

public sealed class SceneAssetManager
{
    private readonly SceneLibraryPaths _paths;
    private readonly object _lock = new();
    private List<SceneAsset> _assets = new();

    public SceneAssetManager(SceneLibraryPaths paths)
    {
        _paths = paths;
    }

    /// <summary>Reads the asset folders again, making each folder that is missing.</summary>
    public void LoadExistingAssets()
    {
        var assets = new List<SceneAsset>();
        foreach (var type in Enum.GetValues<SceneAssetType>())
        {
            var root = _paths.GetAssetDirectory(type);
            Directory.CreateDirectory(root);
            foreach (var file in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
            {
                var folder = Path.GetRelativePath(root, Path.GetDirectoryName(file)!).Replace('\\', '/');
                assets.Add(new SceneAsset(type, Path.GetFileName(file), folder == "." ? "" : folder, new FileInfo(file).Length, file));
            }
        }

        lock (_lock)
            _assets = assets;
    }

    public IReadOnlyList<SceneAsset> GetAssets(SceneAssetType type)
    {
        lock (_lock)
            return _assets.Where(a => a.Type == type).OrderBy(a => a.FolderPath).ThenBy(a => a.Name).ToList();
    }

    public SceneAsset? Find(SceneAssetType type, string name)
    {
        lock (_lock)
            return _assets.FirstOrDefault(a => a.Type == type &&
                (string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase) ||
                 string.Equals(Path.GetFileNameWithoutExtension(a.Name), name, StringComparison.OrdinalIgnoreCase)));
    }

    public async Task<SceneAsset> AddAsync(SceneAssetType type, string fileName, byte[] content, string? folderPath)
    {
        var name = Path.GetFileName(fileName);
        if (string.IsNullOrWhiteSpace(name))
            throw new ArgumentException("A file name is required.", nameof(fileName));
        var directory = ResolveFolder(type, folderPath ?? "");
        Directory.CreateDirectory(directory);
        await File.WriteAllBytesAsync(Path.Combine(directory, name), content);
        LoadExistingAssets();
        return Find(type, name)!;
    }

    public IReadOnlyList<string> GetFolders(SceneAssetType type)
    {
        var root = _paths.GetAssetDirectory(type);
        if (!Directory.Exists(root))
            return [];
        return Directory.EnumerateDirectories(root, "*", SearchOption.AllDirectories)
            .Select(d => Path.GetRelativePath(root, d).Replace('\\', '/'))
            .OrderBy(d => d)
            .ToList();
    }

    public void CreateFolder(SceneAssetType type, string folderPath) => Directory.CreateDirectory(ResolveFolder(type, folderPath));

    /// <summary>Deletes a folder with the assets in it.</summary>
    public void DeleteFolder(SceneAssetType type, string folderPath)
    {
        var directory = ResolveFolder(type, folderPath);
        if (directory == Path.GetFullPath(_paths.GetAssetDirectory(type)))
            throw new ArgumentException("The asset root cannot be deleted.", nameof(folderPath));
        if (Directory.Exists(directory))
            Directory.Delete(directory, true);
        LoadExistingAssets();
    }

    private string ResolveFolder(SceneAssetType type, string folderPath)
    {
        var root = Path.GetFullPath(_paths.GetAssetDirectory(type));
        var full = Path.GetFullPath(Path.Combine(root, folderPath.Trim('/', '\\')));
        if (full != root && !full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            throw new ArgumentException("The folder lies outside the asset library.", nameof(folderPath));
        return full;
    }
}
