using System.IO.Compression;
using System.Text.Json;
using MiviDex.Common.Config;

namespace MiviDex.Common.CustomOverlay;

/// <summary>
/// Exports a static overlay as a .lboverlay package (a zip of its folder plus overlay.json) and
/// imports such a package as a new overlay in a folder the program owns.
/// </summary>
public class CustomOverlayPackageService(CustomOverlayManager overlayManager)
{
    public const string ManifestEntryName = "overlay.json";

    public async Task<CustomOverlayExportResult> ExportAsync(Guid overlayId, CancellationToken cancellationToken = default)
    {
        var overlay = overlayManager.GetById(overlayId);
        if (overlay == null)
            return CustomOverlayExportResult.Failed("overlay-not-found");
        // Only static overlays are packaged; dev overlays are refused before any archive is built.
        if (overlay.Mode != CustomOverlayMode.Static)
            return CustomOverlayExportResult.Failed("dev-overlays-not-exportable");
        if (!Directory.Exists(overlay.SourcePath))
            return CustomOverlayExportResult.Failed("overlay-source-missing");

        // Not disposed here: the caller owns the returned stream, which starts at position 0.
        var stream = new MemoryStream();
        // leaveOpen keeps the memory stream usable after the archive is disposed; disposing writes
        // the zip directory, so the stream is rewound only after this block.
        using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, leaveOpen: true))
        {
            var manifest = new CustomOverlayPackageManifest
            {
                Name = overlay.Name,
                Description = overlay.Description,
                Phase = overlay.Phase,
                Version = overlay.Version,
                PreviewWidth = overlay.PreviewWidth,
                PreviewHeight = overlay.PreviewHeight
            };
            // The manifest is written first, and a file named overlay.json at the folder root is
            // skipped below, so the package holds one manifest.
            await using (var entry = archive.CreateEntry(ManifestEntryName).Open())
            {
                await JsonSerializer.SerializeAsync(entry, manifest, ConfigUtils.SerializerOptions, cancellationToken);
            }

            foreach (var file in Directory.EnumerateFiles(overlay.SourcePath, "*", SearchOption.AllDirectories))
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Zip entry names use '/' whatever the platform separator is.
                var relative = Path.GetRelativePath(overlay.SourcePath, file).Replace(Path.DirectorySeparatorChar, '/');
                // The package holds what the overlay serves, not its dependencies.
                if (relative.StartsWith("node_modules/", StringComparison.Ordinal) || relative == ManifestEntryName)
                    continue;
                archive.CreateEntryFromFile(file, relative);
            }
        }
        stream.Position = 0;
        return new CustomOverlayExportResult(true, stream, null);
    }

    public async Task<CustomOverlayImportResult> ImportAsync(Stream package, CancellationToken cancellationToken = default)
    {
        // A fresh folder per import, so imports never share or overwrite one another's files.
        var targetPath = Path.Combine(CustomOverlayManager.PackagesPath, Guid.NewGuid().ToString("N"));
        try
        {
            using var archive = new ZipArchive(package, ZipArchiveMode.Read, leaveOpen: true);
            var manifestEntry = archive.GetEntry(ManifestEntryName);
            // The manifest is checked before the folder is created, so these failures leave
            // nothing on disk.
            if (manifestEntry == null)
                return CustomOverlayImportResult.Failed("manifest-missing");

            CustomOverlayPackageManifest? manifest;
            await using (var manifestStream = manifestEntry.Open())
            {
                manifest = await JsonSerializer.DeserializeAsync<CustomOverlayPackageManifest>(manifestStream, ConfigUtils.SerializerOptions, cancellationToken);
            }
            if (manifest == null || string.IsNullOrWhiteSpace(manifest.Name))
                return CustomOverlayImportResult.Failed("manifest-invalid");

            Directory.CreateDirectory(targetPath);
            foreach (var entry in archive.Entries.Where(e => e.FullName != ManifestEntryName))
            {
                cancellationToken.ThrowIfCancellationRequested();
                var destination = Path.GetFullPath(Path.Combine(targetPath, entry.FullName));
                // An entry whose full path falls outside the target folder, such as "../x" or a
                // rooted path, throws; the catch below then deletes the folder.
                if (!destination.StartsWith(Path.GetFullPath(targetPath) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                    throw new InvalidDataException($"Package entry {entry.FullName} leaves the overlay folder");
                // Names ending in '/' are directory entries.
                if (entry.FullName.EndsWith('/'))
                {
                    Directory.CreateDirectory(destination);
                    continue;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(destination)!);
                // A repeated entry name overwrites the earlier file.
                entry.ExtractToFile(destination, overwrite: true);
            }

            // isManagedPackage marks the folder as one the program created; an imported overlay
            // has no dev script.
            var overlay = overlayManager.Add(manifest.Name, CustomOverlayMode.Static, targetPath, null, manifest.Description,
                manifest.Phase, manifest.Version, isManagedPackage: true, manifest.PreviewWidth, manifest.PreviewHeight);
            return new CustomOverlayImportResult(true, overlay, null);
        }
        catch (Exception ex) when (ex is InvalidDataException or JsonException or IOException)
        {
            // Only these three exception types become a result; any other, cancellation included,
            // propagates. JSON errors report manifest-invalid, the rest package-invalid.
            if (Directory.Exists(targetPath))
                Directory.Delete(targetPath, recursive: true);
            return CustomOverlayImportResult.Failed(ex is JsonException ? "manifest-invalid" : "package-invalid");
        }
    }
}
