using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using MiviDex.Common.Config;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Set;

namespace MiviDex.Common.Style.Export;

/// <summary>
/// Packs a style set with its variants (and the uploaded assets they name) into one ".lbstyle" zip
/// file, and unpacks such a file into the local sets, variants and assets.
/// The package holds "manifest.json" (name and phase), "set.json", "variants/{type}/{name}.json"
/// and "assets/{path under the hosted data}".
/// </summary>
public class StylePackageService
{
    public const string PackageExtension = ".lbstyle";

    private record Manifest(int FormatVersion, string Name, SetPhaseType Phase);

    private readonly StyleSetManager _styleSetManager;
    private readonly StyleVariantManager _styleVariantManager;
    private readonly StyleExportOptions _defaultOptions;

    public StylePackageService(StyleSetManager styleSetManager, StyleVariantManager styleVariantManager, StyleExportOptions defaultOptions)
    {
        _styleSetManager = styleSetManager;
        _styleVariantManager = styleVariantManager;
        _defaultOptions = defaultOptions;
    }

    public async Task<StyleExportResult> ExportStyleSetAsync(SetPhaseType phase, string name, StyleExportOptions? options = null,
        CancellationToken cancellationToken = default)
    {
        // Callers that pass no options get the options given to the constructor.
        options ??= _defaultOptions;
        var styleSet = _styleSetManager.GetStyleSet(phase, name);
        if (styleSet == null)
        {
            return new StyleExportResult { ErrorMessage = $"Style set with name '{name}' was not found." };
        }

        var result = new StyleExportResult();
        // Entry name to content; sorted so the content hash does not depend on the order.
        var files = new SortedDictionary<string, byte[]>(StringComparer.Ordinal)
        {
            ["manifest.json"] = JsonSerializer.SerializeToUtf8Bytes(new Manifest(1, styleSet.Name, phase), ConfigUtils.SerializerOptions),
            ["set.json"] = JsonSerializer.SerializeToUtf8Bytes(styleSet, ConfigUtils.SerializerOptions)
        };

        // Several variants can name the same asset, and the set keeps each path once. Its ordinal
        // order fixes the order in which assets are read.
        var assets = new SortedSet<string>(StringComparer.Ordinal);
        foreach (var (identifier, entry) in styleSet)
        {
            // An unreadable variant is left out with a warning rather than failing the export. The
            // set.json still lists its entry.
            if (!_styleVariantManager.TryGetStyleVariant(identifier, entry.Variant, out var variant) || variant == null)
            {
                result.Warnings.Add($"Variant '{entry.Variant}' of {identifier} could not be read and was left out.");
                continue;
            }

            // Serialising with the runtime type writes the properties of the concrete variant
            // class. Import reads the middle segment back as the type identifier and the file name
            // as the variant name.
            files[$"variants/{identifier}/{entry.Variant}.json"] =
                JsonSerializer.SerializeToUtf8Bytes(variant, variant.GetType(), ConfigUtils.SerializerOptions);
            result.VariantsExported++;
            if (options.IncludeAssets)
            {
                // Each variant gets its own visited set. The set only stops cycles and repeat
                // visits within one object tree.
                CollectAssetPaths(variant, assets, new HashSet<object>(ReferenceEqualityComparer.Instance));
            }
        }

        foreach (var asset in assets)
        {
            var path = ConfigUtils.RelativeToAbsolutePath(asset);
            // Zip entry names use '/', and import splits on it. For example "images\logo.png"
            // becomes "assets/images/logo.png".
            var relative = Path.GetRelativePath(ConfigUtils.HostedDataPath, path).Replace('\\', '/');
            // A path that resolves outside the hosted data (".." first) or a file that is missing
            // is skipped with a warning, not an error.
            if (relative.StartsWith("..", StringComparison.Ordinal) || !File.Exists(path))
            {
                result.Warnings.Add($"Asset '{asset}' was not found in the hosted data and was left out.");
                continue;
            }

            files["assets/" + relative] = await File.ReadAllBytesAsync(path, cancellationToken);
            result.AssetsExported++;
        }

        // File.Create replaces any earlier package of the same set name in the target directory.
        Directory.CreateDirectory(options.TargetDirectory);
        var exportPath = Path.Combine(options.TargetDirectory, styleSet.Name + PackageExtension);
        await using (var stream = File.Create(exportPath))
        using (var archive = new ZipArchive(stream, ZipArchiveMode.Create))
        {
            foreach (var (entryName, content) in files)
            {
                await using var entryStream = archive.CreateEntry(entryName).Open();
                await entryStream.WriteAsync(content, cancellationToken);
            }
        }

        // The hash covers entry names and contents in the sorted order, not the zip bytes. The zip
        // holds per-entry timestamps that differ on every export, so the same set and assets give
        // the same hash.
        using var hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
        foreach (var (entryName, content) in files)
        {
            hash.AppendData(Encoding.UTF8.GetBytes(entryName));
            hash.AppendData(content);
        }

        // Lower-case hex, 64 characters for SHA-256.
        result.ContentHash = Convert.ToHexString(hash.GetHashAndReset()).ToLowerInvariant();
        result.ExportPath = exportPath;
        result.Success = true;
        return result;
    }

