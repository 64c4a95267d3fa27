using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;
using MiviDex.Common.Config;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Serialization;

namespace MiviDex.Common.Style;

/// <summary>
/// Keeps the named variants of every style variant class, found by the type identifier of its
/// [StyleVariant] attribute. Custom variants are the user's and can be saved and deleted; presets
/// are shipped and only read. Both are files "{name}.json" in a folder per type identifier.
/// </summary>
public class StyleVariantManager
{
    public class StyleVariantNameData
    {
        public List<string> Custom { get; set; } = [];
        public List<string> Presets { get; set; } = [];
        public string? Category { get; set; }
        public string? DisplayName { get; set; }
        public bool HiddenInEditor { get; set; }
        public string? ReplacementIdentifier { get; set; }
    }

    private readonly IStyleVariantSerializer _serializer;
    private readonly ConcurrentDictionary<string, StyleVariantLoadFailure> _loadFailures = new();
    private readonly Dictionary<string, Type> _styleTypeCache;

    public StyleVariantManager(IStyleVariantSerializer serializer)
    {
        _serializer = serializer;
        _styleTypeCache = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        foreach (var type in typeof(StyleVariantManager).Assembly.GetTypes())
        {
            var attribute = type.GetCustomAttribute<StyleVariantAttribute>(false);
            if (attribute != null && !type.IsAbstract && typeof(IStyleVariant).IsAssignableFrom(type))
            {
                _styleTypeCache.TryAdd(attribute.TypeIdentifier, type);
            }
        }
    }

    public event EventHandler<StyleVariantUpdatedEventArgs>? StyleVariantUpdated;

    public static string CustomVariantPath => Path.Combine(ConfigUtils.HostedStylePath, "variants");
    public static string PresetVariantPath => Path.Combine(ConfigUtils.HostedStylePath, "presets");

    /// <summary>
    /// Every variant class by its type identifier.
    /// </summary>
    public IReadOnlyDictionary<string, Type> StyleTypeCache => _styleTypeCache;

    /// <summary>
    /// The variant files that failed to read since the start; a later good read of one removes it.
    /// </summary>
    public IReadOnlyCollection<StyleVariantLoadFailure> LoadFailures => _loadFailures.Values.ToList();

    public Type? GetStyleVariantType(string variantIdentifier)
    {
        return _styleTypeCache.GetValueOrDefault(variantIdentifier);
    }

    /// <summary>
    /// The custom and preset variant names of a type; both empty for an unknown identifier.
    /// </summary>
    public StyleVariantNameData GetStyleVariantNames(string variantIdentifier)
    {
        var type = GetStyleVariantType(variantIdentifier);
        if (type == null)
        {
            return new StyleVariantNameData();
        }

        var identifier = GetIdentifier(type);
        return new StyleVariantNameData
        {
            Custom = ListNames(Path.Combine(CustomVariantPath, identifier)),
            Presets = ListNames(Path.Combine(PresetVariantPath, identifier))
        };
    }

    public bool VariantExists(string variantIdentifier, string variantName)
    {
        return FindVariantFile(variantIdentifier, variantName) != null;
    }

    public bool VariantExists<T>(string variantName) where T : IStyleVariant
    {
        return VariantExists(GetIdentifier(typeof(T)), variantName);
    }

    /// <summary>
    /// Reads a variant, the custom one before a preset of the same name. A file of an older
    /// version is brought up to date and written back.
    /// </summary>
    public bool TryGetStyleVariant(string variantIdentifier, string variantName, out IStyleVariant? styleVariant)
    {
        styleVariant = null;
        var type = GetStyleVariantType(variantIdentifier);
        var path = FindVariantFile(variantIdentifier, variantName);
        if (type == null || path == null)
        {
            return false;
        }

        var failureKey = path;
        try
        {
            styleVariant = _serializer.Read(type, path);
        }
        catch (Exception e) when (e is JsonException or IOException or NotSupportedException or InvalidOperationException)
        {
            _loadFailures[failureKey] = new StyleVariantLoadFailure(GetIdentifier(type), variantName, path, e.Message);
            return false;
        }

        _loadFailures.TryRemove(failureKey, out _);
        if (styleVariant == null)
        {
            return false;
        }

        if (ConfigUtils.UpgradeConfig(styleVariant) && path.StartsWith(CustomVariantPath, StringComparison.Ordinal))
        {
            _serializer.Write(styleVariant, path);
        }

        return true;
    }

