using MiviDex.Common.Diagnostics;

namespace MiviDex.Web.Services.Diagnostics;

/// <summary>A point-in-time reading of the build pulse.</summary>
internal readonly record struct HealthReading(double Seconds, long Updates, MetricStats Build, long Dropped)
{
    /// <summary>Updates per second over the current period. Zero before the period has any length, so
    /// the figure never divides by zero at startup.</summary>
    public double UpdatesPerSecond => Seconds > 0 ? Updates / Seconds : 0;
}
