using MiviDex.Common.Style.Set;

namespace MiviDex.Common.CustomOverlay;

/// <summary>
/// The <c>overlay.json</c> entry of a .lboverlay package; the other entries are the overlay's files.
/// </summary>
public class CustomOverlayPackageManifest
{
    public string Name { get; set; } = "";
    public string? Description { get; set; }
    public SetPhaseType? Phase { get; set; }
    public string Version { get; set; } = "1.0.0";
    public int PreviewWidth { get; set; } = 1920;
    public int PreviewHeight { get; set; } = 1080;
}
