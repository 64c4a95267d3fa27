namespace MiviDex.Common.CustomOverlay;

/// <summary>
/// The presigned address of a cloud overlay package and its record.
/// </summary>
public class CloudOverlayDownloadResponse
{
    public string DownloadUrl { get; set; } = "";
    public CloudOverlayMetadata Metadata { get; set; } = new();
}
