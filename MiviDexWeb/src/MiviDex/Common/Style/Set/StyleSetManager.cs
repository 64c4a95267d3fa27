using System.Collections.Concurrent;
using System.Text.Json;
using MiviDex.Common.Config;

namespace MiviDex.Common.Style.Set;

/// <summary>
/// Keeps the style sets of each phase as files "{name}.json": presets (written by the app) and
/// custom sets (the user's). A custom set shadows a preset of the same name.
/// </summary>
public class StyleSetManager
{
    private readonly StyleVariantManager _styleVariantManager;
    private readonly ConcurrentDictionary<(SetPhaseType, string), StyleSet> _cache = new();

    public StyleSetManager(StyleVariantManager styleVariantManager)
    {
        _styleVariantManager = styleVariantManager;
    }

    public static string StyleSetPath => Path.Combine(ConfigUtils.HostedStylePath, "sets");

    /// <summary>
    /// A set is stored under its name, so the name must be usable as a file name everywhere.
    /// </summary>
    public static bool IsValidStyleSetName(string name) => StyleVariantManager.IsValidName(name);

    public StyleSetNameCollection GetPhaseSets(SetPhaseType phase)
    {
        return new StyleSetNameCollection
        {
            Preset = ListNames(GetFolder(phase, true)),
            Custom = ListNames(GetFolder(phase, false))
        };
    }

    /// <summary>
    /// The custom set of that name, else the preset; null when neither exists.
    /// </summary>
    public StyleSet? GetStyleSet(SetPhaseType phase, string name, StyleSetLoadingMode mode = StyleSetLoadingMode.OnLoadReference)
    {
        if (!IsValidStyleSetName(name))
        {
            return null;
        }

        if (mode == StyleSetLoadingMode.PreferCachedFallbackToStorage && _cache.TryGetValue((phase, name), out var cached))
        {
            return cached;
        }

        var path = new[] { GetPath(phase, name, false), GetPath(phase, name, true) }.FirstOrDefault(File.Exists);
        if (path == null)
        {
            return null;
        }

        StyleSet? styleSet;
        using (var file = File.OpenRead(path))
        {
            styleSet = JsonSerializer.Deserialize<StyleSet>(file, ConfigUtils.SerializerOptions);
        }

        if (styleSet == null)
        {
            return null;
        }

        styleSet = Attach(styleSet, phase, name);
        if (mode == StyleSetLoadingMode.OnLoadRaw)
        {
            styleSet.Style = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var (identifier, entry) in styleSet)
            {
                if (_styleVariantManager.TryGetStyleVariant(identifier, entry.Variant, out var variant) && variant != null)
                {
                    styleSet.Style[identifier] = variant;
                }
            }
        }

