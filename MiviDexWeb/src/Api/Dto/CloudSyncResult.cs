namespace MiviDex.Web.Api.Dto;

/// <summary>
/// The outcome of a cloud sync call. Retryable is false for a request that can never succeed as
/// sent (a validation failure). UpdatedStates holds the sync states whose baseline moved.
/// </summary>
public class CloudSyncResult
{
    public bool Success { get; init; }
    public string? ErrorMessage { get; init; }
    public bool Retryable { get; init; }
    public CloudStyleSetMetadata? Metadata { get; init; }
    public int SyncedCount { get; init; }
    public List<string> Warnings { get; init; } = [];
    public List<LocalSyncState> UpdatedStates { get; init; } = [];

    public static CloudSyncResult Failed(string errorMessage, bool retryable = true) =>
        new() { Success = false, ErrorMessage = errorMessage, Retryable = retryable };

    public static CloudSyncResult Successful(CloudStyleSetMetadata? metadata = null, int syncedCount = 0,
        List<string>? warnings = null, List<LocalSyncState>? updatedStates = null) =>
        new()
        {
            Success = true, Metadata = metadata, SyncedCount = syncedCount,
            Warnings = warnings ?? [], UpdatedStates = updatedStates ?? []
        };
}
