/*
 * Serves settings calls from the client: it reports update state, turns analytics on or off,
 * switches the release channel and fetches release notes. The injected AppConfig and
 * AnalyticsConfig objects are changed in place and then passed to ConfigUtils.SaveConfig. The
 * update provider is optional, so without one the install state comes from Velopack's locator and
 * manual update checks only log. Release history is downloaded over HTTP from a manifest URL built
 * from the feed bucket and the stored channel.
 */
using MiviDex.Common.Config;
using MiviDex.Web.Config;
using MiviDex.Web.Services;
using Velopack.Locators;

namespace MiviDex.Web.Rpc;

public class SettingsRpcImpl : ISettingsRpc
{
    private readonly ILogger<SettingsRpcImpl> _logger;
    private readonly AppConfig _appConfig;
    private readonly UpdateFeedDescriptor _updateFeed;
    private readonly AnalyticsConfig _analytics;
    private readonly IUpdateProvider? _updateProvider;

    /// <summary>
    /// One static client is shared by every instance and call instead of being created per request.
    /// </summary>
    private static readonly HttpClient HttpClient = new();

    public SettingsRpcImpl(
        ILogger<SettingsRpcImpl> logger,
        AppConfig appConfig,
        UpdateFeedDescriptor updateFeed,
        AnalyticsConfig analytics,
        IUpdateProvider? updateProvider = null)
    {
        _logger = logger;
        _appConfig = appConfig;
        _updateFeed = updateFeed;
        _analytics = analytics;
        _updateProvider = updateProvider;
    }

    /// <summary>
    /// CurrentVersion tries the installed Velopack version, then WebAppGlobals.AppVersion, then
    /// "0.0.0". IsInstalled uses the provider's CanUpdate when a provider exists, and Velopack's
    /// install check otherwise.
    /// </summary>
    public Task<UpdateSettingsDto> GetUpdateSettings()
    {
        var locator = VelopackLocator.Current;
        var velopackInstalled = locator.CurrentlyInstalledVersion != null;

        return Task.FromResult(new UpdateSettingsDto
        {
            CurrentChannel = UpdateChannelResolver.Normalize(_appConfig.ReleaseChannel),
            CurrentVersion = locator.CurrentlyInstalledVersion?.ToString() ?? WebAppGlobals.AppVersion?.ToString() ?? "0.0.0",
            IsInstalled = _updateProvider?.CanUpdate() ?? velopackInstalled,
            AvailableChannels = UpdateChannelResolver.AvailableChannels,
            AnalyticsEnabled = _analytics.Enabled,
        });
    }

    /// <summary>
    /// Sets the flag and saves it even when the value is unchanged.
    /// </summary>
    public Task SetAnalyticsEnabled(bool enabled)
    {
        _analytics.Enabled = enabled;
        ConfigUtils.SaveConfig(_analytics);
        return Task.CompletedTask;
    }

    public Task SetReleaseChannel(string channel)
    {
        var normalized = UpdateChannelResolver.Normalize(channel);

        // The check runs on the raw input rather than the normalized value, so any input not
        // listed exactly in AvailableChannels logs a warning.
        if (Array.IndexOf(UpdateChannelResolver.AvailableChannels, channel) < 0)
        {
            _logger.LogWarning("Invalid release channel requested: {Channel} (coerced to {Normalized})",
                channel, normalized);
        }

        // An unchanged channel returns early, so nothing is saved and no update check runs.
        if (_appConfig.ReleaseChannel == normalized)
            return Task.CompletedTask;

        _logger.LogInformation("Release channel changed from {Old} to {New}",
            _appConfig.ReleaseChannel, normalized);

        _appConfig.ReleaseChannel = normalized;
        ConfigUtils.SaveConfig(_appConfig);

        // Re-check for updates with the new channel
        _updateProvider?.CheckForAndDisplayUpdate();

        return Task.CompletedTask;
    }

    public async Task CheckForUpdates()
    {
        // Without a provider there is nothing to check, so the call only logs and returns.
        if (_updateProvider == null)
        {
            _logger.LogInformation("Manual update check requested via RPC, but no update provider is registered");
            return;
        }

        _logger.LogInformation("Manual update check requested via RPC");
        await _updateProvider.CheckForAndDisplayUpdate();
    }

    /// <summary>
    /// Fetches the release-history assets manifest for the current channel and returns
    /// the short per-release change notes, ordered newest first.
    /// </summary>
    public async Task<ReleaseHistoryDto> GetReleaseHistory()
    {
        // The URL uses the channel as stored in AppConfig, which SetReleaseChannel only ever sets
        // to a normalized value.
        var url = UpdateChannelResolver.ResolveManifestUrl(_updateFeed.Bucket, _appConfig.ReleaseChannel);
        var currentVersion = VelopackLocator.Current.CurrentlyInstalledVersion?.ToString();

        try
        {
            var json = await HttpClient.GetStringAsync(url);
            var feed = Velopack.VelopackAssetFeed.FromJson(json);

            // Only Full assets are kept, so each version yields one entry, newest first.
            var releases = feed.Assets
                .Where(a => a.Type == Velopack.VelopackAssetType.Full)
                .OrderByDescending(a => a.Version)
                .Select(a =>
                {
                    // If the installed version is "1.4.0", only the entry whose version string is
                    // "1.4.0" gets IsCurrent. When nothing is installed, no entry is marked.
                    var version = a.Version?.ToString() ?? "";
                    return new ReleaseNoteEntryDto
                    {
                        Version = version,
                        NotesHtml = a.NotesHTML ?? "",
                        IsCurrent = currentVersion != null && version == currentVersion,
                    };
                })
                .ToList();

            return new ReleaseHistoryDto { Releases = releases };
        }
        catch (Exception ex)
        {
            // Any fetch or parse failure is logged, and the caller gets a default
            // ReleaseHistoryDto instead of an exception.
            _logger.LogWarning(ex, "Failed to fetch release history from {Url}", url);
            return new ReleaseHistoryDto();
        }
    }
}
