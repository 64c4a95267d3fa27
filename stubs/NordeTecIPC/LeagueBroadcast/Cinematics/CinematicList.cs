// Stand-in for the maker's NordeTecIPC library (not served): the cinematic library as one message.
using System.Text.Json.Serialization;
using FlatSharp;

namespace NordeTecIPC.LeagueBroadcast.Cinematics;

public class CinematicList : IFlatBufferSerializable
{
    public IList<Cinematic>? Cinematics { get; set; }

    [JsonIgnore]
    public ISerializer Serializer => CinematicWireSerializer.Instance;
}
