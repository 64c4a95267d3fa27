namespace MiviDex.Common.Diagnostics;

/// <summary>
/// How one <see cref="PerfMetric"/> is kept and under which key it is exported.
/// </summary>
public sealed record MetricDescriptor(PerfMetric Metric, MetricKind Kind, MetricUnit Unit, string ExportKey);
