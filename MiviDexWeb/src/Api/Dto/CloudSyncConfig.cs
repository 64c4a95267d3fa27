namespace MiviDex.Web.Api.Dto;

/// <summary>
/// Which style sets a sync covers and whether local changes may be pushed.
/// </summary>
public class CloudSyncConfig
{
    public bool SyncOnLaunch { get; set; }
    public bool AutoUploadChanges { get; set; }
    public List<LocalSyncState> SyncedStyleSets { get; set; } = [];
}
