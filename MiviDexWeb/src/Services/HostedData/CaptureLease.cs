/*
 * Immutable value records report capture lease state and whether a match was captured by another
 * holder.
 */
namespace MiviDex.Web.Services.HostedData;

public readonly record struct HostedCaptureLeaseStatus(
    bool HostedActive, bool ActiveSomewhere, bool ThisMachineHolds,
    string HolderUserId, long ExpiresAtTicks)
{
    /// <summary>
    /// Shared value with every flag false, an empty holder id and zero expiry ticks.
    /// </summary>
    public static readonly HostedCaptureLeaseStatus NotHosted =
        new(false, false, false, "", 0);
}

public readonly record struct HostedMatchCaptureFlag(bool CapturedElsewhere, string HolderUserId);
