using Microsoft.Extensions.Logging;

namespace MiviDex.Common.Database;

/// <summary>
/// Swaps the whole local database for a restored one (a .lbdb backup or a loose database file)
/// and tells the listeners that everything they show must be read again.
/// </summary>
public class DatabaseRefreshService
{
    private readonly DatabaseController _controller;
    private readonly ILogger<DatabaseRefreshService> _logger;

    public DatabaseRefreshService(DatabaseController controller, ILogger<DatabaseRefreshService> logger)
    {
        _controller = controller;
        _logger = logger;
    }

    public event EventHandler? DatabaseReloaded;

    /// <summary>
    /// Replaces the database with the one in the file; a backup archive also replaces the team
    /// icons with its own.
    /// </summary>
    public async Task ReplaceDatabaseAndReloadAsync(string path)
    {
        if (await DatabaseBackupArchive.IsArchiveAsync(path).ConfigureAwait(false))
        {
            var extracted = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".sqlite");
            try
            {
                await DatabaseBackupArchive.ExtractDatabaseAsync(path, extracted).ConfigureAwait(false);
                await _controller.ReplaceLocalDatabaseAsync(extracted).ConfigureAwait(false);
            }
            finally
            {
                File.Delete(extracted);
            }
            if (Directory.Exists(DatabaseBackupArchive.DefaultTeamAssetsRoot))
                Directory.Delete(DatabaseBackupArchive.DefaultTeamAssetsRoot, true);
            await DatabaseBackupArchive.RestoreAssetsAsync(path, DatabaseBackupArchive.DefaultTeamAssetsRoot).ConfigureAwait(false);
        }
        else
        {
            await _controller.ReplaceLocalDatabaseAsync(path).ConfigureAwait(false);
        }
        _logger.LogInformation("Database reloaded from {Path}", path);
        DatabaseReloaded?.Invoke(this, EventArgs.Empty);
    }
}