    /// <summary>
    /// Imports a package as a custom set. Nothing is written when the package is invalid or, without
    /// OverwriteExisting, when its set, a variant of other content or an asset already exists.
    /// </summary>
    public async Task<StyleImportResult> ImportStylePackageAsync(string packagePath, StyleImportOptions options,
        CancellationToken cancellationToken = default)
    {
        // Declared outside the try so they outlive the archive, which is closed at the end of the
        // try. Every entry is buffered in memory before anything is written.
        Manifest? manifest;
        StyleSet? styleSet;
        var variants = new List<(Type Type, string Name, string Json)>();
        var assets = new List<(string Path, byte[] Content)>();
        var result = new StyleImportResult();
        try
        {
            using var archive = ZipFile.OpenRead(packagePath);
            manifest = await ReadJsonAsync<Manifest>(archive, "manifest.json", cancellationToken);
            styleSet = await ReadJsonAsync<StyleSet>(archive, "set.json", cancellationToken);
            // A package missing either entry is invalid. From here on both are non-null.
            if (manifest == null || styleSet == null)
            {
                return StyleImportResult.Failed(StyleImportErrorKind.InvalidPackage, "The package has no style set.");
            }

            foreach (var entry in archive.Entries)
            {
                // Only "variants/{type}/{name}.json" with exactly three segments counts as a
                // variant. Deeper or shallower paths under "variants" are ignored.
                var parts = entry.FullName.Split('/');
                if (parts.Length == 3 && parts[0] == "variants" && parts[2].EndsWith(".json", StringComparison.Ordinal))
                {
                    // An unknown variant type is skipped with a warning, and the rest of the
                    // package still imports.
                    var type = _styleVariantManager.GetStyleVariantType(parts[1]);
                    if (type == null)
                    {
                        result.Warnings.Add($"Variant type '{parts[1]}' is unknown; '{parts[2]}' was skipped.");
                        continue;
                    }

                    using var reader = new StreamReader(entry.Open());
                    variants.Add((type, Path.GetFileNameWithoutExtension(parts[2]), await reader.ReadToEndAsync(cancellationToken)));
                }
                else if (parts.Length > 1 && parts[0] == "assets" && entry.Name.Length > 0)
                {
                    // The "assets/" prefix is stripped and the rest is resolved against the hosted
                    // data. GetFullPath folds any ".." segments. Entries with an empty Name are
                    // directory entries and never get here.
                    var path = Path.GetFullPath(Path.Combine(ConfigUtils.HostedDataPath, entry.FullName["assets/".Length..]));
                    // The trailing separator keeps a sibling folder from passing. With root
                    // "/data/hosted", "/data/hosted2/x" fails. A single asset outside the root
                    // rejects the whole package.
                    if (!path.StartsWith(Path.GetFullPath(ConfigUtils.HostedDataPath) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                    {
                        return StyleImportResult.Failed(StyleImportErrorKind.InvalidPackage, $"Asset '{entry.FullName}' lies outside the hosted data.");
                    }

                    using var content = new MemoryStream();
                    await using (var entryStream = entry.Open())
                    {
                        await entryStream.CopyToAsync(content, cancellationToken);
                    }

                    assets.Add((path, content.ToArray()));
                }
            }
        }
        catch (Exception e) when (e is InvalidDataException or JsonException or IOException)
        {
            // Corrupt zips, malformed JSON and read errors count as invalid packages. Any other
            // exception propagates.
            return StyleImportResult.Failed(StyleImportErrorKind.InvalidPackage, "The file is not a valid style package: " + e.Message);
        }

        // The set is saved under this name. The name inside set.json is overwritten below.
        var name = options.RenameStyleSetTo ?? manifest.Name;
        if (!StyleSetManager.IsValidStyleSetName(name))
        {
            return StyleImportResult.Failed(StyleImportErrorKind.InvalidPackage, $"Style set name '{name}' cannot be used as a file name.");
        }

        // Every conflict check runs before any write, so a conflict leaves the disk untouched.
        if (!options.OverwriteExisting)
        {
            var names = _styleSetManager.GetPhaseSets(manifest.Phase);
            // Names are compared case-insensitively against both preset and custom sets of the
            // phase. A null list counts as empty.
            if ((names.Preset ?? []).Concat(names.Custom ?? []).Contains(name, StringComparer.OrdinalIgnoreCase))
            {
                return StyleImportResult.Failed(StyleImportErrorKind.Conflict, $"Style set with name '{name}' already exists.");
            }

            // A variant that is already there with the same content (such as a built-in "Default")
            // is no collision.
            var variant = variants.FirstOrDefault(v => _styleVariantManager.VariantExists(GetIdentifier(v.Type), v.Name)
                && !IsSameVariant(v.Type, v.Name, v.Json));
            // FirstOrDefault yields a default tuple with a null Type when no variant collides.
            if (variant.Type != null)
            {
                return StyleImportResult.Failed(StyleImportErrorKind.Conflict,
                    $"Variant '{variant.Name}' of {GetIdentifier(variant.Type)} already exists.");
            }

            // An existing asset file is a conflict even when its bytes are identical.
            var asset = assets.FirstOrDefault(a => File.Exists(a.Path));
            if (asset.Path != null)
            {
                return StyleImportResult.Failed(StyleImportErrorKind.Conflict, $"Asset '{Path.GetFileName(asset.Path)}' already exists.");
            }
        }

        // Variants and assets are written before the set that names them. With OverwriteExisting
        // they replace existing files.
        try
        {
            foreach (var (type, variantName, json) in variants)
            {
                _styleVariantManager.SaveStyleVariant(type, variantName, json);
                result.VariantsImported++;
            }

            foreach (var (path, content) in assets)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path)!);
                await File.WriteAllBytesAsync(path, content, cancellationToken);
                result.AssetsImported++;
            }

            styleSet.Name = name;
            styleSet.Phase = manifest.Phase;
            // Variant values carried in set.json are dropped. The saved set keeps only its
            // entries, which name the variants just saved.
            styleSet.Style = null;
            _styleSetManager.SaveStyleSet(styleSet, false);
        }
        catch (ArgumentException e)
        {
            // Variants and assets written before this exception stay on disk.
            return StyleImportResult.Failed(StyleImportErrorKind.InvalidPackage, e.Message);
        }

