// Stand-in for the maker's NordeTecIPC library (not served): one scene entity with its components.
namespace NordeTecIPC.LeagueBroadcast.Entity;

public sealed class EntityRecord
{
    public ulong Id { get; set; }
    public string Name { get; set; } = "";
    public IList<Component>? Components { get; set; } = new List<Component>();
}
