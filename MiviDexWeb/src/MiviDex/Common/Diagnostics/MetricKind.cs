namespace MiviDex.Common.Diagnostics;

/// <summary>
/// How a channel is read: a distribution of samples, a running count, or a last value with its peak.
/// </summary>
public enum MetricKind
{
    Histogram,
    Counter,
    Gauge,
}
