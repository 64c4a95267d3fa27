namespace MiviDex.Common.Diagnostics;

/// <summary>
/// The channels of one measured session: one per <see cref="PerfMetric"/> and one per overlay <see cref="PerfField"/>.
/// A new store starts each game, so its numbers cover that game alone.
/// </summary>
public sealed class PerfStore
{
    private readonly MetricChannel[] _channels = Enum.GetValues<PerfMetric>().Select(_ => new MetricChannel()).ToArray();
    private readonly MetricChannel[] _fields = Enum.GetValues<PerfField>().Select(_ => new MetricChannel()).ToArray();

    public MetricChannel Channel(PerfMetric metric) => _channels[(int)metric];

    public MetricChannel FieldChannel(PerfField field) => _fields[(int)field];

    public void Record(PerfMetric metric, double value) => Channel(metric).Record(value);

    public void Increment(PerfMetric metric) => Channel(metric).Increment();

    public void SetGauge(PerfMetric metric, double value) => Channel(metric).SetGauge(value);
}
