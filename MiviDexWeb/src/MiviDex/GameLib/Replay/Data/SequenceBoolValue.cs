using System.Text.Json.Serialization;

namespace MiviDex.GameLib.Replay.Data;

/// <summary>
/// A bool key of a sequence track; blend names how the game eases from this key to the next.
/// </summary>
public class SequenceBoolValue : ITimeComparable
{
    [JsonPropertyName("time")]
    public float Time { get; set; }

    [JsonPropertyName("value")]
    public bool Value { get; set; }

    [JsonPropertyName("blend")]
    public string Blend { get; set; } = "linear";
}
