namespace MiviDex.Web.Services;

/// <summary>
/// Throttles a fast stream of states: at most one publish per interval, always of the latest value
/// pushed; values pushed in between are dropped. A push after a quiet period goes out at once.
/// </summary>
public sealed class LatestWinsSampler<T> : IDisposable
{
    private readonly TimeSpan _interval;
    private readonly Action<T> _publish;
    private readonly object _lock = new();
    private readonly Timer _timer;
    private T? _pending;
    private bool _hasPending;
    private bool _coolingDown;
    private bool _disposed;

    public LatestWinsSampler(TimeSpan interval, Action<T> publish)
    {
        _interval = interval;
        _publish = publish;
        _timer = new Timer(_ => OnTick());
    }

    public void Push(T value)
    {
        lock (_lock)
        {
            if (_disposed) return;
            if (_coolingDown)
            {
                _pending = value;
                _hasPending = true;
                return;
            }
            _coolingDown = true;
            _timer.Change(_interval, Timeout.InfiniteTimeSpan);
        }
        _publish(value);
    }

    private void OnTick()
    {
        T value;
        lock (_lock)
        {
            if (_disposed || !_hasPending)
            {
                _coolingDown = false;
                return;
            }
            value = _pending!;
            _pending = default;
            _hasPending = false;
            _timer.Change(_interval, Timeout.InfiniteTimeSpan);
        }
        _publish(value);
    }

    public void Dispose()
    {
        lock (_lock)
        {
            _disposed = true;
            _pending = default;
            _hasPending = false;
        }
        _timer.Dispose();
    }
}
