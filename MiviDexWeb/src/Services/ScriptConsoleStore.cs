namespace MiviDex.Web.Services;

/// <summary>
/// Keeps the most recent script console lines of each scene, by scene id. Older lines are dropped
/// once a scene holds <see cref="Capacity"/> of them.
/// </summary>
public sealed class ScriptConsoleStore
{
    public const int Capacity = 500;

    private readonly object _lock = new();
    private readonly Dictionary<uint, LinkedList<ScriptConsoleEntry>> _entries = new();

    public void Add(uint sceneId, string level, string message, string? scriptName = null)
    {
        lock (_lock)
        {
            if (!_entries.TryGetValue(sceneId, out var list))
                _entries[sceneId] = list = new LinkedList<ScriptConsoleEntry>();
            list.AddLast(new ScriptConsoleEntry(DateTime.UtcNow, level, message, scriptName));
            if (list.Count > Capacity)
                list.RemoveFirst();
        }
    }

    /// <summary>The last <paramref name="limit"/> lines of a scene, oldest first.</summary>
    public IReadOnlyList<ScriptConsoleEntry> Get(uint sceneId, int limit)
    {
        lock (_lock)
        {
            if (!_entries.TryGetValue(sceneId, out var list))
                return [];
            return list.Skip(Math.Max(0, list.Count - limit)).ToList();
        }
    }

    public void Clear(uint sceneId)
    {
        lock (_lock)
            _entries.Remove(sceneId);
    }
}
