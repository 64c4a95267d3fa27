using MiviDex.Common.Config;
using MiviDex.Common.Database.Model.Season;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace MiviDex.Common.Database;

/// <summary>
/// Owns the one context over the local database file (ConfigUtils.DataPath/db.sqlite) and runs
/// every database call on it, one at a time. CreateTableTask creates the file and its tables on
/// start; callers that need the database await it first. While a hosted workspace is active the
/// context is pointed at that workspace's cache file instead.
/// </summary>
public class DatabaseController : IDisposable
{
    public const string DatabaseFileName = "db.sqlite";

    private readonly ILogger<DatabaseController> _logger;
    private readonly SemaphoreSlim _gate = new(1, 1);
    private MainDbContext _context;

    public DatabaseController(ILogger<DatabaseController> logger)
    {
        _logger = logger;
        LocalDatabasePath = Path.Combine(ConfigUtils.DataPath, DatabaseFileName);
        _context = Open(LocalDatabasePath);
        CreateTableTask = CreateTablesAsync();
    }

    public string LocalDatabasePath { get; }

    public Task? CreateTableTask { get; }

    /// <summary>
    /// Counts the saved changes and database switches, so a result computed from the database can
    /// tell whether it is still current.
    /// </summary>
    public long Version => Interlocked.Read(ref _version);

    private long _version;

    private MainDbContext Open(string path)
    {
        Interlocked.Increment(ref _version);
        var context = new MainDbContext(new DbContextOptionsBuilder<MainDbContext>().UseSqlite("Data Source=" + path).Options);
        context.SavedChanges += (_, _) => Interlocked.Increment(ref _version);
        return context;
    }

    private async Task CreateTablesAsync()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(LocalDatabasePath)!);
        await _gate.WaitAsync().ConfigureAwait(false);
        try
        {
            await _context.Database.EnsureCreatedAsync().ConfigureAwait(false);
            // There is always a current season: matches and standings are filed under it, and the
            // only season cannot be deleted.
            if (!await _context.Seasons.AnyAsync().ConfigureAwait(false))
            {
                _context.Seasons.Add(new SeasonData { SeasonName = "Season 1", IsActive = true });
                await _context.SaveChangesAsync().ConfigureAwait(false);
            }
            _logger.LogInformation("Database ready at {Path}", LocalDatabasePath);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// Runs one unit of work on the context once the tables exist; calls never overlap. No row
    /// stays bound to the context afterwards, so each unit reads what is stored.
    /// </summary>
    public async Task<T> RunAsync<T>(Func<MainDbContext, Task<T>> work)
    {
        if (CreateTableTask != null)
            await CreateTableTask.ConfigureAwait(false);
        await _gate.WaitAsync().ConfigureAwait(false);
        try
        {
            return await work(_context).ConfigureAwait(false);
        }
        finally
        {
            _context.ChangeTracker.Clear();
            _gate.Release();
        }
    }

    public Task RunAsync(Func<MainDbContext, Task> work) =>
        RunAsync(async db => { await work(db).ConfigureAwait(false); return true; });

    /// <summary>
    /// Points the context at a hosted workspace's cache file; its rows replace the local ones
    /// until RestoreLocalReadsAsync.
    /// </summary>
    public Task RedirectReadsToHostedCacheAsync(string cachePath) => SwitchToAsync(cachePath);

    public Task RestoreLocalReadsAsync() => SwitchToAsync(LocalDatabasePath);

    private async Task SwitchToAsync(string path)
    {
        if (CreateTableTask != null)
            await CreateTableTask.ConfigureAwait(false);
        await _gate.WaitAsync().ConfigureAwait(false);
        try
        {
            var old = _context;
            _context = Open(path);
            await old.DisposeAsync().ConfigureAwait(false);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// Puts a copy of the given database file in place of the local one and reads from it.
    /// </summary>
    public async Task ReplaceLocalDatabaseAsync(string sourcePath)
    {
        if (CreateTableTask != null)
            await CreateTableTask.ConfigureAwait(false);
        await _gate.WaitAsync().ConfigureAwait(false);
        try
        {
            await _context.DisposeAsync().ConfigureAwait(false);
            // Pooled connections keep the file open; the WAL side files belong to the old file.
            SqliteConnection.ClearAllPools();
            foreach (var sideFile in new[] { LocalDatabasePath + "-wal", LocalDatabasePath + "-shm" })
                File.Delete(sideFile);
            File.Copy(sourcePath, LocalDatabasePath, overwrite: true);
            _context = Open(LocalDatabasePath);
            await _context.Database.EnsureCreatedAsync().ConfigureAwait(false);
            _logger.LogInformation("Database replaced from {Path}", sourcePath);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// Writes a consistent copy of the local database to the given file.
    /// </summary>
    public async Task SnapshotLocalDatabaseFileAsync(string destinationPath)
    {
        if (CreateTableTask != null)
            await CreateTableTask.ConfigureAwait(false);
        await _gate.WaitAsync().ConfigureAwait(false);
        try
        {
            await using var connection = new SqliteConnection("Data Source=" + LocalDatabasePath);
            await connection.OpenAsync().ConfigureAwait(false);
            await using var command = connection.CreateCommand();
            command.CommandText = "VACUUM INTO $path";
            command.Parameters.AddWithValue("$path", destinationPath);
            await command.ExecuteNonQueryAsync().ConfigureAwait(false);
        }
        finally
        {
            _gate.Release();
        }
    }

    public void Dispose()
    {
        _context.Dispose();
        _gate.Dispose();
    }
}
