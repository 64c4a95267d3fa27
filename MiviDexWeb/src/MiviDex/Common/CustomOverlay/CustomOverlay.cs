using MiviDex.Common.Style.Set;

namespace MiviDex.Common.CustomOverlay;

/// <summary>
/// A user overlay registered with the program (stored in customoverlays.json).
/// </summary>
public class CustomOverlay
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Name { get; set; } = "";
    /// <summary>URL segment under /custom, made from the name and unique among the overlays.</summary>
    public string Slug { get; set; } = "";
    public CustomOverlayMode Mode { get; set; }
    public string SourcePath { get; set; } = "";
    /// <summary>The npm script a Dev overlay's dev server runs.</summary>
    public string DevScript { get; set; } = "dev";
    public string? Description { get; set; }
    public SetPhaseType? Phase { get; set; }
    public string Version { get; set; } = "1.0.0";
    /// <summary>The folder is the program's own copy (imported package) and goes with the overlay.</summary>
    public bool IsManagedPackage { get; set; }
    public int PreviewWidth { get; set; } = 1920;
    public int PreviewHeight { get; set; } = 1080;
    public string? CloudId { get; set; }
    public DateTime CreatedAtUtc { get; set; } = DateTime.UtcNow;
    public DateTime UpdatedAtUtc { get; set; } = DateTime.UtcNow;
}
