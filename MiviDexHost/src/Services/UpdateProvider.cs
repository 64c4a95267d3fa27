/*
 * Checks a Velopack update feed for the configured release channel and, on hosts that have an
 * update UI, shows the update window with release notes. StartAsync stores the running version in
 * WebAppGlobals, falling back to a fixed development version when the app is not installed. When
 * lifecycle events exist, it checks again once the app finishes loading, honouring a version the
 * user skipped. Release notes come from the channel manifest, filtered to versions after the
 * current one up to the target, with the target's own notes as fallback. Each operation builds its
 * own UpdateManager from the feed bucket and channel.
 */
using System.Collections.Concurrent;
using System.Net.Http;
using MiviDex.Common;
using MiviDex.Host.Abstractions;
using MiviDex.Host.Services;
using MiviDex.Web;
using MiviDex.Web.Config;
using MiviDex.Web.Services;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NuGet.Versioning;
using Velopack;
using Velopack.Exceptions;
using SemanticVersion = NuGet.Versioning.SemanticVersion;

namespace MiviDex.Host.Services;

internal class UpdateProvider : IUpdateProvider, IHostedService
{
    private readonly ILogger<UpdateProvider> _logger;
    /// <summary>
    /// Null on hosts without a UI; an available update is then only logged.
    /// </summary>
    private readonly IUpdateUIProvider? _updateUIProvider;
    private readonly AppConfig _appConfig;
    private readonly UpdateFeedDescriptor _feedConfig;
    private readonly IAppLifecycleEvents? _appLifecycle;

    /// <summary>
    /// A host without a UI (the headless server) has no update window to show.
    /// </summary>
    public UpdateProvider(ILogger<UpdateProvider> logger, 
        AppConfig appConfig,
        UpdateFeedDescriptor feedConfig,
        IUpdateUIProvider? updateUIProvider = null, 
        IAppLifecycleEvents? appLifecycle = null)
    {
        _logger = logger;
        _updateUIProvider = updateUIProvider;
        _appConfig = appConfig;
        _feedConfig = feedConfig;
        _appLifecycle = appLifecycle;
    }

    private UpdateManager CreateUpdateManager() =>
        UpdateChannelResolver.CreateManager(_feedConfig.Bucket, _appConfig.ReleaseChannel);

    public bool CanUpdate()
    {
        var updateManager = CreateUpdateManager();
        // IsInstalled is false for portable or development runs, which makes UpdateLeagueBroadcast
        // return false at once.
        return updateManager.IsInstalled;
    }

