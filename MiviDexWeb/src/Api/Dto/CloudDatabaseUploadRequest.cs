namespace MiviDex.Web.Api.Dto;

/// <summary>
/// Asks the cloud for an upload URL for one database snapshot.
/// </summary>
public class CloudDatabaseUploadRequest
{
    public string Name { get; set; } = "";
    public string ContentHash { get; set; } = "";
    public long Size { get; set; }
    public string? AppVersion { get; set; }
    public string? MachineName { get; set; }
}
