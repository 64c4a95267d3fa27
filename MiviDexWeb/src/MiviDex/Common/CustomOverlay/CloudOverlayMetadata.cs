namespace MiviDex.Common.CustomOverlay;

/// <summary>
/// One custom overlay package in the user's cloud storage.
/// </summary>
public class CloudOverlayMetadata
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string? Phase { get; set; }
    public DateTime LastModified { get; set; }
    public DateTime CreatedAt { get; set; }
    public long Size { get; set; }
    public string ContentHash { get; set; } = "";
    public int FileCount { get; set; }
}
