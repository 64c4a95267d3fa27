namespace MiviDex.Web.Api.Dto;

/// <summary>
/// The presigned address of a cloud package and its record.
/// </summary>
public class CloudStyleSetDownloadResponse
{
    public string DownloadUrl { get; set; } = "";
    public CloudStyleSetMetadata Metadata { get; set; } = new();
}
