using System.Collections.Concurrent;
using System.Text.Json;
using MiviDex.Common.Config;
using MiviDex.Common.Data;
using MiviDex.Web.Config;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Common.CommunityDragon.V2;

/// <summary>
/// Keeps the game data of each game version (champion list and portraits, champion spells, summoner
/// spells, runes and their icons) from Community Dragon in the hosted cache folder, one folder a
/// version, and fills <see cref="ChampionDataCache"/>, <see cref="SummonerSpellDataCache"/> and
/// <see cref="PerkInfoCacheV2"/>.
/// One job runs at a time; each change of the job is published through JobSnapshotChanged.
/// </summary>
public sealed class CommunityDragonManagerV2 : IHostedService
{
    private const string SummaryFileName = "champion-summary.json";
    private const string IndexFileName = "versions.json";
    private const string SummonerSpellsFileName = "summoner-spells.json";
    private const string PerksFileName = "perks.json";

    private readonly ILogger<CommunityDragonManagerV2> _logger;
    private readonly CommunityDragonConfig _config;
    private readonly IHttpClientFactory _httpClientFactory;
    /// <summary>
    /// One cache job at a time. Download, verification and removal all take this lock, so folders
    /// and the index never change under two jobs.
    /// </summary>
    private readonly SemaphoreSlim _jobLock = new(1, 1);
    private readonly Lock _snapshotLock = new();
    /// <summary>
    /// Keys always have patch 0 ("14.23.0"), and GetVersionStatus looks up the same way.
    /// </summary>
    private readonly ConcurrentDictionary<StringVersion, CacheVersionStatus> _status = new();
    private readonly CancellationTokenSource _stopping = new();

    /// <summary>
    /// Cached version ("14.23") to the time it was last cached or used.
    /// </summary>
    private ConcurrentDictionary<string, DateTime> _lastUsed = new();
    private CacheJobSnapshot _snapshot = new();
    /// <summary>
    /// Raised by one for every snapshot under _snapshotLock, so listeners can put snapshots in
    /// order and drop stale ones.
    /// </summary>
    private long _sequence;

    public event EventHandler<CacheJobSnapshot>? JobSnapshotChanged;

    public CommunityDragonManagerV2(ILogger<CommunityDragonManagerV2> logger, CommunityDragonConfig config,
        IHttpClientFactory httpClientFactory)
    {
        _logger = logger;
        _config = config;
        _httpClientFactory = httpClientFactory;
    }

    private static string CacheRoot => Path.Combine(ConfigUtils.HostedDataPath, "cdragon");

    /// <summary>
    /// "14.23.1" gives "14.23". The patch is ignored for folders and index keys.
    /// </summary>
    private static string VersionKey(StringVersion version) => $"{version.Major}.{version.Minor}";

    private static string VersionFolder(StringVersion version) => Path.Combine(CacheRoot, VersionKey(version));

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // Startup does not wait for downloads. The work runs with the service's own token, which
        // StopAsync cancels.
        _ = Task.Run(() => InitializeAsync(_stopping.Token), CancellationToken.None);
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        // Cancels the background work without waiting for it to finish.
        _stopping.Cancel();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Loads the cached versions, checks them, and caches the fallback realm's current version.
    /// </summary>
    public async Task InitializeAsync(CancellationToken ct = default)
    {
        try
        {
            // The index has to be loaded first, because verification walks its versions.
            LoadIndex();
            await VerifyCacheAsync(ct);
            // Runs after verification, so the current version is downloaded or completed even when
            // the check marked it failed.
            await EnsurePatchCachedAsync(_config.FallbackRealm, CacheJobTrigger.Startup, ct);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Asset cache initialization failed");
        }
    }

    public CacheJobSnapshot GetJobSnapshot()
    {
        // Snapshots are replaced under the lock, never changed in place, so handing out the
        // reference is enough.
        lock (_snapshotLock)
            return _snapshot;
    }

