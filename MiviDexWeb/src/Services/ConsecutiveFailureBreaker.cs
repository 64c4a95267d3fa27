namespace MiviDex.Web.Services;

/// <summary>
/// Counts consecutive failures and suspends further attempts for a cooldown window
/// once a threshold of back-to-back failures is reached. Callers record each outcome
/// and should skip work (and not crash) while <see cref="IsSuspended"/> is true.
/// </summary>
public sealed class ConsecutiveFailureBreaker
{
    private readonly int _threshold;
    private readonly TimeSpan _cooldown;
    private readonly Lock _lock = new();

    private int _consecutiveFailures;
    /// <summary>
    /// MinValue means not suspended for any real timestamp.
    /// </summary>
    private DateTimeOffset _suspendedUntil = DateTimeOffset.MinValue;

    public ConsecutiveFailureBreaker(int threshold, TimeSpan cooldown)
    {
        // Threshold is not validated; with a value of 1 or less every failure suspends.
        _threshold = threshold;
        _cooldown = cooldown;
    }

    public bool IsSuspended(DateTimeOffset now)
    {
        using (_lock.EnterScope())
        {
            // Caller supplies the clock, so tests can pass fixed times.
            return now < _suspendedUntil;
        }
    }

    public void RecordSuccess()
    {
        using (_lock.EnterScope())
        {
            _consecutiveFailures = 0;
            _suspendedUntil = DateTimeOffset.MinValue;
        }
    }

    /// <summary>
    /// Records a failure. Returns true once the threshold is reached, which resets the
    /// counter and pushes out the suspension window by one cooldown interval.
    /// </summary>
    public bool RecordFailure(DateTimeOffset now)
    {
        using (_lock.EnterScope())
        {
            _consecutiveFailures++;
            if (_consecutiveFailures < _threshold)
            {
                return false;
            }

            // Example: threshold 3, cooldown 30s, third failure at 12:00:00 suspends until
            // 12:00:30. Counting restarts from zero, so three more failures are needed to suspend
            // again.
            _suspendedUntil = now + _cooldown;
            _consecutiveFailures = 0;

            return true;
        }
    }
}
