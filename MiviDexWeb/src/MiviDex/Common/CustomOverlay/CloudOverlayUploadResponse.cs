namespace MiviDex.Common.CustomOverlay;

/// <summary>
/// The cloud record id and the presigned address the package is put to.
/// </summary>
public class CloudOverlayUploadResponse
{
    public string Id { get; set; } = "";
    public string UploadUrl { get; set; } = "";
}
