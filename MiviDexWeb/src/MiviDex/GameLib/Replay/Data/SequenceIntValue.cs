using System.Text.Json.Serialization;

namespace MiviDex.GameLib.Replay.Data;

/// <summary>
/// A int key of a sequence track; blend names how the game eases from this key to the next.
/// </summary>
public class SequenceIntValue : ITimeComparable
{
    [JsonPropertyName("time")]
    public float Time { get; set; }

    [JsonPropertyName("value")]
    public int Value { get; set; }

    [JsonPropertyName("blend")]
    public string Blend { get; set; } = "linear";
}
