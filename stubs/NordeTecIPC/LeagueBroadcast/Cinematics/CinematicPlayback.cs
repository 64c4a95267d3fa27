// Stand-in for the maker's NordeTecIPC library (not served): where cinematic playback stands, as the
// desktop and the companion read it.
using System.Text.Json.Serialization;
using FlatSharp;

namespace NordeTecIPC.LeagueBroadcast.Cinematics;

public class CinematicPlayback : IFlatBufferSerializable
{
    /// <summary>The cinematic armed or playing; empty when none.</summary>
    public string CinematicId { get; set; } = "";
    public bool Armed { get; set; }
    public bool Playing { get; set; }
    public bool Completed { get; set; }

    /// <summary>Seconds on the cinematic's clock, and its length.</summary>
    public float Time { get; set; }
    public float Duration { get; set; }

    [JsonIgnore]
    public ISerializer Serializer => CinematicWireSerializer.Instance;
}