    public async Task CheckForAndDisplayUpdate()
    {
        await UpdateLeagueBroadcast();
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        _logger?.LogInformation("Starting UpdateProvider");
        var updateManager = CreateUpdateManager();
        var version = updateManager.CurrentVersion;
        // A null CurrentVersion, as when not installed, reports DevelopVersion (7.2.7); otherwise
        // all five version parts are copied into a NuGet SemanticVersion.
        WebAppGlobals.AppVersion = version == null ? DevelopVersion : new SemanticVersion(version.Major, version.Minor, version.Patch, version.Release, version.Metadata);
        _logger?.LogInformation("App Version: {version} (channel: {channel}). Checking for update as soon as app has started", WebAppGlobals.AppVersion, _appConfig.ReleaseChannel);

        if (_appLifecycle != null)
        {
            // The handler is added each time StartAsync runs and performs the startup check with
            // skipSkippedVersion set.
            _appLifecycle.ApplicationLoadComplete += async (s, e) =>
            {
                await UpdateLeagueBroadcast(skipSkippedVersion: true);
            };
        }
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// The check at startup passes <paramref name="skipSkippedVersion"/>, so a version the user
    /// skipped in the update window is not offered again there; a check the user asks for still
    /// offers it.
    /// </summary>
    public async Task<bool> UpdateLeagueBroadcast(bool skipSkippedVersion = false)
    {
        // Returns true only when the update window was actually shown; every other path returns
        // false.
        if (CanUpdate() == false)
        {
            _logger?.LogInformation("Cannot update, skipping update check");
            return false;
        }

        var updateManager = CreateUpdateManager();
        UpdateInfo? newVersion;
        IReadOnlyList<UpdateReleaseNote> releaseMarkdown;
        try
        {
            newVersion = await updateManager.CheckForUpdatesAsync();
        }
        catch (NotInstalledException notInstalled)
        {
            _logger?.LogWarning(notInstalled, "Using portable, cannot check for updates");
            return false;
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Failed to check for updates, most likely in development environment or network error.");
            return false;
        }

        if (newVersion == null)
        {
            _logger?.LogInformation("No new version found on channel {channel}", _appConfig.ReleaseChannel);
            return false;
        }

        var target = newVersion.TargetFullRelease.Version;
        // The target is cut down to major, minor and patch before it is compared with
        // LastSkippedVersion.
        if (skipSkippedVersion && _appConfig.LastSkippedVersion == new StringVersion(target.Major, target.Minor, target.Patch))
        {
            _logger?.LogInformation("Update {version} was skipped by the user", target);
            return false;
        }

        // Notes are fetched before the UI check, so a headless host still downloads the manifest
        // before logging and returning.
        releaseMarkdown = await GetReleaseNotesForUpdateAsync(updateManager, newVersion);
        if (_updateUIProvider == null)
        {
            _logger?.LogInformation("Update {version} available; this host has no update window to offer it", newVersion.TargetFullRelease.Version);
            return false;
        }

        await _updateUIProvider.ShowUpdateWindowAsync(updateManager, newVersion, releaseMarkdown, CancellationToken.None);
        return true;
    }

    /// <summary>
    /// Static and shared by every instance for manifest downloads.
    /// </summary>
    private static readonly HttpClient HttpClient = new();
    private static readonly SemanticVersion DevelopVersion = new(7, 2, 7);

    private async Task<IReadOnlyList<UpdateReleaseNote>> GetReleaseNotesForUpdateAsync(UpdateManager updateManager,
        UpdateInfo updateInfo)
    {
        try
        {
            var manifestUrl = UpdateChannelResolver.ResolveManifestUrl(_feedConfig.Bucket, _appConfig.ReleaseChannel);
            var json = await HttpClient.GetStringAsync(manifestUrl);
            var feed = VelopackAssetFeed.FromJson(json);
            var targetVersion = updateInfo.TargetFullRelease.Version;
            var currentVersion = updateManager.CurrentVersion;
            // Keeps full releases that have a version inside the relevant range, newest first.
            // Example: current 7.2.7, target 7.4.0, feed 7.2.7, 7.3.0, 7.4.0 and 7.5.0 gives 7.4.0
            // and then 7.3.0.
            var releaseNotes = feed.Assets
                .Where(asset => asset.Type == VelopackAssetType.Full && asset.Version != null)
                .Where(asset => IsRelevantRelease(asset.Version, currentVersion, targetVersion, updateInfo.IsDowngrade))
                .OrderByDescending(asset => asset.Version)
                .ToList();

            if (releaseNotes.Count == 0)
            {
                return CreateTargetReleaseNotes(updateInfo);
            }

            return releaseNotes
                .Select(asset => new UpdateReleaseNote(asset.Version!.ToString(), asset.NotesHTML ?? ""))
                .ToList();
        }
        catch (Exception ex)
        {
            // Any failure in fetching, parsing or filtering falls back to the target's own notes,
            // so the window always gets at least one entry.
            _logger?.LogWarning(ex, "Failed to fetch update release notes; falling back to target release notes");
            return CreateTargetReleaseNotes(updateInfo);
        }
    }

    private static bool IsRelevantRelease(Velopack.SemanticVersion version, Velopack.SemanticVersion? currentVersion,
        Velopack.SemanticVersion targetVersion, bool isDowngrade)
    {
        // For a downgrade or an unknown current version, the range makes no sense, so only the
        // target's notes are shown.
        if (isDowngrade || currentVersion == null)
        {
            return version == targetVersion;
        }

        // The current version is excluded and the target is included.
        return version > currentVersion && version <= targetVersion;
    }

    private static IReadOnlyList<UpdateReleaseNote> CreateTargetReleaseNotes(UpdateInfo updateInfo)
    {
        var release = updateInfo.TargetFullRelease;
        return new[]
        {
            new UpdateReleaseNote(release.Version.ToString(), release.NotesHTML ?? "")
        };
    }
}
