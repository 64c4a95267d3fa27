using MiviDex.Common.Config;
using MiviDex.Common.Database;

namespace MiviDex.Tests.Database;

/// <summary>
/// The tests of the local database share its one file in the test data folder, so they run one
/// after another, each on a fresh file.
/// </summary>
[CollectionDefinition(Name)]
public sealed class DatabaseCollection
{
    public const string Name = "Local database";

    /// <summary>Deletes the database file and the team icons left by an earlier test.</summary>
    public static void Reset()
    {
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        var file = Path.Combine(ConfigUtils.DataPath, DatabaseController.DatabaseFileName);
        foreach (var path in new[] { file, file + "-wal", file + "-shm" })
            if (File.Exists(path))
                File.Delete(path);
        if (Directory.Exists(TeamDatabase.TeamAssetsPath))
            Directory.Delete(TeamDatabase.TeamAssetsPath, true);
    }
}
