// Stand-in for the maker's Farsight.BBObject scene library (not served): the kinds of scene assets.
namespace Farsight.BBObject;

public enum SceneAssetType
{
    Decal,
    Font,
    Model,
}
