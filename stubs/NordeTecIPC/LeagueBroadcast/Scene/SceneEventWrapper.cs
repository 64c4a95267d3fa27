// Stand-in for the maker's NordeTecIPC library (not served): the envelope in which scene events travel.
using FlatSharp;

namespace NordeTecIPC.LeagueBroadcast.Scene;

public sealed class SceneEventWrapper : IFlatBufferSerializable
{
    public static FlatTableSerializer<SceneEventWrapper> Serializer { get; } = new();

    public SceneEvent? Event { get; set; }

    ISerializer IFlatBufferSerializable.Serializer => Serializer;
}
