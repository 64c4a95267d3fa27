using System.Text.Json.Serialization;

namespace MiviDex.GameLib.Replay.Data;

/// <summary>
/// A position or rotation key of a sequence track; blend names how the game eases to the next key.
/// </summary>
public class SequenceVector3Value : ITimeComparable
{
    [JsonPropertyName("time")]
    public float Time { get; set; }

    [JsonPropertyName("value")]
    public SequenceVector3 Value { get; set; } = new();

    [JsonPropertyName("blend")]
    public string Blend { get; set; } = "linear";
}