    /// <summary>
    /// Reported with the patch as 0, newest first, e.g. 14.23.0 before 14.22.0.
    /// </summary>
    public IEnumerable<Version> GetVerifiedVersions() => _status
        .Where(entry => entry.Value == CacheVersionStatus.Verified)
        .Select(entry => new Version(entry.Key.Major, entry.Key.Minor, entry.Key.Patch))
        .OrderByDescending(v => v)
        .ToList();

    public bool IsVersionVerified(StringVersion version) => GetVersionStatus(version) == CacheVersionStatus.Verified;

    public IReadOnlyList<StringVersion> GetFailedVersions() => _status
        .Where(entry => entry.Value == CacheVersionStatus.Failed)
        .Select(entry => entry.Key)
        .ToList();

    /// <summary>
    /// Only major and minor count: "14.23.1" is the cached "14.23".
    /// </summary>
    public CacheVersionStatus GetVersionStatus(StringVersion? version)
    {
        if (version == null)
            return CacheVersionStatus.NotCached;
        return _status.GetValueOrDefault(new StringVersion(version.Major, version.Minor, 0), CacheVersionStatus.NotCached);
    }

    public IReadOnlyDictionary<string, DateTime> GetCachedVersionsWithUsage() => new Dictionary<string, DateTime>(_lastUsed);

    /// <summary>
    /// The current game version of a realm ("EUW1"), or null where the realm is unknown.
    /// </summary>
    public async Task<string?> GetRealmVersionAsync(string realm, CancellationToken ct = default)
    {
        // RealmVersionUrl takes the realm as {0}, lower-cased and escaped ("EUW1" becomes "euw1").
        // The answer holds the version in "v".
        var url = string.Format(_config.RealmVersionUrl, Uri.EscapeDataString(realm.ToLowerInvariant()));
        using var response = await _httpClientFactory.CreateClient().GetAsync(url, ct);
        if (!response.IsSuccessStatusCode)
            return null;
        using var json = JsonDocument.Parse(await response.Content.ReadAsStringAsync(ct));
        return json.RootElement.TryGetProperty("v", out var v) ? v.GetString() : null;
    }

    public async Task<bool> EnsurePatchCachedAsync(string realm, CacheJobTrigger trigger, CancellationToken ct = default)
    {
        var version = await GetRealmVersionAsync(realm, ct);
        // An unknown realm or an unparsable version answers false and leaves the cache untouched.
        if (!StringVersion.TryParse(version, out var parsed))
        {
            _logger.LogWarning("No game version found for realm {Realm}", realm);
            return false;
        }
        return await EnsurePatchCachedAsync(parsed, trigger, ct);
    }

