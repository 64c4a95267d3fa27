// Stand-in for the maker's NordeTecIPC library (not served): components of one entity changed.
using NordeTecIPC.LeagueBroadcast.Entity;

namespace NordeTecIPC.LeagueBroadcast.Scene;

public sealed class SceneEntityChanged
{
    public uint SceneId { get; set; }
    public ulong EntityId { get; set; }
    public IList<Component>? ChangedComponents { get; set; }
}
