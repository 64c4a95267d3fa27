namespace MiviDex.Web.Services.Advisories;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using MiviDex.Common;
using MiviDex.Common.Config;
using MiviDex.Web.Config;
using MiviDex.Web.Rpc;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

/// <summary>
/// Reads the advisory feed (the address is <see cref="AppConfig.AdvisoryFeedUrl"/>, else the one
/// <see cref="AdvisoryFeedResolver"/> names) at start and every <see cref="RefreshInterval"/>, keeps the
/// advisories that target this app, channel, version and the currently active signals, leaves out the ones
/// the user dismissed at their current revision, and raises <see cref="AdvisoriesChanged"/> when that set changes.
/// </summary>
public sealed class AdvisoryService : BackgroundService
{
	public const string AppId = "desktop";
	private static readonly TimeSpan RefreshInterval = TimeSpan.FromMinutes(15);

	private readonly ILogger<AdvisoryService> _logger;
	private readonly AppConfig _appConfig;
	private readonly HttpClient _http = new() { Timeout = TimeSpan.FromSeconds(15) };
	private readonly Lock _lock = new();
	private readonly HashSet<string> _signals = new(StringComparer.Ordinal);
	private List<AdvisoryFeedEntry> _feed = new();
	private AdvisorySetDto _current = new();
	private string _currentSignature = string.Empty;

	public event Action<AdvisorySetDto>? AdvisoriesChanged;

	public AdvisoryService(ILogger<AdvisoryService> logger, AppConfig appConfig)
	{
		_logger = logger;
		_appConfig = appConfig;
	}

	public AdvisorySetDto Current => Volatile.Read(ref _current);

	public string FeedUrl => string.IsNullOrWhiteSpace(_appConfig.AdvisoryFeedUrl) ? AdvisoryFeedResolver.Resolve() : _appConfig.AdvisoryFeedUrl;

	protected override async Task ExecuteAsync(CancellationToken stoppingToken)
	{
		while (!stoppingToken.IsCancellationRequested)
		{
			await RefreshAsync(stoppingToken);
			await Task.Delay(RefreshInterval, stoppingToken);
		}
	}

	/// <summary>Fetches the feed once; a failed fetch keeps the advisories read last time.</summary>
	public async Task RefreshAsync(CancellationToken cancellationToken = default)
	{
		try
		{
			var feed = await _http.GetFromJsonAsync<AdvisoryFeed>(FeedUrl, cancellationToken);
			lock (_lock) _feed = feed?.Advisories ?? new();
		}
		catch (Exception ex) when (ex is not OperationCanceledException || !cancellationToken.IsCancellationRequested)
		{
			_logger.LogWarning(ex, "Could not read the advisory feed from {Url}", FeedUrl);
			return;
		}
		Publish();
	}

	/// <summary>Turns a capability signal on or off; advisories bound to a signal show only while it is on.</summary>
	public void SetSignal(string signal, bool active)
	{
		lock (_lock)
		{
			if (!(active ? _signals.Add(signal) : _signals.Remove(signal))) return;
		}
		Publish();
	}

	/// <summary>Hides a dismissible advisory at this revision for good; a later revision shows again.</summary>
	public void Dismiss(string id, int revision)
	{
		lock (_lock)
		{
			var entry = _feed.FirstOrDefault(a => a.Id == id && a.Revision == revision);
			if (entry is { Dismissible: false }) return;
			var key = DismissalKey(id, revision);
			if (_appConfig.DismissedAdvisories.Contains(key)) return;
			_appConfig.DismissedAdvisories = [.. _appConfig.DismissedAdvisories, key];
		}
		ConfigUtils.SaveConfig(_appConfig);
		Publish();
	}

	private static string DismissalKey(string id, int revision) => $"{id}@{revision}";

	private void Publish()
	{
		AdvisorySetDto set;
		lock (_lock)
		{
			var version = WebAppGlobals.AppVersion;
			var context = new AdvisoryTargetingContext(
				AppId,
				UpdateChannelResolver.Normalize(_appConfig.ReleaseChannel),
				new StringVersion(version.Major, version.Minor, version.Patch),
				new HashSet<string>(_signals),
				DateTimeOffset.UtcNow);
			var dismissed = _appConfig.DismissedAdvisories;
			set = new AdvisorySetDto
			{
				Advisories = _feed
					.Where(a => a.AppliesTo(context) && !(a.Dismissible && dismissed.Contains(DismissalKey(a.Id, a.Revision))))
					.Select(ToDto)
					.ToList(),
			};
			var signature = string.Join('|', set.Advisories.Select(a => $"{a.Id}@{a.Revision}"));
			if (signature == _currentSignature && _current.Advisories.Count == set.Advisories.Count) return;
			_currentSignature = signature;
			Volatile.Write(ref _current, set);
		}
		AdvisoriesChanged?.Invoke(set);
	}

	private static AdvisoryDto ToDto(AdvisoryFeedEntry entry) => new()
	{
		Id = entry.Id,
		Revision = entry.Revision,
		Severity = entry.Severity,
		Dismissible = entry.Dismissible,
		Title = Localized(entry.Title),
		Body = Localized(entry.Body),
		LinkUrl = entry.LinkUrl,
		LinkLabel = Localized(entry.LinkLabel),
		Signal = entry.Signal,
		UpdatedAt = entry.UpdatedAt,
	};

	private static IList<LocalizedTextDto> Localized(Dictionary<string, string> texts) =>
		texts.Select(pair => new LocalizedTextDto { Locale = pair.Key, Text = pair.Value }).ToList();

	public override void Dispose()
	{
		_http.Dispose();
		base.Dispose();
	}
}
