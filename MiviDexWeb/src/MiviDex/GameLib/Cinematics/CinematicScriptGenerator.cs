using System.Globalization;
using System.Text;
using NordeTecIPC.LeagueBroadcast.Cinematics;

namespace MiviDex.GameLib.Cinematics;

/// <summary>
/// Writes the AngelScript that plays a prop's keyed tracks on its entity in the game: the keys as
/// arrays, the same easing as CinematicSampler, and a clock that starts at the anchor and runs with
/// the engine's OnUpdate(deltaTime). The pose goes out through the entity calls SetPosition,
/// SetRotationEuler (degrees), SetScale and SetOpacity.
/// </summary>
public static class CinematicScriptGenerator
{
    /// <summary>
    /// This order is the order of the arrays in the script and of the setter calls in OnUpdate.
    /// </summary>
    private static readonly (TrackKind Kind, string Name, string Apply)[] Channels =
    [
        (TrackKind.Translation, "POSITION", "SetPosition"),
        (TrackKind.Rotation, "ROTATION", "SetRotationEuler"),
        (TrackKind.Scale, "SCALE", "SetScale"),
        (TrackKind.Opacity, "OPACITY", "SetOpacity"),
    ];

    /// <summary>
    /// anchor is where the clock starts, in seconds. A prop without keys yields an OnUpdate that
    /// only advances the clock.
    /// </summary>
    public static string Generate(CinematicProp prop, float anchor)
    {
        var script = new StringBuilder();
        script.AppendLine($"// Cinematic prop {prop.Id}: plays its keyed tracks from t = {F(anchor)} s.");
        var update = new StringBuilder();
        foreach (var (kind, name, apply) in Channels)
        {
            // sample() needs ascending times, hence the sort. Only the first track of each kind is
            // used. A missing track, or null Tracks, omits the channel.
            var keys = (prop.Tracks?.FirstOrDefault(t => t.Kind == kind)?.Keys ?? []).OrderBy(k => k.Time).ToList();
            if (keys.Count == 0) continue;
            script.AppendLine($"const array<float> {name}_T = {{{Join(keys, k => k.Time)}}};");
            // Each key's easing applies to the span up to the next key. These numbers must keep
            // matching the branches of ease() below.
            script.AppendLine($"const array<int> {name}_E = {{{string.Join(", ", keys.Select(k => (int)k.Easing))}}};");
            if (kind == TrackKind.Opacity)
            {
                // Opacity is one value per key. The other channels get separate X, Y and Z arrays,
                // each sampled on the same times.
                script.AppendLine($"const array<float> {name}_V = {{{Join(keys, k => k.FloatValue)}}};");
                update.AppendLine($"    {apply}(sample({name}_T, {name}_V, {name}_E, clock));");
                continue;
            }
            script.AppendLine($"const array<float> {name}_X = {{{Join(keys, k => k.X)}}};");
            script.AppendLine($"const array<float> {name}_Y = {{{Join(keys, k => k.Y)}}};");
            script.AppendLine($"const array<float> {name}_Z = {{{Join(keys, k => k.Z)}}};");
            update.AppendLine($"    {apply}(sample({name}_T, {name}_X, {name}_E, clock), sample({name}_T, {name}_Y, {name}_E, clock), sample({name}_T, {name}_Z, {name}_E, clock));");
        }

        script.AppendLine($"float clock = {F(anchor)};");
        // sample() holds the first value before the first key and the last after the last key. A
        // zero-length span jumps to the next value. Easing 1 holds the earlier value for the whole
        // span. For example, times {0, 2}, values {0, 10} and clock 0.5 give 2.5 when linear and
        // 0.625 with easing 2.
        script.AppendLine("""
            float ease(int easing, float t)
            {
                if (easing == 1) return 0;
                if (easing == 2) return t * t;
                if (easing == 3) return 1 - (1 - t) * (1 - t);
                if (easing == 4) return t * t * (3 - 2 * t);
                return t;
            }

            float sample(const array<float>& times, const array<float>& values, const array<int>& easings, float time)
            {
                if (time <= times[0]) return values[0];
                for (uint i = 0; i + 1 < times.length(); i++)
                {
                    if (time >= times[i + 1]) continue;
                    float span = times[i + 1] - times[i];
                    float t = span > 0 ? (time - times[i]) / span : 1;
                    return values[i] + (values[i + 1] - values[i]) * ease(easings[i], t);
                }
                return values[values.length() - 1];
            }

            void OnUpdate(float deltaTime)
            {
                clock += deltaTime;
            """);
        // The clock is advanced before these calls, so the first frame samples anchor + deltaTime.
        script.Append(update);
        script.AppendLine("}");
        return script.ToString();
    }

    private static string Join(IEnumerable<CinematicKeyframe> keys, Func<CinematicKeyframe, float> value) =>
        string.Join(", ", keys.Select(k => F(value(k))));

    /// <summary>
    /// The invariant culture keeps '.' as the decimal mark. There is at least one decimal and at
    /// most five, so 2 prints "2.0" and 0.123456 prints "0.12346".
    /// </summary>
    private static string F(float value) => value.ToString("0.0####", CultureInfo.InvariantCulture);
}