        result.Success = true;
        result.StyleSetName = name;
        result.Phase = manifest.Phase;
        return result;
    }

    /// <summary>
    /// Whether the existing variant of that name holds what the package's JSON holds: both are
    /// compared as the export writes them, so what differs only in formatting is the same.
    /// </summary>
    private bool IsSameVariant(Type type, string name, string json)
    {
        // A variant that cannot be read counts as different and so as a conflict.
        if (!_styleVariantManager.TryGetStyleVariant(GetIdentifier(type), name, out var existing) || existing == null)
        {
            return false;
        }

        try
        {
            // Both sides are serialised with the same options. Key order or whitespace in the
            // package therefore does not matter, but any value difference does.
            var imported = JsonSerializer.Deserialize(json, type, ConfigUtils.SerializerOptions);
            return imported != null && JsonSerializer.Serialize(existing, type, ConfigUtils.SerializerOptions)
                == JsonSerializer.Serialize(imported, type, ConfigUtils.SerializerOptions);
        }
        catch (JsonException)
        {
            // Unparseable package JSON counts as different, so the import reports a conflict.
            return false;
        }
    }

    /// <summary>
    /// A missing entry yields null. Malformed JSON throws JsonException, which the caller maps to
    /// an invalid package.
    /// </summary>
    private static async Task<T?> ReadJsonAsync<T>(ZipArchive archive, string entryName, CancellationToken cancellationToken)
    {
        var entry = archive.GetEntry(entryName);
        if (entry == null)
        {
            return default;
        }

        await using var stream = entry.Open();
        return await JsonSerializer.DeserializeAsync<T>(stream, ConfigUtils.SerializerOptions, cancellationToken);
    }

    /// <summary>
    /// Collects the values of the [AssetPath] properties anywhere in the variant's object tree.
    /// </summary>
    private static void CollectAssetPaths(object value, ISet<string> assets, HashSet<object> visited)
    {
        var type = value.GetType();
        // Value types and strings are leaves. Visited compares by reference, which stops cycles
        // and skips shared sub-objects.
        if (type.IsValueType || value is string || !visited.Add(value))
        {
            return;
        }

        // This branch must stay before the IEnumerable one. Enumerating a dictionary yields entry
        // structs, which the check above would skip. Only values are walked, never keys.
        if (value is System.Collections.IDictionary dictionary)
        {
            foreach (var item in dictionary.Values)
            {
                if (item != null)
                {
                    CollectAssetPaths(item, assets, visited);
                }
            }

            return;
        }

        // For a collection only its items are walked, not its own properties such as Count.
        if (value is System.Collections.IEnumerable items)
        {
            foreach (var item in items)
            {
                if (item != null)
                {
                    CollectAssetPaths(item, assets, visited);
                }
            }

            return;
        }

        foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            // Indexers would need arguments for GetValue, and write-only properties cannot be
            // read.
            if (property.GetIndexParameters().Length > 0 || !property.CanRead)
            {
                continue;
            }

            var propertyValue = property.GetValue(value);
            // Only a string on an [AssetPath] property is collected, and blank ones are dropped.
            // Any other string recurses and stops at the leaf check.
            if (propertyValue is string path && property.GetCustomAttribute<AssetPathAttribute>() != null)
            {
                if (!string.IsNullOrWhiteSpace(path))
                {
                    assets.Add(path);
                }
            }
            else if (propertyValue != null)
            {
                CollectAssetPaths(propertyValue, assets, visited);
            }
        }
    }

    /// <summary>
    /// The attribute is read non-inherited. A type without its own [StyleVariant] throws
    /// NullReferenceException here.
    /// </summary>
    private static string GetIdentifier(Type type) => type.GetCustomAttribute<StyleVariantAttribute>(false)!.TypeIdentifier;
}
