namespace MiviDex.Web.Api.Dto;

/// <summary>
/// One database snapshot stored in the cloud.
/// </summary>
public class CloudDatabaseVersion
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public DateTime LastModified { get; set; }
    public DateTime CreatedAt { get; set; }
    public long Size { get; set; }
    /// <summary>
    /// ContentHash, AppVersion, MachineName and Status are nullable, so any snapshot may lack them.
    /// </summary>
    public string? ContentHash { get; set; }
    public string? AppVersion { get; set; }
    public string? MachineName { get; set; }
    public string? Status { get; set; }
}
