// Stand-in for the maker's NordeTecIPC library (not served): a cinematic as the game's module plays it,
// its props and the camera sequence it flies.
using System.Text.Json.Serialization;
using FlatSharp;

namespace NordeTecIPC.LeagueBroadcast.Cinematics;

public class Cinematic : IFlatBufferSerializable
{
    public string? Id { get; set; }
    public string? Name { get; set; }

    /// <summary>Name of the camera sequence the cinematic flies; null when it has none.</summary>
    public string? CameraSequenceName { get; set; }

    public IList<CinematicProp>? Props { get; set; }

    [JsonIgnore]
    public ISerializer Serializer => CinematicWireSerializer.Instance;
}
