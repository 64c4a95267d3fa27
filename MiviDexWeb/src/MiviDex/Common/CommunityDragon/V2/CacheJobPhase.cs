namespace MiviDex.Common.CommunityDragon.V2;

/// <summary>
/// The step a running job is in; None when no job runs.
/// </summary>
public enum CacheJobPhase
{
    None,
    ResolvingVersion,
    DownloadingManifest,
    DownloadingObjects,
    Verifying,
    Cleaning
}
