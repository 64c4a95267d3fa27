using System.Reflection;
using Farsight.Auth;
using MiviDex.Common.Config;
using MiviDex.Common.Database;
using MiviDex.Web.Api.Dto;
using MiviDex.Web.Config;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Feature = NordeTecIPC.LeagueBroadcast.Commands.Feature;

namespace MiviDex.Web.Services;

/// <summary>
/// Backs the local database up to the cloud: on request (manual backup), on a schedule while
/// AutoBackup is on and the database changed since the last backup, and once on shutdown.
/// Nothing is uploaded on a schedule unless AutoBackup is set and the licence holds CloudDatabase.
/// </summary>
public sealed class CloudDbAutoBackupService : BackgroundService
{
    private static readonly TimeSpan s_interval = TimeSpan.FromMinutes(30);

    private readonly DbCloudSyncService _cloudSyncService;
    private readonly DatabaseController _databaseController;
    private readonly CloudDbConfig _config;
    private readonly IFeatureProvider _featureProvider;
    private readonly ILogger<CloudDbAutoBackupService> _logger;
    private readonly SemaphoreSlim _backupGate = new(1, 1);

    public CloudDbAutoBackupService(DbCloudSyncService cloudSyncService, DatabaseController databaseController,
        CloudDbConfig config, IFeatureProvider featureProvider, ILogger<CloudDbAutoBackupService> logger)
    {
        _cloudSyncService = cloudSyncService;
        _databaseController = databaseController;
        _config = config;
        _featureProvider = featureProvider;
        _logger = logger;
    }

    /// <summary>Raised when HasLocalChanges, LastBackupAt or IsBackingUp may have changed.</summary>
    public event EventHandler? StatusChanged;

    public bool IsBackingUp { get; private set; }

    public DateTime? LastBackupAt =>
        _config.LastBackupAtTicks is { } ticks ? new DateTime(ticks, DateTimeKind.Utc) : null;

    /// <summary>
    /// True when the database file (or its write-ahead log) was written after the last backup, or
    /// no backup was made yet.
    /// </summary>
    public bool HasLocalChanges
    {
        get
        {
            var path = _databaseController.LocalDatabasePath;
            if (!File.Exists(path)) return false;
            if (LastBackupAt is not { } last) return true;
            var written = File.GetLastWriteTimeUtc(path);
            var wal = path + "-wal";
            if (File.Exists(wal) && File.GetLastWriteTimeUtc(wal) > written) written = File.GetLastWriteTimeUtc(wal);
            return written > last;
        }
    }

    /// <summary>True when an automatic backup is due before the program closes.</summary>
    public bool NeedsShutdownFlush => _config.AutoBackup && HasLocalChanges && CanBackUpAutomatically();

    public void NotifyPreferencesChanged()
    {
        ConfigUtils.SaveConfig(_config);
        StatusChanged?.Invoke(this, EventArgs.Empty);
    }

    public Task<DbCloudSyncResult> FlushOnShutdownAsync() => BackupNowAsync(null, force: false, CancellationToken.None);

    /// <summary>
    /// Snapshots the local database with its team assets into a .lbdb archive and uploads it as a new
    /// cloud version. Unless forced, it runs only while AutoBackup is on and there are local changes.
    /// </summary>
    public async Task<DbCloudSyncResult> BackupNowAsync(string? name, bool force, CancellationToken cancellationToken)
    {
        if (!force && !(_config.AutoBackup && CanBackUpAutomatically()))
            return DbCloudSyncResult.Failed("Automatic backup is off.");
        if (!force && !HasLocalChanges)
            return DbCloudSyncResult.Failed("No local changes since the last backup.");
        if (!await _backupGate.WaitAsync(0, cancellationToken))
            return DbCloudSyncResult.Failed("A backup is already running.");

        var snapshotPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".sqlite");
        var archivePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".lbdb");
        IsBackingUp = true;
        StatusChanged?.Invoke(this, EventArgs.Empty);
        try
        {
            await _databaseController.SnapshotLocalDatabaseFileAsync(snapshotPath);
            await DatabaseBackupArchive.PackAsync(snapshotPath, DatabaseBackupArchive.DefaultTeamAssetsRoot, archivePath, cancellationToken);

            var backupName = string.IsNullOrWhiteSpace(name) ? $"Backup {DateTime.UtcNow:yyyy-MM-dd HH:mm}" : name;
            var appVersion = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "0.0.0";
            var result = await _cloudSyncService.UploadAsync(archivePath, backupName, Environment.MachineName, appVersion, cancellationToken);
            if (result.Success)
            {
                _config.LastBackupHash = result.Version?.ContentHash;
                _config.LastBackupAtTicks = DateTime.UtcNow.Ticks;
                ConfigUtils.SaveConfig(_config);
            }
            return result;
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogError(ex, "Cloud database backup failed");
            return DbCloudSyncResult.Failed($"Backup failed: {ex.Message}");
        }
        finally
        {
            TryDelete(snapshotPath);
            TryDelete(archivePath);
            IsBackingUp = false;
            _backupGate.Release();
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        using var timer = new PeriodicTimer(s_interval);
        while (await timer.WaitForNextTickAsync(stoppingToken))
        {
            if (!_config.AutoBackup || !HasLocalChanges || !CanBackUpAutomatically()) continue;
            var result = await BackupNowAsync(null, force: false, stoppingToken);
            if (!result.Success)
                _logger.LogWarning("Scheduled cloud database backup failed: {Error}", result.ErrorMessage);
        }
    }

    private bool CanBackUpAutomatically() => _featureProvider.HasFeature(Feature.CloudDatabase);

    private static void TryDelete(string path)
    {
        try
        {
            if (File.Exists(path)) File.Delete(path);
        }
        catch (IOException)
        {
        }
    }
}
