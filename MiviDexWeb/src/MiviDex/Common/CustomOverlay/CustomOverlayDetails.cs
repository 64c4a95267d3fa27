using MiviDex.Common.Style.Set;

namespace MiviDex.Common.CustomOverlay;

/// <summary>
/// The full view of one overlay, with its folder and dev script.
/// </summary>
public record CustomOverlayDetails(
    Guid Id,
    string Name,
    string Slug,
    CustomOverlayMode Mode,
    string SourcePath,
    string DevScript,
    string? Description,
    SetPhaseType? Phase,
    string Version,
    bool IsManagedPackage,
    int PreviewWidth,
    int PreviewHeight,
    string? CloudId,
    DateTime CreatedAtUtc,
    DateTime UpdatedAtUtc)
{
    /// <summary>
    /// Copies the overlay field by field in constructor order; a field added to the record must be
    /// added here in the same position.
    /// </summary>
    public static CustomOverlayDetails FromOverlay(CustomOverlay overlay) => new(
        overlay.Id, overlay.Name, overlay.Slug, overlay.Mode, overlay.SourcePath, overlay.DevScript, overlay.Description,
        overlay.Phase, overlay.Version, overlay.IsManagedPackage, overlay.PreviewWidth, overlay.PreviewHeight,
        overlay.CloudId, overlay.CreatedAtUtc, overlay.UpdatedAtUtc);
}
