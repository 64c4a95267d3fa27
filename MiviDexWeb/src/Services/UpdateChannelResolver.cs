using System;
using System.IO;
using System.Text.Json;
using MiviDex.Common.Config;
using MiviDex.Web.Config;
using Velopack;

namespace MiviDex.Web.Services;

/// <summary>
/// Maps the configured release channel to Velopack update options.
/// Velopack channel names: stable (<c>releases.win.json</c>) and beta (<c>releases.beta.json</c>).
/// </summary>
public static class UpdateChannelResolver
{
    public const string StableChannel = "stable";
    public const string BetaChannel = "beta";

    /// <summary>Velopack ExplicitChannel name; matches <c>-c</c> on vpk releases upload.</summary>
    public const string VelopackBetaChannel = "beta";

    /// <summary>Remote manifest for stable installs (<c>vpk releases upload -c stable</c>).</summary>
    public const string StableManifestFile = "releases.win.json";

    /// <summary>Remote manifest for beta installs (<c>vpk releases upload -c beta</c> →
    /// <c>releases.beta.json</c>).</summary>
    public const string BetaManifestFile = "releases.beta.json";

    public static string Normalize(string? channel)
    {
        if (string.Equals(channel, BetaChannel, StringComparison.OrdinalIgnoreCase))
            return VelopackBetaChannel;
        return StableChannel;
    }

    public static UpdateOptions BuildOptions(string? channel)
    {
        if (UpdateChannelResolver.IsStagingBuild())
            return new UpdateOptions { AllowVersionDowngrade = true };

        var normalized = Normalize(channel);
        return normalized switch
        {
            BetaChannel => new UpdateOptions
            {
                ExplicitChannel = VelopackBetaChannel,
                AllowVersionDowngrade = true,
            },
            _ => new UpdateOptions { AllowVersionDowngrade = true },
        };
    }

    /// <summary>Names a feed URL that replaces the bucket's address (a mirror, or a test's server).</summary>
    public const string FeedUrlEnvironmentVariable = "MIVIDEX_UPDATE_FEED_URL";

    /// <summary>Staging feeds live in a parallel bucket (`*-staging`) so staging deploys never
    /// overwrite stable releases.</summary>
    public static string ResolveFeedUrl(string baseBucket) =>
        Environment.GetEnvironmentVariable(FeedUrlEnvironmentVariable) is { Length: > 0 } feedUrl ? feedUrl.TrimEnd('/') + "/" :
        $"https://{(UpdateChannelResolver.IsStagingBuild() ? baseBucket + "-staging" : baseBucket)}.s3.eu-central-1.amazonaws.com/";

    /// <summary>Staging builds present their own update identity (title, install/startup
    /// registration) so a tester's staging client can run beside their stable client without
    /// claiming the same registry state.</summary>
    public static bool IsStagingBuild() => false;

    /// <summary>Appends the staging marker to a user-visible product name (" Staging" suffix).</summary>
    public static string StagingSuffixed(string baseName) => IsStagingBuild() ? baseName + " Staging" : baseName;

    /// <summary>Shared manager construction for every update entry point: picks the channel feed
    /// (staging bucket when the build says so) and the channel option block.</summary>
    public static Velopack.UpdateManager CreateManager(string baseBucket, string? channel) =>
        new(ResolveFeedUrl(baseBucket),
            BuildOptions(channel));

    /// <summary>Full URL of the channel manifest for this channel's feed.</summary>
    public static string ResolveManifestUrl(string baseBucket, string? channel)
    {
        var manifest = Normalize(channel) == VelopackBetaChannel ? BetaManifestFile : StableManifestFile;
        return ResolveFeedUrl(baseBucket) + manifest;
    }

    /// <summary>
    /// Reads the persisted channel from the app config file without touching the controller
    /// snapshot.
    /// </summary>
    public static string ReadPersistedChannel()
    {
        try
        {
            var path = ConfigUtils.GetFilePath<AppConfig>();
            if (!File.Exists(path))
                return StableChannel;
            using var doc = JsonDocument.Parse(File.ReadAllText(path));
            if (doc.RootElement.TryGetProperty("releaseChannel", out var ch) &&
                ch.ValueKind == JsonValueKind.String)
            {
                return Normalize(ch.GetString());
            }
        }
        catch
        {
            // Unreadable config: fall back to the stable default rather than guessing.
        }
        return StableChannel;
    }

    /// <summary>
    /// Channels available to pick, ordered safest-first.
    /// </summary>
    public static readonly string[] AvailableChannels =
    {
        StableChannel,
        BetaChannel,
    };
}
