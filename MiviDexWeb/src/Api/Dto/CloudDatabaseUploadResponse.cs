namespace MiviDex.Web.Api.Dto;

/// <summary>
/// The snapshot id and the presigned URL its bytes are PUT to.
/// </summary>
public class CloudDatabaseUploadResponse
{
    public string Id { get; set; } = "";
    public string UploadUrl { get; set; } = "";
}
