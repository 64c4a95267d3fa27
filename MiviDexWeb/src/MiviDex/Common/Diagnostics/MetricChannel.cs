namespace MiviDex.Common.Diagnostics;

/// <summary>
/// One measured quantity: a log-scaled histogram of its samples, a running counter and a gauge with its peak.
/// Writers on any thread; readers copy the buckets out and summarise them with <see cref="StatsFrom"/>.
/// </summary>
public sealed class MetricChannel
{
    /// <summary>Bucket 0 holds samples at or below <see cref="MinValue"/>; each later bucket is
    /// <see cref="Growth"/> times wider than the one before, so 192 buckets reach far past any byte size.</summary>
    public const int BucketCount = 192;
    private const double MinValue = 0.01;
    private const double Growth = 1.2;
    private static readonly double LogGrowth = Math.Log(Growth);

    private readonly long[] _buckets = new long[BucketCount];
    private long _counter;
    private double _gauge;
    private double _max;

    public long Counter => Interlocked.Read(ref _counter);

    public double Gauge => Volatile.Read(ref _gauge);

    /// <summary>The largest sample or gauge value seen.</summary>
    public double Max => Volatile.Read(ref _max);

    public void Record(double value)
    {
        Interlocked.Increment(ref _buckets[BucketOf(value)]);
        RaiseMax(value);
    }

    public void Increment() => Interlocked.Increment(ref _counter);

    public void SetGauge(double value)
    {
        Volatile.Write(ref _gauge, value);
        RaiseMax(value);
    }

    /// <summary>Copies the bucket counts into <paramref name="target"/>, which holds at least <see cref="BucketCount"/>.</summary>
    public void CopyBucketsTo(long[] target)
    {
        for (var i = 0; i < BucketCount; i++)
        {
            target[i] = Interlocked.Read(ref _buckets[i]);
        }
    }

    /// <summary>
    /// Percentiles from bucket counts: each is the middle of the bucket where its rank falls, held to
    /// <paramref name="max"/> when a positive max is known, so no percentile reads above the largest sample.
    /// </summary>
    public static MetricStats StatsFrom(long[] buckets, double max)
    {
        long count = 0;
        var highest = -1;
        for (var i = 0; i < BucketCount; i++)
        {
            count += buckets[i];
            if (buckets[i] > 0)
            {
                highest = i;
            }
        }

        if (count == 0)
        {
            return default;
        }

        var top = max > 0 ? max : ValueOf(highest);
        return new MetricStats(count, Percentile(buckets, count, 0.50, top), Percentile(buckets, count, 0.95, top),
            Percentile(buckets, count, 0.99, top), top);
    }

    private static double Percentile(long[] buckets, long count, double quantile, double top)
    {
        var rank = (long)Math.Ceiling(quantile * count);
        long seen = 0;
        for (var i = 0; i < BucketCount; i++)
        {
            seen += buckets[i];
            if (seen >= rank)
            {
                return Math.Min(ValueOf(i), top);
            }
        }
        return top;
    }

    private static int BucketOf(double value)
    {
        if (!(value > MinValue))
        {
            return 0;
        }
        var index = 1 + (int)(Math.Log(value / MinValue) / LogGrowth);
        return Math.Min(index, BucketCount - 1);
    }

    /// <summary>The geometric middle of bucket <paramref name="index"/>; zero for the lowest one.</summary>
    private static double ValueOf(int index) => index <= 0 ? 0 : MinValue * Math.Pow(Growth, index - 0.5);

    private void RaiseMax(double value)
    {
        var current = Volatile.Read(ref _max);
        while (value > current)
        {
            var seen = Interlocked.CompareExchange(ref _max, value, current);
            if (seen == current)
            {
                return;
            }
            current = seen;
        }
    }
}