    /// <summary>
    /// Downloads the version's champion list, the game data files and the portraits and icons
    /// missing from its folder. True when every file is in place afterwards.
    /// </summary>
    public async Task<bool> EnsurePatchCachedAsync(StringVersion version, CacheJobTrigger trigger, CancellationToken ct = default)
    {
        var key = new StringVersion(version.Major, version.Minor, 0);
        await _jobLock.WaitAsync(ct);
        try
        {
            // Started only after the lock is taken, so the snapshot always describes the job that
            // is running.
            StartJob(VersionKey(key), trigger);
            // Stays Downloading for the whole job; the end of the job or the catch below sets the
            // final status.
            _status[key] = CacheVersionStatus.Downloading;
            var folder = VersionFolder(key);
            Directory.CreateDirectory(Path.Combine(folder, "champion-icons"));
            Directory.CreateDirectory(Path.Combine(folder, "champions"));
            var http = _httpClientFactory.CreateClient();

            Update(s => s with { Phase = CacheJobPhase.DownloadingManifest, AssetType = CacheAssetType.ChampionSummary, CurrentFile = SummaryFileName });
            var summaryPath = Path.Combine(folder, SummaryFileName);
            // The champion list is always downloaded again. Other data files are skipped when
            // already on disk.
            var summary = await http.GetByteArrayAsync(DataUrl(key, SummaryFileName), ct);
            await File.WriteAllBytesAsync(summaryPath, summary, ct);

            var champions = ReadSummary(key, summary);
            Update(s => s with { AssetType = CacheAssetType.GameData });
            // Any failure among these data files ends the whole job in the catch below, unlike
            // portrait and icon failures.
            foreach (var file in DataFiles(champions).Where(f => !File.Exists(Path.Combine(folder, f))))
            {
                Update(s => s with { CurrentFile = file });
                var bytes = await http.GetByteArrayAsync(DataUrl(key, file), ct);
                await File.WriteAllBytesAsync(Path.Combine(folder, file), bytes, ct);
            }

            // Champion portraits plus every icon the game data names. LoadGameData also fills the
            // spell, rune and champion caches here.
            var objects = champions
                .Select(c => (Type: CacheAssetType.ChampionIcon, Url: DataUrl(key, $"champion-icons/{c.Id}.png"), Path: IconPath(key, c.Id)))
                .Concat(LoadGameData(key, champions).Select(icon => (Type: CacheAssetType.GameIcon, Url: AssetUrl(key, icon), Path: Path.Combine(folder, icon))))
                .ToList();
            var missing = objects.Where(o => !File.Exists(o.Path)).ToList();
            // Files already on disk count as done: 170 objects with 20 missing start at 150 of
            // 170.
            Update(s => s with
            {
                Phase = CacheJobPhase.DownloadingObjects, AssetType = CacheAssetType.ChampionIcon,
                TotalAssets = objects.Count, CompletedAssets = objects.Count - missing.Count, IsTotalExact = true
            });

            var failed = 0;
            foreach (var item in missing)
            {
                // Only HTTP failures of a single file are counted and skipped. Cancellation and
                // disk errors end the whole job.
                ct.ThrowIfCancellationRequested();
                try
                {
                    var bytes = await http.GetByteArrayAsync(item.Url, ct);
                    Directory.CreateDirectory(Path.GetDirectoryName(item.Path)!);
                    await File.WriteAllBytesAsync(item.Path, bytes, ct);
                    Update(s => s with { CompletedAssets = s.CompletedAssets + 1, AssetType = item.Type, CurrentFile = Path.GetFileName(item.Path) });
                }
                catch (HttpRequestException ex)
                {
                    failed++;
                    _logger.LogWarning(ex, "Failed to download {File} ({Version})", item.Url, VersionKey(key));
                    // Set from the local count, not added to the snapshot's value.
                    Update(s => s with { FailedAssets = failed });
                }
            }

            // The champions are cached even when some files failed, so a Failed version can still
            // be used in part.
            ChampionDataCache.SetVersion(key, champions);
            // Caching counts as use and restarts the retention period.
            _lastUsed[VersionKey(key)] = DateTime.UtcNow;
            SaveIndex();
            _status[key] = failed == 0 ? CacheVersionStatus.Verified : CacheVersionStatus.Failed;
            Update(s => s with
            {
                State = failed == 0 ? CacheJobState.Completed : CacheJobState.Failed, Phase = CacheJobPhase.None,
                Readiness = failed == 0 ? CacheReadiness.Ready : CacheReadiness.Partial, CurrentFile = null,
                ErrorCode = failed == 0 ? null : "download_failed",
                ErrorDetail = failed == 0 ? null : $"{failed} files could not be downloaded", Retryable = failed > 0
            });
            return failed == 0;
        }
        catch (Exception ex) when (ex is HttpRequestException or IOException or JsonException or OperationCanceledException)
        {
            _logger.LogError(ex, "Failed to cache game version {Version}", VersionKey(key));
            // A version whose champion list was saved is Failed and can be retried. Without that
            // list it counts as never cached.
            _status[key] = File.Exists(Path.Combine(VersionFolder(key), SummaryFileName))
                ? CacheVersionStatus.Failed
                : CacheVersionStatus.NotCached;
            // Retryable only for network errors and cancellation, not for disk or parse errors.
            Update(s => s with
            {
                State = CacheJobState.Failed, Phase = CacheJobPhase.None, Readiness = CacheReadiness.Missing,
                ErrorCode = ex.GetType().Name, ErrorDetail = ex.Message, Retryable = ex is HttpRequestException or OperationCanceledException
            });
            return false;
        }
        finally
        {
            _jobLock.Release();
        }
    }

