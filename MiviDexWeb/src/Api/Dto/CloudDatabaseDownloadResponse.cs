namespace MiviDex.Web.Api.Dto;

/// <summary>
/// The presigned URL a snapshot is downloaded from, with its metadata when the cloud sends it.
/// </summary>
public class CloudDatabaseDownloadResponse
{
    public string DownloadUrl { get; set; } = "";
    public CloudDatabaseVersion? Metadata { get; set; }
}
