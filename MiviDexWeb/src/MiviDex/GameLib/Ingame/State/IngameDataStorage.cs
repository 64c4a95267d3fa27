using System.Collections.Concurrent;

namespace MiviDex.GameLib.Ingame.State;

/// <summary>
/// Values kept for the life of one DI scope (one game's services), by key; a new scope starts empty.
/// </summary>
public sealed class IngameDataStorage
{
    private readonly ConcurrentDictionary<string, object> _values = new();

    public T GetOrAdd<T>(string key, Func<T> create) where T : notnull =>
        (T)_values.GetOrAdd(key, _ => create());

    public bool TryGet<T>(string key, out T? value)
    {
        if (_values.TryGetValue(key, out var stored) && stored is T typed)
        {
            value = typed;
            return true;
        }

        value = default;
        return false;
    }

    public void Set<T>(string key, T value) where T : notnull => _values[key] = value;

    public void Clear() => _values.Clear();
}