    public async Task RemoveVersionAsync(string version)
    {
        // Throws on an unparsable version. The patch is ignored, as for every key.
        if (!StringVersion.TryParse(version, out var parsed))
            throw new ArgumentException($"Invalid version {version}");
        var key = new StringVersion(parsed.Major, parsed.Minor, 0);
        // Waits for any running job without a timeout or cancellation.
        await _jobLock.WaitAsync();
        try
        {
            RemoveVersion(key);
            SaveIndex();
        }
        finally
        {
            _jobLock.Release();
        }
    }

    /// <summary>
    /// Drops the versions unused for longer than the retention days (never the newest), then checks
    /// that every file of the others is in place and loads them; a version missing files is marked
    /// failed.
    /// </summary>
    public async Task VerifyCacheAsync(CancellationToken ct = default)
    {
        await _jobLock.WaitAsync(ct);
        try
        {
            StartJob(null, CacheJobTrigger.Cleanup);
            Update(s => s with { Phase = CacheJobPhase.Cleaning });
            // Newest first. Index keys that do not parse are left out of removal.
            var versions = _lastUsed.Keys
                .Select(k => StringVersion.TryParse(k, out var v) ? v : null)
                .OfType<StringVersion>()
                .OrderByDescending(v => v)
                .ToList();
            // With 30 retention days, a version last used more than 30 days ago is removed.
            var cutoff = DateTime.UtcNow.AddDays(-_config.PatchRetentionDays);
            // Skip(1) keeps the newest version whatever its age.
            foreach (var version in versions.Skip(1).Where(v => _lastUsed[VersionKey(v)] < cutoff))
            {
                _logger.LogInformation("Removing game version {Version} from the asset cache", VersionKey(version));
                RemoveVersion(version);
            }

            // The total counts every index key. Keys that do not parse count as done without any
            // check.
            Update(s => s with { Phase = CacheJobPhase.Verifying, TotalAssets = _lastUsed.Count, IsTotalExact = true });
            foreach (var key in _lastUsed.Keys.ToList())
            {
                ct.ThrowIfCancellationRequested();
                if (StringVersion.TryParse(key, out var version))
                    _status[version] = await VerifyVersionAsync(version, ct);
                Update(s => s with { CompletedAssets = s.CompletedAssets + 1, CurrentFile = key });
            }
            SaveIndex();
            // Counts versions, not files, including those left Failed by earlier download jobs.
            var failed = GetFailedVersions().Count;
            Update(s => s with
            {
                State = failed == 0 ? CacheJobState.Completed : CacheJobState.Failed, Phase = CacheJobPhase.None,
                CurrentFile = null, FailedAssets = failed, Retryable = failed > 0,
                ErrorDetail = failed == 0 ? null : $"{failed} cached versions are incomplete"
            });
        }
        finally
        {
            _jobLock.Release();
        }
    }

    private async Task<CacheVersionStatus> VerifyVersionAsync(StringVersion version, CancellationToken ct)
    {
        var summaryPath = Path.Combine(VersionFolder(version), SummaryFileName);
        // A version without its champion list is Failed here. Verification never downloads
        // anything.
        if (!File.Exists(summaryPath))
            return CacheVersionStatus.Failed;
        try
        {
            var champions = ReadSummary(version, await File.ReadAllBytesAsync(summaryPath, ct));
            var icons = LoadGameData(version, champions);
            ChampionDataCache.SetVersion(version, champions);
            // Verified only when every portrait and every icon named by the game data exists. A
            // missing data file throws in LoadGameData and ends up Failed.
            return champions.All(c => File.Exists(IconPath(version, c.Id))) && icons.All(icon => File.Exists(Path.Combine(VersionFolder(version), icon)))
                ? CacheVersionStatus.Verified
                : CacheVersionStatus.Failed;
        }
        catch (Exception ex) when (ex is JsonException or IOException)
        {
            _logger.LogWarning(ex, "Unreadable game data of game version {Version}", VersionKey(version));
            return CacheVersionStatus.Failed;
        }
    }

