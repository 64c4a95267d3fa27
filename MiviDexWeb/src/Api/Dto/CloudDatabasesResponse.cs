namespace MiviDex.Web.Api.Dto;

/// <summary>
/// The user's cloud database snapshots and the storage they use.
/// </summary>
public class CloudDatabasesResponse
{
    public List<CloudDatabaseVersion> Databases { get; set; } = [];
    public long TotalStorageUsed { get; set; }
    public long MaxTotalStorage { get; set; }
    public int MaxDatabases { get; set; }
}
