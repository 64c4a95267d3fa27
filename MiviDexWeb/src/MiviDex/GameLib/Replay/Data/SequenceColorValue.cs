using System.Text.Json.Serialization;

namespace MiviDex.GameLib.Replay.Data;

/// <summary>
/// A colour key of a sequence track; blend names how the game eases to the next key.
/// </summary>
public class SequenceColorValue : ITimeComparable
{
    [JsonPropertyName("time")]
    public float Time { get; set; }

    [JsonPropertyName("value")]
    public SequenceColor Value { get; set; } = new();

    [JsonPropertyName("blend")]
    public string Blend { get; set; } = "linear";
}
