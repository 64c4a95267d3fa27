namespace MiviDex.Web.Api.Dto;

/// <summary>
/// Asks the registry for an upload address; an ExistingCloudId replaces that record.
/// </summary>
public class CloudStyleSetUploadRequest
{
    public string? ExistingCloudId { get; set; }
    public string Name { get; set; } = "";
    public string Phase { get; set; } = "";
    public string ContentHash { get; set; } = "";
    public long Size { get; set; }
    public int VariantCount { get; set; }
    public int AssetCount { get; set; }
}
