namespace MiviDex.Common.CustomOverlay;

/// <summary>
/// Outcome of exporting an overlay: the package stream (positioned at 0) or the error.
/// </summary>
public record CustomOverlayExportResult(bool Success, Stream? Stream, string? ErrorMessage)
{
    public static CustomOverlayExportResult Failed(string error) => new(false, null, error);
}
