// Stand-in for the maker's Farsight.BBObject scene library (not served): the form in which a scene is kept on disk.
using NordeTecIPC.LeagueBroadcast.Entity;

namespace Farsight.BBObject;

public sealed class SceneFile
{
    public string Name { get; set; } = "";
    public bool IsActive { get; set; }
    public int ZOrder { get; set; }
    public ulong NextEntityId { get; set; } = 1;
    public List<EntityRecord> Entities { get; set; } = new();
}
