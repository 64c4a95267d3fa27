using System.Collections.Generic;
using MiviDex.Common.Diagnostics;

namespace MiviDex.Web.Services.Diagnostics;

/// <summary>
/// One in-game period's worth of measurements.
///
/// <para>The only identifying datum is the chosen display name of each player. Everything else is
/// timing, shape, and counts.</para>
/// </summary>
/// <param name="Players">The display names of the players in the period. Empty when none were
/// known, which keeps one unsplit table.</param>
public sealed record CompletedGameMeasurements(
    PerfStore Store,
    double MeasuredSeconds,
    IReadOnlyList<string> Players)
{
    /// <summary>A measurement taken with no player names, for callers that do not need the
    /// per-player split.</summary>
    public CompletedGameMeasurements(PerfStore store, double measuredSeconds)
        : this(store, measuredSeconds, System.Array.Empty<string>())
    {
    }
}
