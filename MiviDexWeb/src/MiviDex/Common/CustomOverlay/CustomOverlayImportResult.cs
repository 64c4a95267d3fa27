namespace MiviDex.Common.CustomOverlay;

/// <summary>
/// Outcome of importing a package: the overlay it registered or the error.
/// </summary>
public record CustomOverlayImportResult(bool Success, CustomOverlay? Overlay, string? ErrorMessage)
{
    public static CustomOverlayImportResult Failed(string error) => new(false, null, error);
}