    /// <summary>
    /// Clears the index entry, status and caches before deleting the folder. The caller saves the
    /// index.
    /// </summary>
    private void RemoveVersion(StringVersion version)
    {
        _lastUsed.TryRemove(VersionKey(version), out _);
        _status.TryRemove(version, out _);
        ChampionDataCache.RemoveVersion(version);
        SummonerSpellDataCache.RemoveVersion(VersionKey(version));
        if (Directory.Exists(VersionFolder(version)))
            Directory.Delete(VersionFolder(version), true);
    }

    /// <summary>
    /// Community Dragon names the language "default" for en_US and the lower-case locale otherwise.
    /// </summary>
    private string DataUrl(StringVersion version, string file) => AssetUrl(version, $"v1/{file}");

    private string AssetUrl(StringVersion version, string path)
    {
        // "en_US" gives "default"; "de_DE" gives "de_de".
        var locale = string.Equals(_config.Locale, "en_US", StringComparison.OrdinalIgnoreCase) ? "default" : _config.Locale.ToLowerInvariant();
        // Gives <raw>/14.23/plugins/rcp-be-lol-game-data/<region>/<locale>/<path>.
        return $"{_config.CommunityDragonRawUrl.TrimEnd('/')}/{VersionKey(version)}/plugins/rcp-be-lol-game-data/{_config.Region}/{locale}/{path}";
    }

    /// <summary>
    /// Summoner spells first, then runes, then one file per champion.
    /// </summary>
    private static IEnumerable<string> DataFiles(List<ChampionData> champions) =>
        champions.Select(c => $"champions/{c.Id}.json").Prepend(PerksFileName).Prepend(SummonerSpellsFileName);

    /// <summary>
    /// Reads the version's summoner spells, runes and champion spells from its folder into
    /// <see cref="SummonerSpellDataCache"/>, <see cref="PerkInfoCacheV2"/> and the champions'
    /// Spells. Answers the icons they name, as paths under the version folder.
    /// </summary>
    private static List<string> LoadGameData(StringVersion version, List<ChampionData> champions)
    {
        var icons = new List<string>();
        // Community Dragon names a file "/lol-game-data/assets/<path>"; it serves it lower case
        // under the game data folder, and the cache keeps it under the same path.
        string Icon(JsonElement e, string property)
        {
            // "/lol-game-data/assets/v1/perk-images/a.png" gives "v1/perk-images/a.png".
            var path = (e.GetProperty(property).GetString() ?? "").Replace("/lol-game-data/assets/", "", StringComparison.OrdinalIgnoreCase).ToLowerInvariant();
            // An empty icon path leaves the asset empty and adds nothing to download.
            if (path.Length == 0)
                return "";
            icons.Add(path);
            // Web path into the hosted data folder. The file is downloaded to the same relative
            // path under the version folder.
            return $"/{ConfigUtils.RelativeHostedData}/cdragon/{VersionKey(version)}/{path}";
        }
        // A missing file throws FileNotFoundException, an IOException, which the callers catch.
        JsonElement Read(string file) => JsonSerializer.Deserialize<JsonElement>(File.ReadAllBytes(Path.Combine(VersionFolder(version), file)));

        SummonerSpellDataCache.SetVersion(VersionKey(version), Read(SummonerSpellsFileName).EnumerateArray()
            .Select(e => new SummonerSpellData
            {
                Id = e.GetProperty("id").GetInt32(), Name = e.GetProperty("name").GetString() ?? "",
                IconName = Path.GetFileName(e.GetProperty("iconPath").GetString() ?? ""), LocalAsset = Icon(e, "iconPath")
            }).ToList());
        // The rune cache takes no version, so the version loaded last replaces it.
        PerkInfoCacheV2.Set(Read(PerksFileName).EnumerateArray()
            .Select(e => new PerkInfo { Id = e.GetProperty("id").GetInt32(), Name = e.GetProperty("name").GetString() ?? "", IconAsset = Icon(e, "iconPath") })
            .ToList());
        foreach (var champion in champions)
            champion.Spells = Read($"champions/{champion.Id}.json").GetProperty("spells").EnumerateArray()
                .Select(e => new ChampionAbilityData
                {
                    IconName = Path.GetFileName(e.GetProperty("abilityIconPath").GetString() ?? ""),
                    IconAsset = Icon(e, "abilityIconPath"), SpellName = e.GetProperty("name").GetString() ?? ""
                }).ToList();
        // Icons shared by several entries are downloaded only once.
        return icons.Distinct().ToList();
    }