    /// <summary>
    /// Saves a custom variant from a variant object or its JSON and tells the listeners; true once
    /// written. Throws ArgumentException for a name that cannot be a file name or a value that is not a
    /// variant of the type.
    /// </summary>
    public bool SaveStyleVariant(Type styleVariantType, string variantName, object styleVariant)
    {
        ValidateName(variantName);
        IStyleVariant? variant;
        try
        {
            variant = styleVariant switch
            {
                IStyleVariant v when styleVariantType.IsInstanceOfType(v) => v,
                JsonElement json => (IStyleVariant?)json.Deserialize(styleVariantType, ConfigUtils.SerializerOptions),
                string json => (IStyleVariant?)JsonSerializer.Deserialize(json, styleVariantType, ConfigUtils.SerializerOptions),
                _ => (IStyleVariant?)JsonSerializer.Deserialize(
                    JsonSerializer.Serialize(styleVariant, ConfigUtils.SerializerOptions), styleVariantType, ConfigUtils.SerializerOptions)
            };
        }
        catch (JsonException e)
        {
            throw new ArgumentException($"The value is not a valid {styleVariantType.Name}: {e.Message}", nameof(styleVariant), e);
        }

        if (variant == null)
        {
            throw new ArgumentException($"The value is not a valid {styleVariantType.Name}.", nameof(styleVariant));
        }

        variant.FileVersion ??= ConfigUtils.GetCurrentVersion(styleVariantType);
        var identifier = GetIdentifier(styleVariantType);
        _serializer.Write(variant, Path.Combine(CustomVariantPath, identifier, variantName + ".json"));
        StyleVariantUpdated?.Invoke(this, new StyleVariantUpdatedEventArgs
        {
            VariantName = variantName,
            VariantType = identifier,
            VariantStyle = variant
        });
        return true;
    }

    public void CreateStyleVariant<T>(T instance, string variantName) where T : IStyleVariant
    {
        SaveStyleVariant(instance.GetType(), variantName, instance);
    }

    /// <summary>
    /// Deletes a custom variant; presets stay. False when there is no such custom variant.
    /// </summary>
    public bool DeleteStyleVariant(string variantIdentifier, string variantName)
    {
        var type = GetStyleVariantType(variantIdentifier);
        if (type == null || !IsValidName(variantName))
        {
            return false;
        }

        var path = Path.Combine(CustomVariantPath, GetIdentifier(type), variantName + ".json");
        if (!File.Exists(path))
        {
            return false;
        }

        File.Delete(path);
        _loadFailures.TryRemove(path, out _);
        return true;
    }

    private string? FindVariantFile(string variantIdentifier, string variantName)
    {
        var type = GetStyleVariantType(variantIdentifier);
        if (type == null || !IsValidName(variantName))
        {
            return null;
        }

        var identifier = GetIdentifier(type);
        return new[] { CustomVariantPath, PresetVariantPath }
            .Select(root => Path.Combine(root, identifier, variantName + ".json"))
            .FirstOrDefault(File.Exists);
    }

    private static string GetIdentifier(Type type) => type.GetCustomAttribute<StyleVariantAttribute>(false)!.TypeIdentifier;

    private static List<string> ListNames(string folder)
    {
        return Directory.Exists(folder)
            ? Directory.GetFiles(folder, "*.json").Select(Path.GetFileNameWithoutExtension).Order().ToList()!
            : [];
    }

    /// <summary>
    /// Characters no file name may hold on any system the app runs on.
    /// </summary>
    private static readonly char[] InvalidNameChars = ['<', '>', ':', '"', '/', '\\', '|', '?', '*', '\0'];

    public static bool IsValidName(string name) =>
        !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(InvalidNameChars) < 0 && !name.Any(char.IsControl)
        && name != "." && name != "..";

    private static void ValidateName(string name)
    {
        if (!IsValidName(name))
        {
            throw new ArgumentException($"'{name}' cannot be used as a variant name.", nameof(name));
        }
    }
}
