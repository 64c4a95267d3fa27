// Stand-in for the maker's Farsight.BBObject scene library (not served): a saved entity that can be placed again.
namespace Farsight.BBObject;

public sealed class Prefab
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string EntityDataJson { get; set; } = "";
    public DateTime CreatedAt { get; set; }
}
