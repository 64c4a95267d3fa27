namespace MiviDex.Common.Diagnostics;

/// <summary>
/// Steadies a status that is assessed once a second: the first reading after a reset is taken at once, a
/// different one only after it has been seen <see cref="Confirmations"/> times in a row, so one odd second
/// does not flip the status back and forth. Not thread-safe; one sampling thread uses it.
/// </summary>
public sealed class StatusGate
{
    private const int Confirmations = 3;

    private string? _current;
    private string? _candidate;
    private int _streak;

    public string Observe(string status)
    {
        if (_current is null || status == _current)
        {
            _current = status;
            _candidate = null;
            _streak = 0;
            return status;
        }

        if (status == _candidate)
        {
            _streak++;
        }
        else
        {
            _candidate = status;
            _streak = 1;
        }

        if (_streak >= Confirmations)
        {
            _current = status;
            _candidate = null;
            _streak = 0;
        }

        return _current;
    }

    public void Reset()
    {
        _current = null;
        _candidate = null;
        _streak = 0;
    }
}
