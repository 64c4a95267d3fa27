using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Text.Json;

namespace MiviDex.Web.Services.HostedData;

/// <summary>
/// Durable outbox for gesture-captured Hosted-Data writes (capture = apply locally first): a
/// single append-only NDJSON log + a tiny ack log under one directory. Append is fsynced before
/// it returns; an outbox append that CANNOT be persisted is swallowed (warned) and the local
/// apply proceeds. Pure file I/O, no crypto. Capped with an honest oldest-drop warning; ids
/// resolved by authoritative ack records; compaction is rename-atomic. All guarded internally.
/// </summary>
public sealed class CaptureOutbox : IDisposable
{
    internal static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

    private readonly string _logPath;
    private readonly string _ackPath;
    private readonly string _tmpPath;
    private readonly int _maxRecords;
    private readonly ILogger _logger;
    private readonly object _gate = new();
    private readonly ConcurrentDictionary<string, byte> _acked = new();
    private long _seq;
    private bool _disposed;

    public CaptureOutbox(string directory, int maxRecords, ILogger logger)
    {
        // A cap of zero or less becomes 1, so compaction always keeps at least the newest command.
        _maxRecords = Math.Max(1, maxRecords);
        _logger = logger;
        Directory.CreateDirectory(directory);
        _logPath = Path.Combine(directory, "capture-outbox.ndjson");
        _ackPath = Path.Combine(directory, "capture-outbox.ack");
        _tmpPath = _logPath + ".tmp";
        // Runs before any append can happen, so a leftover tmp from an interrupted compaction is
        // never mistaken for live output.
        DeleteStaleTmp();
        LoadAcks();
    }

    private void DeleteStaleTmp()
    {
        // A crash mid-compaction leaks a partial .tmp file; best-effort delete (the main log is
        // untouched until the rename completes, so this is cosmetic).
        try { if (File.Exists(_tmpPath)) File.Delete(_tmpPath); }
        catch (Exception ex) { _logger?.LogDebug(ex, "Capture outbox: could not delete a stale compaction tmp file"); }
    }

