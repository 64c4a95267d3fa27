namespace MiviDex.Web.Controllers;

/// <summary>
/// Response for the cloud change-detection endpoint. Flags whether a local style set differs
/// from its cloud counterpart.
/// </summary>
public class ChangeDetectionResponse
{
    /// <summary>
    /// Null means the comparison could not be made; ErrorMessage then holds the reason.
    /// </summary>
    public bool? HasChanges { get; init; }

    public string? LocalHash { get; init; }

    public string? CloudHash { get; init; }

    public string? ErrorMessage { get; init; }
}
