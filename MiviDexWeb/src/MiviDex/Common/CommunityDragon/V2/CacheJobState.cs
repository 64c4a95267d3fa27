namespace MiviDex.Common.CommunityDragon.V2;

/// <summary>
/// State of the current cache job. Failed also covers jobs that finished with some files missing.
/// </summary>
public enum CacheJobState
{
    Idle,
    Running,
    Completed,
    Failed
}
