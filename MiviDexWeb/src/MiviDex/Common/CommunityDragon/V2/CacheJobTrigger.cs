namespace MiviDex.Common.CommunityDragon.V2;

/// <summary>
/// What started an asset cache job.
/// </summary>
public enum CacheJobTrigger
{
    Startup,
    Manual,
    Cleanup
}
