using System.Numerics;
using NordeTecIPC.LeagueBroadcast.Cinematics;

namespace MiviDex.GameLib.Cinematics;

/// <summary>
/// Reads a prop's pose off its tracks at one time of the cinematic's clock. Before the first key a
/// track holds its first value, after the last key its last; between keys the earlier key's easing
/// blends to the next. A channel without keys is null in the pose.
/// </summary>
public static class CinematicSampler
{
    /// <summary>The sampled channels; rotation is Euler angles in degrees.</summary>
    public readonly record struct CinematicPose(
        Vector3? Position,
        Vector3? RotationEulerDegrees,
        Vector3? Scale,
        float? Opacity);

    public static CinematicPose Sample(CinematicProp prop, float time)
    {
        CinematicKeyframe[]? Keys(TrackKind kind) =>
            prop.Tracks?.FirstOrDefault(track => track.Kind == kind)?.Keys is { Count: > 0 } keys
                ? keys.OrderBy(key => key.Time).ToArray()
                : null;

        Vector3? SampleVector(TrackKind kind) =>
            Keys(kind) is { } keys
                ? Blend(keys, time, key => new Vector3(key.X, key.Y, key.Z), Vector3.Lerp)
                : null;

        return new CinematicPose(
            SampleVector(TrackKind.Translation),
            SampleVector(TrackKind.Rotation),
            SampleVector(TrackKind.Scale),
            Keys(TrackKind.Opacity) is { } opacity
                ? Blend(opacity, time, key => key.FloatValue, float.Lerp)
                : null);
    }

    /// <summary>The eased fraction of the way from one key to the next.</summary>
    public static float Ease(BlendEasing easing, float t) => easing switch
    {
        BlendEasing.Snap => 0f,
        BlendEasing.EaseIn => t * t,
        BlendEasing.EaseOut => 1f - (1f - t) * (1f - t),
        BlendEasing.EaseInOut => t * t * (3f - 2f * t),
        _ => t,
    };

    private static T Blend<T>(CinematicKeyframe[] keys, float time, Func<CinematicKeyframe, T> value, Func<T, T, float, T> lerp)
    {
        if (time <= keys[0].Time)
            return value(keys[0]);
        for (var i = 0; i < keys.Length - 1; i++)
        {
            var from = keys[i];
            var to = keys[i + 1];
            if (time >= to.Time)
                continue;
            var span = to.Time - from.Time;
            var t = span > 0f ? (time - from.Time) / span : 1f;
            return lerp(value(from), value(to), Ease(from.Easing, t));
        }
        return value(keys[^1]);
    }
}
