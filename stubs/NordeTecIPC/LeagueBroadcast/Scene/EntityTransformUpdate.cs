// Stand-in for the maker's NordeTecIPC library (not served): the new transform of one entity.
using NordeTecIPC.LeagueBroadcast.Entity;

namespace NordeTecIPC.LeagueBroadcast.Scene;

public sealed class EntityTransformUpdate
{
    public ulong EntityId { get; set; }
    public ComponentTransform Transform { get; set; } = new();
}
