namespace MiviDex.Web.Services.StyleMigration;

/// <summary>
/// Outcome of a style-pack provisioning attempt.
/// </summary>
public enum StyleV2ProvisioningResult
{
    /// <summary>
    /// Explicit values; keep them stable when the result is stored or sent.
    /// </summary>
    NotApplicable = 0,
    AlreadyProvisioned = 1,
    Provisioned = 2,
    Failed = 3
}
