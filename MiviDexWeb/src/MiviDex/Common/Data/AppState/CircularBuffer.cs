using System.Collections.ObjectModel;

namespace MiviDex.Common.Data.AppState;

/// <summary>
/// A list of at most Capacity items: PushBack appends, dropping the oldest item when full.
/// </summary>
public class CircularBuffer<T> : Collection<T>
{
    public const int DefaultCapacity = 50;

    public int Capacity { get; }

    public CircularBuffer() : this(DefaultCapacity)
    {
    }

    public CircularBuffer(int capacity)
    {
        Capacity = capacity;
    }

    public void PushBack(T item) => Add(item);

    public bool TryRemove(T item) => Remove(item);

    protected override void InsertItem(int index, T item)
    {
        base.InsertItem(index, item);
        while (Count > Capacity)
            RemoveItem(0);
    }
}
