// Stand-in for the maker's Farsight.BBObject scene library (not served): the folders of the scene library.
namespace Farsight.BBObject;

public sealed class SceneLibraryPaths
{
    public SceneLibraryPaths(string root)
    {
        Root = root;
    }

    public string Root { get; }
    public string ScenesDirectory => Path.Combine(Root, "Scenes");
    public string ScriptDirectory => Path.Combine(Root, "Scripts");
    public string PrefabDirectory => Path.Combine(Root, "Prefabs");
    public string FontDirectory => Path.Combine(Root, "Fonts");
    public string DecalDirectory => Path.Combine(Root, "Decals");
    public string ModelDirectory => Path.Combine(Root, "Models");

    public string GetAssetDirectory(SceneAssetType type) => type switch
    {
        SceneAssetType.Decal => DecalDirectory,
        SceneAssetType.Font => FontDirectory,
        SceneAssetType.Model => ModelDirectory,
        _ => throw new ArgumentOutOfRangeException(nameof(type))
    };
}
