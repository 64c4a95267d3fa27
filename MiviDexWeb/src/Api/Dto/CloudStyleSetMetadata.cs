namespace MiviDex.Web.Api.Dto;

/// <summary>
/// One style set in the cloud registry. Phase is the friendly phase name ("ingame", ...);
/// IsSyncedLocally and HasLocalChanges are filled in on this side.
/// </summary>
public class CloudStyleSetMetadata
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string Phase { get; set; } = "";
    public DateTime LastModified { get; set; }
    public DateTime CreatedAt { get; set; }
    public long Size { get; set; }
    public string ContentHash { get; set; } = "";
    public int VariantCount { get; set; }
    public int AssetCount { get; set; }
    public bool IsSyncedLocally { get; set; }
    public bool HasLocalChanges { get; set; }
}