        _cache[(phase, name)] = styleSet;
        return styleSet;
    }

    /// <summary>
    /// Writes the set to the preset or the custom store. The variant values of Style are not
    /// written; they live in their variant files.
    /// </summary>
    public void SaveStyleSet(StyleSet styleSet, bool isPreset)
    {
        if (!IsValidStyleSetName(styleSet.Name))
        {
            throw new ArgumentException($"Style set name '{styleSet.Name}' cannot be used as a file name.");
        }

        var path = GetPath(styleSet.Phase, styleSet.Name, isPreset);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        var style = styleSet.Style;
        styleSet.Style = null;
        try
        {
            var tempPath = path + ".tmp";
            File.WriteAllText(tempPath, JsonSerializer.Serialize(styleSet, ConfigUtils.SerializerOptions));
            File.Move(tempPath, path, true);
        }
        finally
        {
            styleSet.Style = style;
        }

        _cache[(styleSet.Phase, styleSet.Name)] = styleSet;
    }

    /// <summary>
    /// Saves a new custom set under the name. Throws ArgumentException for an unusable or taken name.
    /// </summary>
    public StyleSet CreateStyleSet(SetPhaseType phase, string name, StyleSet styleSet)
    {
        if (!IsValidStyleSetName(name))
        {
            throw new ArgumentException($"Style set name '{name}' cannot be used as a file name.");
        }

        if (NameExists(phase, name))
        {
            throw new ArgumentException($"Style set with name '{name}' already exists.");
        }

        var created = Attach(styleSet, phase, name);
        SaveStyleSet(created, false);
        return created;
    }

    /// <summary>
    /// Replaces a custom set with the given one; a different name in it renames the set. Throws
    /// KeyNotFoundException when there is no such custom set and ArgumentException for an unusable
    /// or taken new name.
    /// </summary>
    public StyleSet UpdateStyleSet(SetPhaseType phase, string name, StyleSet styleSet)
    {
        var oldPath = GetPath(phase, name, false);
        if (!IsValidStyleSetName(name) || !File.Exists(oldPath))
        {
            throw new KeyNotFoundException($"Style set with name '{name}' was not found.");
        }

        var newName = string.IsNullOrWhiteSpace(styleSet.Name) ? name : styleSet.Name;
        if (!IsValidStyleSetName(newName))
        {
            throw new ArgumentException($"Style set name '{newName}' cannot be used as a file name.");
        }

        var renamed = !string.Equals(newName, name, StringComparison.Ordinal);
        if (renamed && !string.Equals(newName, name, StringComparison.OrdinalIgnoreCase)
            && NameExists(phase, newName))
        {
            throw new ArgumentException($"Style set with name '{newName}' already exists.");
        }

        var updated = Attach(styleSet, phase, newName);
        if (renamed)
        {
            File.Delete(oldPath);
            _cache.TryRemove((phase, name), out _);
        }

        SaveStyleSet(updated, false);
        return updated;
    }

    /// <summary>
    /// Deletes a custom set. Throws KeyNotFoundException when there is none and ArgumentException
    /// for a preset, which cannot be deleted.
    /// </summary>
    public bool DeleteStyleSet(SetPhaseType phase, string name)
    {
        if (!IsValidStyleSetName(name))
        {
            throw new ArgumentException($"Style set name '{name}' cannot be used as a file name.");
        }

        var path = GetPath(phase, name, false);
        if (!File.Exists(path))
        {
            if (File.Exists(GetPath(phase, name, true)))
            {
                throw new ArgumentException($"Style set '{name}' is a preset and cannot be deleted.");
            }

            throw new KeyNotFoundException($"Style set with name '{name}' was not found.");
        }

        try
        {
            File.Delete(path);
        }
        catch (IOException)
        {
            return false;
        }

        _cache.TryRemove((phase, name), out _);
        return true;
    }

    /// <summary>
    /// A set read from a file or a request carries no manager; this returns one that does, with
    /// the phase and name it is stored under.
    /// </summary>
    private StyleSet Attach(StyleSet source, SetPhaseType phase, string name)
    {
        var styleSet = new StyleSet(this, phase, name)
        {
            GlobalProperties = source.GlobalProperties,
            Style = source.Style
        };
        foreach (var (identifier, entry) in source)
        {
            styleSet[identifier] = entry;
        }

        return styleSet;
    }

    /// <summary>
    /// Names are compared ignoring case, as the file systems of the app's main platform do.
    /// </summary>
    private bool NameExists(SetPhaseType phase, string name)
    {
        var names = GetPhaseSets(phase);
        return (names.Preset ?? []).Concat(names.Custom ?? []).Contains(name, StringComparer.OrdinalIgnoreCase);
    }

    private static string GetFolder(SetPhaseType phase, bool isPreset) =>
        Path.Combine(StyleSetPath, phase.ToFriendlyString(), isPreset ? "presets" : "custom");

    private static string GetPath(SetPhaseType phase, string name, bool isPreset) =>
        Path.Combine(GetFolder(phase, isPreset), name + ".json");

    private static List<string> ListNames(string folder)
    {
        return Directory.Exists(folder)
            ? Directory.GetFiles(folder, "*.json").Select(Path.GetFileNameWithoutExtension).Order().ToList()!
            : [];
    }
}
