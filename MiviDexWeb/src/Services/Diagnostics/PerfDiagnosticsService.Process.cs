using System;
using System.Diagnostics;
using MiviDex.Common.Diagnostics;

namespace MiviDex.Web.Services.Diagnostics;

public sealed partial class PerfDiagnosticsService
{
    /// <summary>
    /// Reads the process-wide counters into the current store once a tick: memory in use, the managed heap and
    /// its large-object part, allocation rate, time spent in collections and processor use (both as a percent
    /// of the time since the last tick), and one count per collection of each generation. Sampling thread only.
    /// </summary>
    private void SampleProcess()
    {
        var store = Volatile.Read(ref _store);
        var now = Stopwatch.GetTimestamp();
        var elapsed = Stopwatch.GetElapsedTime(_lastSampleTimestamp, now);
        _lastSampleTimestamp = now;

        var allocated = GC.GetTotalAllocatedBytes(precise: false);
        var pauseTotal = GC.GetTotalPauseDuration();
        var cpuTime = Environment.CpuUsage.TotalTime;
        var allocatedDelta = allocated - _lastAllocatedBytes;
        var pauseDelta = pauseTotal - _lastPauseTotal;
        var cpuDelta = cpuTime - _lastCpuTime;
        _lastAllocatedBytes = allocated;
        _lastPauseTotal = pauseTotal;
        _lastCpuTime = cpuTime;

        if (store is null || elapsed <= TimeSpan.Zero)
        {
            return;
        }

        var seconds = elapsed.TotalSeconds;
        var gcInfo = GC.GetGCMemoryInfo();
        store.SetGauge(PerfMetric.MemoryUsed, Environment.WorkingSet);
        store.SetGauge(PerfMetric.MemoryManaged, GC.GetTotalMemory(forceFullCollection: false));
        store.SetGauge(PerfMetric.MemoryLargeItems, gcInfo.GenerationInfo.Length > LargeObjectHeapGeneration
            ? gcInfo.GenerationInfo[LargeObjectHeapGeneration].SizeAfterBytes
            : 0);
        store.SetGauge(PerfMetric.MemoryChurn, allocatedDelta / seconds);
        store.SetGauge(PerfMetric.MemoryUpkeep, 100.0 * pauseDelta.TotalSeconds / seconds);
        store.SetGauge(PerfMetric.ProcessorTime, 100.0 * cpuDelta.TotalSeconds / seconds / Environment.ProcessorCount);

        CountCollections(store, PerfMetric.Gen0Collections, 0, ref _lastGen0);
        CountCollections(store, PerfMetric.Gen1Collections, 1, ref _lastGen1);
        CountCollections(store, PerfMetric.Gen2Collections, 2, ref _lastGen2);
    }
}
