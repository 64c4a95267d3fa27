// Stand-in for the maker's NordeTecIPC library (not served): one prop of a cinematic (a bound text, a
// logo billboard or a player video) with its keyframed tracks.
using System.Text.Json.Serialization;
using FlatSharp;

namespace NordeTecIPC.LeagueBroadcast.Cinematics;

public class CinematicProp : IFlatBufferSerializable
{
    public string? Id { get; set; }
    public CinematicPropKind Kind { get; set; }

    /// <summary>The text of a bound text, or the data binding it shows ("team.blue.name").</summary>
    public string? Text { get; set; }

    /// <summary>The image or video the prop shows.</summary>
    public string? Source { get; set; }

    public string? Font { get; set; }

    /// <summary>The prop's style as the editor sends it (JSON).</summary>
    public string? Style { get; set; }

    /// <summary>The player a bound prop follows: team 0/1, player 0-4.</summary>
    public byte TeamSlot { get; set; }
    public byte PlayerSlot { get; set; }

    public IList<CinematicTrack>? Tracks { get; set; }

    [JsonIgnore]
    public ISerializer Serializer => CinematicWireSerializer.Instance;
}
