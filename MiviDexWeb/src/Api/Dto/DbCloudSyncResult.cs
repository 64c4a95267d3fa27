namespace MiviDex.Web.Api.Dto;

/// <summary>
/// The outcome of a cloud database call: the snapshot it concerned, or the failure message.
/// </summary>
public class DbCloudSyncResult
{
    public bool Success { get; init; }
    public string? ErrorMessage { get; init; }
    public CloudDatabaseVersion? Version { get; init; }

    public static DbCloudSyncResult Failed(string errorMessage) =>
        new() { Success = false, ErrorMessage = errorMessage };

    public static DbCloudSyncResult Successful(CloudDatabaseVersion? version) =>
        new() { Success = true, Version = version };
}
