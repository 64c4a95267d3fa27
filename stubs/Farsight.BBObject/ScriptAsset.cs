// Stand-in for the maker's Farsight.BBObject scene library (not served): one AngelScript file of the shared script
// library.
namespace Farsight.BBObject;

public sealed class ScriptAsset
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string Content { get; set; } = "";
}
