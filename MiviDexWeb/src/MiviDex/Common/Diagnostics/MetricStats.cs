namespace MiviDex.Common.Diagnostics;

/// <summary>
/// Percentiles of one histogram, read from its buckets; zero throughout when it holds no samples.
/// </summary>
public readonly record struct MetricStats(long Count, double P50, double P95, double P99, double Max)
{
    public bool HasSamples => Count > 0;
}
