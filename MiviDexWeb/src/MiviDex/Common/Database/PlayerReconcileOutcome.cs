namespace MiviDex.Common.Database;

/// <summary>
/// What reconciling a live player against the stored roster did.
/// </summary>
public enum PlayerReconcileOutcome
{
    Unchanged,
    Updated,
    Added,
    AddSuppressed,
}
