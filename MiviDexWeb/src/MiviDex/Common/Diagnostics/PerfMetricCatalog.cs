namespace MiviDex.Common.Diagnostics;

/// <summary>
/// One descriptor for every <see cref="PerfMetric"/>, in enum order. The export key is the metric's name in
/// snake case, so it stays stable as long as the enum member keeps its name.
/// </summary>
public static class PerfMetricCatalog
{
    private static readonly MetricDescriptor[] Descriptors = Enum.GetValues<PerfMetric>().Select(Create).ToArray();

    public static IReadOnlyList<MetricDescriptor> All => Descriptors;

    public static MetricDescriptor Describe(PerfMetric metric) => Descriptors[(int)metric];

    private static MetricDescriptor Create(PerfMetric metric)
    {
        var (kind, unit) = metric switch
        {
            PerfMetric.OverlaySize or PerfMetric.IngestMessageSize or PerfMetric.IpcDataSize => (MetricKind.Histogram, MetricUnit.Bytes),
            < PerfMetric.OverlaySkipped => (MetricKind.Histogram, MetricUnit.Milliseconds),
            < PerfMetric.MemoryUsed => (MetricKind.Counter, MetricUnit.Count),
            PerfMetric.MemoryUsed or PerfMetric.MemoryManaged or PerfMetric.MemoryLargeItems => (MetricKind.Gauge, MetricUnit.Bytes),
            PerfMetric.MemoryChurn => (MetricKind.Gauge, MetricUnit.BytesPerSecond),
            PerfMetric.MemoryUpkeep or PerfMetric.ProcessorTime => (MetricKind.Gauge, MetricUnit.Percent),
            _ => (MetricKind.Gauge, MetricUnit.Count),
        };
        return new MetricDescriptor(metric, kind, unit, SnakeCase(metric.ToString()));
    }

    private static string SnakeCase(string name)
    {
        var builder = new System.Text.StringBuilder(name.Length + 8);
        for (var i = 0; i < name.Length; i++)
        {
            if (char.IsUpper(name[i]) && i > 0)
            {
                builder.Append('_');
            }
            builder.Append(char.ToLowerInvariant(name[i]));
        }
        return builder.ToString();
    }
}
