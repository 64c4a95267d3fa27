namespace MiviDex.Common.CustomOverlay;

/// <summary>
/// The cloud's list of the user's custom overlays; empty when the list cannot be had.
/// </summary>
public class CloudOverlaysResponse
{
    public List<CloudOverlayMetadata> Overlays { get; set; } = [];
}
