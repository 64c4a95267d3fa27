using System.Text.Json.Serialization;

namespace MiviDex.GameLib.Replay.Data;

/// <summary>
/// A colour with channels from 0 to 1.
/// </summary>
public class SequenceColor
{
    [JsonPropertyName("r")]
    public float R { get; set; }

    [JsonPropertyName("g")]
    public float G { get; set; }

    [JsonPropertyName("b")]
    public float B { get; set; }

    [JsonPropertyName("a")]
    public float A { get; set; } = 1f;
}
