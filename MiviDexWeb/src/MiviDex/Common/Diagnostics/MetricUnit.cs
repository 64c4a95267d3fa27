namespace MiviDex.Common.Diagnostics;

/// <summary>
/// The unit a recorded metric value is expressed in.
/// </summary>
public enum MetricUnit
{
    Count,
    Milliseconds,
    Bytes,
    BytesPerSecond,
    Percent,
}
