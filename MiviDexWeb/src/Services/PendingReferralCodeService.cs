namespace MiviDex.Web.Services;

/// <summary>
/// Holds a referral code that arrived before the user had signed in, until the sign-in path
/// reads it with <see cref="ConsumePending"/>. One-shot: after the first read the value is cleared.
///
/// Time-bounded: codes older than <see cref="Ttl"/> are dropped on read.
/// </summary>
public class PendingReferralCodeService
{
    private readonly object _lock = new();
    private string? _referralCode;
    private DateTime _setAtUtc;

    private static readonly TimeSpan Ttl = TimeSpan.FromMinutes(10);

    /// <summary>
    /// Blank or whitespace input clears the pending code; otherwise it is trimmed and upper-cased,
    /// so " ab12 " is stored as "AB12". Each call restarts the TTL.
    /// </summary>
    public void SetPending(string? referralCode)
    {
        lock (_lock)
        {
            _referralCode = string.IsNullOrWhiteSpace(referralCode)
                ? null
                : referralCode.Trim().ToUpperInvariant();
            _setAtUtc = DateTime.UtcNow;
        }
    }

    /// <summary>
    /// Returns the pending referral code (if any and still within TTL) and clears it.
    /// One-shot: a second call returns null until <see cref="SetPending"/> is called again.
    /// </summary>
    public string? ConsumePending()
    {
        string? code;
        DateTime setAt;
        lock (_lock)
        {
            code = _referralCode;
            setAt = _setAtUtc;
            // Cleared even when the code turns out to be expired, so an old code is dropped on the
            // first read.
            _referralCode = null;
        }
        if (code is null) return null;
        // The age check runs outside the lock on the copied values; a code set at 12:00 is
        // returned up to 12:10 and null after that.
        return DateTime.UtcNow - setAt > Ttl ? null : code;
    }

    public void Clear()
    {
        lock (_lock)
        {
            _referralCode = null;
        }
    }
}