    private static void AppendDurably(string path, string text) // UTF-8 encode, fsynced
    {
        var bytes = Encoding.UTF8.GetBytes(text);
        using var fs = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.Read);
        fs.Write(bytes, 0, bytes.Length);
        fs.Flush(flushToDisk: true);
    }

    private void LoadAcks()
    {
        try
        {
            if (File.Exists(_ackPath))
                foreach (var line in File.ReadLines(_ackPath))
                    if (!string.IsNullOrWhiteSpace(line)) _acked[line.Trim()] = 1;
        }
        catch (Exception ex) { _logger?.LogWarning(ex, "Capture outbox: failed to load ack log; starting clean"); }
    }

    /// <summary>Append a capture command; a failed write is logged and swallowed.</summary>
    public CaptureRecord Append(CaptureCommandKind kind, string idempotencyKey, long enqueuedEpoch,
        string payloadJson, string? scope = null)
    {
        // The id is a millisecond UTC stamp, a dash, and a per-instance counter padded to six
        // digits (e.g. "...-000042"). The counter keeps ids distinct within one millisecond; it
        // restarts at 1 with each new instance.
        var record = new CaptureRecord(
            $"{DateTime.UtcNow:yyyyMMddHHmmssfff}-{Interlocked.Increment(ref _seq):D6}",
            enqueuedEpoch, kind, idempotencyKey, payloadJson, scope);
        // Serialization happens outside the lock so only the file write is serialized.
        var json = JsonSerializer.Serialize(record, JsonOptions);
        lock (_gate)
        {
            // After Dispose the record is still returned to the caller but nothing is written.
            if (_disposed) return record;
            try { AppendDurably(_logPath, json + "\n"); }
            catch (Exception ex) { _logger?.LogWarning(ex, "Capture outbox: append failed for {Kind} {Key}", kind, idempotencyKey); }
        }
        return record;
    }

    /// <summary>Persist acks for delivered/conflicted commands (rewritten by compaction).</summary>
    public void Ack(IEnumerable<string> ids)
    {
        var sb = new StringBuilder();
        foreach (var id in ids)
            if (_acked.TryAdd(id, 1)) sb.Append(id).Append('\n');
        // Nothing new to persist, so the file is not touched.
        if (sb.Length == 0) return;
        lock (_gate)
        {
            if (_disposed) return;
            try { AppendDurably(_ackPath, sb.ToString()); }
            catch (Exception ex) { _logger?.LogWarning(ex, "Capture outbox: ack append failed"); }
        }
    }

    /// <summary>Snapshot of unacked commands in enqueue order.</summary>
    public List<CaptureRecord> ReadLive()
    {
        lock (_gate) return ReadLiveLocked();
    }

    public bool IsEmpty()
    {
        lock (_gate) return ReadLiveLocked().Count == 0;
    }

    private List<CaptureRecord> ReadLiveLocked()
    {
        var list = new List<CaptureRecord>();
        if (!File.Exists(_logPath)) return list;
        try
        {
            foreach (var line in File.ReadLines(_logPath))
            {
                if (string.IsNullOrWhiteSpace(line)) continue;
                CaptureRecord? rec;
                // A line that fails to parse, such as a torn final write, is skipped rather than
                // failing the whole read.
                try { rec = JsonSerializer.Deserialize<CaptureRecord>(line, JsonOptions); } catch { continue; }
                // Acked ids are filtered out here; the log itself still holds them until
                // compaction.
                if (rec != null && !_acked.ContainsKey(rec.Id)) list.Add(rec);
            }
        }
        catch (Exception ex) { _logger?.LogWarning(ex, "Capture outbox: read failed"); }
        return list;
    }

    /// <summary>Rewrite the log to just the unacked commands (drop acked), enforcing the cap with an
    /// explicit, logged (DATA-LOSS) oldest-drop; atomic via the tmp + File.Move rename.</summary>
    public async Task CompactAsync()
    {
        // Yield so the caller's thread is not blocked by the synchronous file work below.
        await Task.Yield();
        lock (_gate)
        {
            if (_disposed) return;
            try
            {
                var live = ReadLiveLocked();
                // Live records are in enqueue order, so overflow counts from the oldest. With 1200
                // live and a cap of 1000, overflow is 200 and indices 200..1199 are kept.
                var overflow = live.Count - _maxRecords;
                if (overflow > 0)
                {
                    _logger?.LogError("Capture outbox: DROPPING {Count} oldest capture command(s) to " +
                        "honor the {Cap} cap — this is capture DATA LOSS from a prolonged outage", overflow, _maxRecords);
                    live = live.GetRange(overflow, live.Count - overflow);
                }
                using (var fs = new FileStream(_tmpPath, FileMode.Create, FileAccess.Write, FileShare.None))
                using (var writer = new StreamWriter(fs, Encoding.UTF8))
                {
                    foreach (var rec in live)
                        writer.WriteLine(JsonSerializer.Serialize(rec, JsonOptions));
                    // Flush the writer into the stream, then fsync, so the renamed file is
                    // complete on disk.
                    writer.Flush();
                    fs.Flush(flushToDisk: true);
                }
                // The main log is replaced only by this rename; any failure before it leaves the
                // old log intact.
                File.Move(_tmpPath, _logPath, overwrite: true);
                // Acks are cleared only after the rename, because the acked records are no longer
                // in the new log. If the delete fails, stale ack ids point at nothing and are
                // harmless.
                _acked.Clear();
                if (File.Exists(_ackPath)) File.Delete(_ackPath);
            }
            catch (Exception ex) { _logger?.LogWarning(ex, "Capture outbox: compaction failed"); }
        }
    }

    public void Dispose()
    {
        // Dispose only stops further writes; no file handle is held between calls.
        lock (_gate) _disposed = true;
    }
}
