using System.Collections;
using System.Text.Json.Serialization;

namespace MiviDex.GameLib.Replay.Data;

/// <summary>
/// A camera sequence as the game's replay API plays it: one keyed track a render property. A track
/// left null is not driven by the sequence.
/// </summary>
public class Sequence
{
    /// <summary>
    /// The JSON names are the keys the replay API uses. Changing one makes that track neither sent
    /// nor read.
    /// </summary>
    [JsonPropertyName("cameraPosition")]
    public ReplayItemList<SequenceVector3Value>? CameraPosition { get; set; }

    [JsonPropertyName("cameraRotation")]
    public ReplayItemList<SequenceVector3Value>? CameraRotation { get; set; }

    [JsonPropertyName("fieldOfView")]
    public ReplayItemList<SequenceFloatValue>? FieldOfView { get; set; }

    [JsonPropertyName("nearClip")]
    public ReplayItemList<SequenceFloatValue>? NearClip { get; set; }

    [JsonPropertyName("farClip")]
    public ReplayItemList<SequenceFloatValue>? FarClip { get; set; }

    [JsonPropertyName("playbackSpeed")]
    public ReplayItemList<SequenceFloatValue>? PlaybackSpeed { get; set; }

    [JsonPropertyName("navGridOffset")]
    public ReplayItemList<SequenceFloatValue>? NavGridOffset { get; set; }

    [JsonPropertyName("skyboxRotation")]
    public ReplayItemList<SequenceFloatValue>? SkyboxRotation { get; set; }

    [JsonPropertyName("skyboxOffset")]
    public ReplayItemList<SequenceFloatValue>? SkyboxOffset { get; set; }

    [JsonPropertyName("depthFogEnabled")]
    public ReplayItemList<SequenceBoolValue>? DepthFogEnabled { get; set; }

    [JsonPropertyName("depthFogStart")]
    public ReplayItemList<SequenceFloatValue>? DepthFogStart { get; set; }

    [JsonPropertyName("depthFogEnd")]
    public ReplayItemList<SequenceFloatValue>? DepthFogEnd { get; set; }

    [JsonPropertyName("depthFogIntensity")]
    public ReplayItemList<SequenceFloatValue>? DepthFogIntensity { get; set; }

    [JsonPropertyName("depthFogColor")]
    public ReplayItemList<SequenceColorValue>? DepthFogColor { get; set; }

    [JsonPropertyName("heightFogEnabled")]
    public ReplayItemList<SequenceBoolValue>? HeightFogEnabled { get; set; }

    [JsonPropertyName("heightFogStart")]
    public ReplayItemList<SequenceFloatValue>? HeightFogStart { get; set; }

    [JsonPropertyName("heightFogEnd")]
    public ReplayItemList<SequenceFloatValue>? HeightFogEnd { get; set; }

    [JsonPropertyName("heightFogIntensity")]
    public ReplayItemList<SequenceFloatValue>? HeightFogIntensity { get; set; }

    [JsonPropertyName("heightFogColor")]
    public ReplayItemList<SequenceColorValue>? HeightFogColor { get; set; }

    [JsonPropertyName("depthOfFieldEnabled")]
    public ReplayItemList<SequenceBoolValue>? DepthOfFieldEnabled { get; set; }

    [JsonPropertyName("depthOfFieldCircle")]
    public ReplayItemList<SequenceFloatValue>? DepthOfFieldCircle { get; set; }

    [JsonPropertyName("depthOfFieldWidth")]
    public ReplayItemList<SequenceFloatValue>? DepthOfFieldWidth { get; set; }

    [JsonPropertyName("depthOfFieldNear")]
    public ReplayItemList<SequenceFloatValue>? DepthOfFieldNear { get; set; }

    [JsonPropertyName("depthOfFieldMid")]
    public ReplayItemList<SequenceFloatValue>? DepthOfFieldMid { get; set; }

    [JsonPropertyName("depthOfFieldFar")]
    public ReplayItemList<SequenceFloatValue>? DepthOfFieldFar { get; set; }

    /// <summary>The earliest key time of all tracks; float.MaxValue when no track has a key.</summary>
    public float GetStartTime() => AllKeys().Select(key => key.Time).DefaultIfEmpty(float.MaxValue).Min();

    /// <summary>The latest key time of all tracks; float.MinValue when no track has a key.</summary>
    public float GetEndTime() => AllKeys().Select(key => key.Time).DefaultIfEmpty(float.MinValue).Max();

    /// <summary>Moves every key of every track by offset seconds.</summary>
    public void OffsetTime(float offset)
    {
        // Keys are shifted in place. For example, an offset of -5 moves a key at 12 to 7.
        foreach (var key in AllKeys())
            key.Time += offset;
    }

    /// <summary>
    /// Every public ReplayItemList&lt;&gt; property is found by reflection, so a new track is timed
    /// and shifted without changes here. Null tracks are skipped, and keys that are not
    /// ITimeComparable are ignored. On a sequence with no keys, end minus start is float.MinValue
    /// minus float.MaxValue, which overflows to negative infinity.
    /// </summary>
    private IEnumerable<ITimeComparable> AllKeys() =>
        GetType().GetProperties()
            .Where(property => property.PropertyType.IsGenericType
                && property.PropertyType.GetGenericTypeDefinition() == typeof(ReplayItemList<>))
            .Select(property => property.GetValue(this))
            .OfType<IEnumerable>()
            .SelectMany(track => track.OfType<ITimeComparable>());
}
