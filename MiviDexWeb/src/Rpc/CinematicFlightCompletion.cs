namespace MiviDex.Web.Rpc;

/// <summary>
/// Outcome of one <see cref="CinematicFlightCompletion.Evaluate"/> tick: the cinematic lifecycle
/// state after the tick, and the two edge-trigger signals.
/// </summary>
public readonly record struct FlightCompletionDecision(
    CinematicPlaybackState State,
    bool   Entered,
    bool   CompletedNow);

/// <summary>
/// Pure completion step for the cinematic fly-in, with the tick's inputs made explicit so it can
/// be driven with plain values.
/// </summary>
/// <remarks>
/// <para>
/// Owns the Playing→Completed transition and its inverse.
/// </para>
/// <para>
/// The rewind branch: a timeline that falls back below <c>seqEnd - RewindEpsilon</c>
/// un-completes the flight and returns to Playing.
/// </para>
/// </remarks>
public static class CinematicFlightCompletion {
    /// <summary>
    /// Guard band for the rewind and outside-span checks.
    /// </summary>
    public const float RewindEpsilon = 0.25f;

    /// <param name="seqStart">Lower bound of the span that arms cinematic playback.</param>
    public static FlightCompletionDecision Evaluate(
        CinematicPlaybackState state,
        bool entered,
        float time,
        float seqStart,
        float seqEnd)
    {
        // An empty or inverted span never arms, completes or rewinds.
        if (seqEnd <= seqStart) {
            return new FlightCompletionDecision(state, entered, false);
        }

        if (!entered)
        {
            // A tick that first arrives at or past seqEnd stays unentered, so a flight joined
            // after its end never reports completion. With seqStart 10 and seqEnd 20, arming needs
            // 9.75 <= time < 20.
            if (time < seqStart - RewindEpsilon || time >= seqEnd) {
                return new FlightCompletionDecision(state, false, false);
            }

            entered = true;
        }

        // CompletedNow is true only on this transition tick, never on later Completed ticks.
        if (state == CinematicPlaybackState.Playing && time >= seqEnd)
        {
            return new FlightCompletionDecision(
                CinematicPlaybackState.Completed, entered, CompletedNow: true);
        }

        // The guard band keeps Completed from flipping back on jitter near the end: with seqEnd
        // 20, only a time below 19.75 rewinds.
        if (state == CinematicPlaybackState.Completed && time < seqEnd - RewindEpsilon) {
            return new FlightCompletionDecision(
                CinematicPlaybackState.Playing, entered, CompletedNow: false);
        }

        return new FlightCompletionDecision(state, entered, false);
    }
}
