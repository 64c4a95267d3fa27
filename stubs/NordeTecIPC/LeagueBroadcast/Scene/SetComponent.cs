// Stand-in for the maker's NordeTecIPC library (not served): a request to create or replace one component
// of one entity.
using FlatSharp;
using NordeTecIPC.LeagueBroadcast.Entity;

namespace NordeTecIPC.LeagueBroadcast.Scene;

public sealed class SetComponent : IFlatBufferSerializable
{
    public static FlatTableSerializer<SetComponent> Serializer { get; } = new();

    public ulong EntityId { get; set; }
    public Component Component { get; set; }

    ISerializer IFlatBufferSerializable.Serializer => Serializer;
}
