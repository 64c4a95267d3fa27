using System.IO.Compression;

namespace MiviDex.Common.Database;

/// <summary>
/// A database backup (.lbdb): a zip archive holding the database file as "db.sqlite" and the team
/// icons under "assets/&lt;teamId&gt;/&lt;file&gt;", the layout of the team icon folder.
/// </summary>
public static class DatabaseBackupArchive
{
    private const string DatabaseEntry = "db.sqlite";
    private const string AssetsPrefix = "assets/";

    /// <summary>The local team icon folder, packed as the archive's assets.</summary>
    public static string DefaultTeamAssetsRoot => TeamDatabase.TeamAssetsPath;

    public static async Task PackAsync(string databasePath, string assetsRoot, string destinationPath, CancellationToken ct = default)
    {
        // File.Create replaces an existing file at the destination.
        await using var output = File.Create(destinationPath);
        // Declared after the output, so it is disposed first and writes the zip directory before
        // the file closes.
        await using var zip = new ZipArchive(output, ZipArchiveMode.Create);
        // The database entry always comes first; without an assets folder the archive holds only
        // the database.
        await AddFileAsync(zip, databasePath, DatabaseEntry, ct).ConfigureAwait(false);
        if (!Directory.Exists(assetsRoot))
            return;
        foreach (var file in Directory.EnumerateFiles(assetsRoot, "*", SearchOption.AllDirectories))
        {
            // Entry names use '/' so they match the prefix test on restore.
            var relative = Path.GetRelativePath(assetsRoot, file).Replace('\\', '/');
            await AddFileAsync(zip, file, AssetsPrefix + relative, ct).ConfigureAwait(false);
        }
    }

    private static async Task AddFileAsync(ZipArchive zip, string path, string entryName, CancellationToken ct)
    {
        var entry = zip.CreateEntry(entryName, CompressionLevel.Optimal);
        await using var target = entry.Open();
        await using var source = File.OpenRead(path);
        await source.CopyToAsync(target, ct).ConfigureAwait(false);
    }

    /// <summary>True when the file is a zip archive that holds a database entry.</summary>
    public static async Task<bool> IsArchiveAsync(string path, CancellationToken ct = default)
    {
        var header = new byte[4];
        await using (var stream = File.OpenRead(path))
        {
            // A file shorter than four bytes cannot be a zip.
            if (await stream.ReadAtLeastAsync(header, 4, false, ct).ConfigureAwait(false) < 4)
                return false;
        }
        // The zip signature is checked first, so a plain database file is rejected without being
        // opened as an archive.
        if (header[0] != 'P' || header[1] != 'K' || header[2] != 3 || header[3] != 4)
            return false;
        try
        {
            // A corrupt zip, or one without the database entry, is not a backup; other errors,
            // such as a missing file, propagate.
            using var zip = ZipFile.OpenRead(path);
            return zip.GetEntry(DatabaseEntry) != null;
        }
        catch (InvalidDataException)
        {
            return false;
        }
    }

    public static async Task ExtractDatabaseAsync(string archivePath, string databasePath, CancellationToken ct = default)
    {
        using var zip = ZipFile.OpenRead(archivePath);
        var entry = zip.GetEntry(DatabaseEntry) ?? throw new InvalidDataException("The backup holds no database");
        await using var source = entry.Open();
        // Overwrites the database file at the path.
        await using var target = File.Create(databasePath);
        await source.CopyToAsync(target, ct).ConfigureAwait(false);
    }

    /// <summary>Writes the archive's assets into the folder (created if missing).</summary>
    public static async Task RestoreAssetsAsync(string archivePath, string assetsRoot, CancellationToken ct = default)
    {
        Directory.CreateDirectory(assetsRoot);
        using var zip = ZipFile.OpenRead(archivePath);
        foreach (var entry in zip.Entries)
        {
            // Only files under assets/ are restored; directory entries are skipped, existing files
            // are overwritten and files absent from the archive stay.
            if (!entry.FullName.StartsWith(AssetsPrefix, StringComparison.Ordinal) || entry.FullName.EndsWith('/'))
                continue;
            var target = Path.Combine(assetsRoot, entry.FullName[AssetsPrefix.Length..]);
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            await using var source = entry.Open();
            await using var output = File.Create(target);
            await source.CopyToAsync(output, ct).ConfigureAwait(false);
        }
    }
}
