using MiviDex.Common.Style.Set;

namespace MiviDex.Common.CustomOverlay;

/// <summary>
/// The list view of an overlay as the API and the UI socket hand it out.
/// </summary>
public record CustomOverlayDescriptor(
    Guid Id,
    string Name,
    string Slug,
    CustomOverlayMode Mode,
    string? Description,
    SetPhaseType? Phase,
    string Version,
    bool IsManagedPackage,
    int PreviewWidth,
    int PreviewHeight,
    string? CloudId)
{
    public static CustomOverlayDescriptor FromOverlay(CustomOverlay overlay) => new(
        overlay.Id, overlay.Name, overlay.Slug, overlay.Mode, overlay.Description, overlay.Phase, overlay.Version,
        overlay.IsManagedPackage, overlay.PreviewWidth, overlay.PreviewHeight, overlay.CloudId);
}
