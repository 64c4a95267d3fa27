namespace MiviDex.Common.Diagnostics;

/// <summary>
/// The quantities measured along the ingest, update, publish and socket pipeline. Each has one channel in a
/// <see cref="PerfStore"/>; <see cref="PerfMetricCatalog"/> says how each is kept and exported.
/// </summary>
public enum PerfMetric
{
    // Durations and intervals (histograms)
    GameDataPrepare,
    StateProcessing,
    OverlayBuild,
    RecordLookup,
    OverlayPrepare,
    EngineUpdate,
    GameDataInterval,
    OverlayInterval,
    OverlaySize,
    MessageDecode,
    IngestMessageSize,
    IpcDataPublishInterval,
    IpcDataSerialize,
    IpcDataSize,

    // Faults (counters)
    OverlaySkipped,
    OverlayTooSlow,
    OverlayFailed,
    OverlayCancelled,
    OverlayBlocked,
    GameDataBusy,
    GameDataStalled,
    SendFailed,
    GameDataDropped,
    StreamDesyncs,
    IpcDataErrors,
    Gen0Collections,
    Gen1Collections,
    Gen2Collections,

    // Resources (gauges)
    MemoryUsed,
    MemoryManaged,
    MemoryLargeItems,
    MemoryChurn,
    MemoryUpkeep,
    ProcessorTime,
    PendingUpdates,
    OverlayHubConnections,
    TransportConnections,
    IpcDataClients,
}
