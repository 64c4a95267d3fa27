namespace MiviDex.Web.Services;

/// <summary>
/// Picks which advisory-feed JSON URL the dashboard fetches, choosing the staging or
/// production file according to the update channel.
/// </summary>
public static class AdvisoryFeedResolver
{
    public const string Bucket = "sample-advisory-feed";
    public const string Region = "eu-central-1";
    public const string ProductionKey = "advisories.json";
    public const string StagingKey = "advisories-staging.json";

#if DEBUG
    private const bool IsDebugBuild = true;
#else
    private const bool IsDebugBuild = false;
#endif

    public static bool UseStagingChannel => UpdateChannelResolver.IsStagingBuild();

    /// <summary>
    /// Returns the absolute URL the dashboard should fetch.
    /// </summary>
    public static string Resolve()
    {
        var key = UseStagingChannel ? StagingKey : ProductionKey;
        return $"https://{Bucket}.s3.{Region}.amazonaws.com/{key}";
    }
}
