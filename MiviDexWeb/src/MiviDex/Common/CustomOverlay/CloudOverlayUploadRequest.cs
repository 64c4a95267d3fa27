namespace MiviDex.Common.CustomOverlay;

/// <summary>
/// Asks the cloud for an upload address; ExistingCloudId replaces an earlier upload.
/// </summary>
public class CloudOverlayUploadRequest
{
    public string? ExistingCloudId { get; set; }
    public string Name { get; set; } = "";
    public string? Phase { get; set; }
    public string ContentHash { get; set; } = "";
    public long Size { get; set; }
    public int FileCount { get; set; }
}
