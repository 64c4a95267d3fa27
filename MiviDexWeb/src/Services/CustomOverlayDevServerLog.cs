/*
 * Keeps a bounded, lock-guarded, in-memory history of one overlay's dev-server log lines, stamping
 * each with a UTC round-trip timestamp and a rising sequence number and dropping the oldest once
 * 500 are held.
 */
namespace MiviDex.Web.Services;

internal sealed class CustomOverlayDevServerLog
{
    private const int MaxEntries = 500;

    private readonly Queue<DevServerLogEntry> _entries = new(MaxEntries);
    private readonly Lock _lock = new();
    private long _seq;

    public DevServerLogEntry Append(string message, DevServerLogLevel level)
    {
        var entry = new DevServerLogEntry
        {
            Timestamp = DateTimeOffset.UtcNow.ToString("O"),
            Level = level,
            Message = message
        };

        using (_lock.EnterScope())
        {
            // Numbering inside the lock keeps sequence order equal to queue order; Clear does not
            // reset the counter, so numbers keep rising.
            entry.Seq = ++_seq;
            _entries.Enqueue(entry);
            while (_entries.Count > MaxEntries)
                _entries.Dequeue();
        }

        return entry;
    }

    public List<DevServerLogEntry> Snapshot()
    {
        using (_lock.EnterScope())
        {
            // Returns a copy so callers can iterate without holding the lock.
            return [.. _entries];
        }
    }

    public void Clear()
    {
        using (_lock.EnterScope())
        {
            _entries.Clear();
        }
    }
}
