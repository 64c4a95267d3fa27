namespace MiviDex.Web.Services;

/// <summary>
/// Sends pushed values at most once per interval, and only the newest: a value pushed while an
/// earlier one waits for its turn replaces it. The first value after a quiet spell goes out at once.
/// </summary>
public sealed class LatestWinsSampler<T> : IDisposable
{
    private readonly TimeSpan _interval;
    private readonly Func<T, Task> _send;
    private readonly Lock _lock = new();
    private T? _latest;
    private bool _hasValue;
    private bool _running;
    private bool _disposed;

    public LatestWinsSampler(TimeSpan interval, Func<T, Task> send)
    {
        _interval = interval;
        _send = send;
    }

    public LatestWinsSampler(TimeSpan interval, Action<T> send)
        : this(interval, value =>
        {
            send(value);
            return Task.CompletedTask;
        })
    {
    }

    public void Push(T value)
    {
        lock (_lock)
        {
            if (_disposed)
                return;
            _latest = value;
            _hasValue = true;
            if (_running)
                return;
            _running = true;
        }
        _ = Task.Run(RunAsync);
    }

    private async Task RunAsync()
    {
        while (true)
        {
            T value;
            lock (_lock)
            {
                if (!_hasValue || _disposed)
                {
                    _running = false;
                    return;
                }
                value = _latest!;
                _latest = default;
                _hasValue = false;
            }

            try
            {
                await _send(value);
            }
            catch (Exception)
            {
                // A failed send loses only that value; the next one is sent as usual.
            }
            await Task.Delay(_interval);
        }
    }

    public void Dispose()
    {
        lock (_lock)
        {
            _disposed = true;
            _latest = default;
            _hasValue = false;
        }
    }
}
