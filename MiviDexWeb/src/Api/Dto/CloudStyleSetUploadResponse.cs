namespace MiviDex.Web.Api.Dto;

/// <summary>
/// The record id and the presigned address the package is put to.
/// </summary>
public class CloudStyleSetUploadResponse
{
    public string Id { get; set; } = "";
    public string UploadUrl { get; set; } = "";
}