    private static string IconPath(StringVersion version, int id) => Path.Combine(VersionFolder(version), "champion-icons", $"{id}.png");

    /// <summary>
    /// Reads the champion list; the entry with id -1 ("None") is no champion.
    /// </summary>
    private static List<ChampionData> ReadSummary(StringVersion version, byte[] json)
    {
        using var document = JsonDocument.Parse(json);
        // Only ids above 0 are kept, which drops the -1 "None" entry.
        return document.RootElement.EnumerateArray()
            .Select(e => new ChampionData
            {
                Id = e.GetProperty("id").GetInt32(),
                Alias = e.GetProperty("alias").GetString() ?? "",
                Name = e.GetProperty("name").GetString() ?? "",
                SquareImg = $"/{ConfigUtils.RelativeHostedData}/cdragon/{VersionKey(version)}/champion-icons/{e.GetProperty("id").GetInt32()}.png"
            })
            .Where(c => c.Id > 0)
            .ToList();
    }

    private void LoadIndex()
    {
        var path = Path.Combine(CacheRoot, IndexFileName);
        if (!File.Exists(path))
            return;
        // Replaces the whole index. A file holding JSON null gives an empty index.
        var index = JsonSerializer.Deserialize<Dictionary<string, DateTime>>(File.ReadAllText(path)) ?? [];
        _lastUsed = new ConcurrentDictionary<string, DateTime>(index);
    }

    private void SaveIndex()
    {
        Directory.CreateDirectory(CacheRoot);
        // The whole index is rewritten on every save.
        File.WriteAllText(Path.Combine(CacheRoot, IndexFileName), JsonSerializer.Serialize(_lastUsed));
    }

    private void StartJob(string? version, CacheJobTrigger trigger)
    {
        var now = DateTime.UtcNow;
        // A new job replaces the old snapshot entirely, so all counters and errors start empty.
        Update(_ => new CacheJobSnapshot
        {
            JobId = Guid.NewGuid().ToString("N"), Version = version, Trigger = trigger, State = CacheJobState.Running,
            Phase = CacheJobPhase.ResolvingVersion, StartedAtUtc = now
        });
    }

    private void Update(Func<CacheJobSnapshot, CacheJobSnapshot> change)
    {
        CacheJobSnapshot snapshot;
        lock (_snapshotLock)
        {
            // Sequence and time are stamped under the lock, so every snapshot gets a distinct and
            // increasing number.
            snapshot = change(_snapshot) with { Sequence = ++_sequence, UpdatedAtUtc = DateTime.UtcNow };
            _snapshot = snapshot;
        }
        // Raised outside the lock, so a slow handler does not hold up other updates. Handlers may
        // therefore see snapshots out of order; Sequence gives the order.
        JobSnapshotChanged?.Invoke(this, snapshot);
    }
}
