namespace MiviDex.Common.Diagnostics;

/// <summary>
/// The process-wide entry the pipeline records into. Feeds whichever <see cref="PerfStore"/> is installed;
/// with none installed (diagnostics off or between games) every call is a no-op.
/// </summary>
public static class PerfRecorder
{
    private static PerfStore? _store;

    public static void Install(PerfStore store) => Volatile.Write(ref _store, store);

    public static void Uninstall() => Volatile.Write(ref _store, null);

    public static void Record(PerfMetric metric, double value) => Volatile.Read(ref _store)?.Record(metric, value);

    public static void Count(PerfMetric metric) => Volatile.Read(ref _store)?.Increment(metric);

    public static void SetGauge(PerfMetric metric, double value) => Volatile.Read(ref _store)?.SetGauge(metric, value);
}
