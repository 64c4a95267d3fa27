using System.IO.Compression;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using MiviDex.Common.JsonConverters;
using Microsoft.Extensions.DependencyInjection;

namespace MiviDex.Common.Config;

/// <summary>
/// The app's folders and the load/save of its config files.
/// Every folder lies under BaseAppDataPath, which defaults to the user's app data folder and can be
/// pointed elsewhere by the MIVIDEX_DATA_PATH environment variable or by setting it before use
/// (tests and the headless start use a temporary folder).
/// </summary>
public static class ConfigUtils
{
    public const string DataPathEnvironmentVariable = "MIVIDEX_DATA_PATH";

    private static readonly string? _overridePath = Environment.GetEnvironmentVariable(DataPathEnvironmentVariable);
    private static string? _baseAppDataPath = string.IsNullOrWhiteSpace(_overridePath) ? null : _overridePath;

    public static string BaseAppDataPath
    {
        get => _baseAppDataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MiviDex");
        set => _baseAppDataPath = value;
    }

    /// <summary>
    /// Machine-wide folder on Windows; under an overridden base path, and where the machine-wide
    /// folder is not writable by users (Linux's /usr/share), it lies inside BaseAppDataPath.
    /// </summary>
    public static string CommonAppDataPath => _baseAppDataPath != null || !OperatingSystem.IsWindows()
        ? Path.Combine(BaseAppDataPath, "Common")
        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "MiviDex");

    public static string DataPath => Path.Combine(BaseAppDataPath, "Data");
    public static string ConfigPath => Path.Combine(BaseAppDataPath, "Config");
    public static string LogPath => Path.Combine(BaseAppDataPath, "Logs");
    public static string BaseLibPath => Path.Combine(BaseAppDataPath, "Lib");
    public static string SceneLibraryPath => Path.Combine(BaseAppDataPath, "SceneLibrary");
    public static string BrowserCachePath => Path.Combine(BaseAppDataPath, "BrowserCache");

    /// <summary>
    /// Served by the web app under "/" + RelativeHostedData.
    /// </summary>
    public static string HostedDataPath => Path.Combine(BaseAppDataPath, "Cache");
    public static string HostedStylePath => Path.Combine(HostedDataPath, "style");
    public static string HostedFontPath => Path.Combine(HostedDataPath, "fonts");

    public const string RelativeHostedData = "cache";
    public const string RelativeHostedStylePath = RelativeHostedData + "/style";
    public const string RelativeHostedFontPath = RelativeHostedData + "/fonts";

    public static IAppStoragePaths StoragePaths { get; } = new AppStoragePaths();

    public static JsonSerializerOptions SerializerOptions { get; } = new()
    {
        WriteIndented = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true,
        IgnoreReadOnlyFields = true,
        NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
        Converters = { new JsonColorConverter() },
    };

    /// <summary>
    /// Maps a hosted-data URI ("cache/..." or "/cache/...") to its file on disk; any other
    /// relative path is taken relative to BaseAppDataPath.
    /// </summary>
    public static string RelativeToAbsolutePath(string relativePath)
    {
        var trimmed = relativePath.TrimStart('/', '\\');
        if (trimmed == RelativeHostedData || trimmed.StartsWith(RelativeHostedData + "/", StringComparison.OrdinalIgnoreCase))
        {
            var rest = trimmed.Length > RelativeHostedData.Length ? trimmed[(RelativeHostedData.Length + 1)..] : "";
            return Path.Combine(HostedDataPath, rest.Replace('/', Path.DirectorySeparatorChar));
        }
        return Path.Combine(BaseAppDataPath, trimmed.Replace('/', Path.DirectorySeparatorChar));
    }

    public static string GetFilePath<T>() where T : IConfigFile => GetFilePath(typeof(T));

    public static string GetFilePath(Type type)
    {
        var attribute = GetConfigFileAttribute(type);
        var folder = attribute.Location switch
        {
            FileLocation.AppData => BaseAppDataPath,
            FileLocation.CommonAppDataFolder => CommonAppDataPath,
            _ => ConfigPath,
        };
        var extension = attribute.Compression == ConfigFileCompression.Deflate ? ".json.deflate" : ".json";
        return Path.Combine(folder, attribute.FileName + extension);
    }

    /// <summary>
    /// The [ConfigFileVersion] of the type, or 1.0 where it has none.
    /// </summary>
    public static Version GetCurrentVersion(Type type) =>
        type.GetCustomAttribute<ConfigFileVersionAttribute>()?.Version ?? new Version(1, 0);

    public static T LoadConfig<T>() where T : IConfigFile, new() => (T)LoadConfig(typeof(T));

    /// <summary>
    /// Reads the type's file, or creates and writes one with the class defaults when there is none.
    /// A file older than the current version is upgraded and written back.
    /// </summary>
    public static IConfigFile LoadConfig(Type type)
    {
        var attribute = GetConfigFileAttribute(type);
        var path = GetFilePath(type);
        var config = File.Exists(path) ? ReadConfigFile(type, path, attribute.Compression) : null;
        if (config == null)
        {
            config = (IConfigFile)Activator.CreateInstance(type)!;
            WriteConfigFile(config, path, attribute.Compression);
            return config;
        }
        if (UpgradeConfig(config))
            WriteConfigFile(config, path, attribute.Compression);
        return config;
    }

    /// <summary>
    /// Runs UpdateFileVersion when the config's FileVersion is older than its class's current
    /// version and then marks it current. Returns whether it did.
    /// </summary>
    public static bool UpgradeConfig(IConfigFile config)
    {
        var current = GetCurrentVersion(config.GetType());
        var previous = config.FileVersion ?? new Version(0, 0);
        if (previous >= current)
            return false;
        config.UpdateFileVersion(previous);
        config.FileVersion = current;
        return true;
    }

    public static void SaveConfig<T>(T config) where T : IConfigFile
    {
        var type = config.GetType();
        WriteConfigFile(config, GetFilePath(type), GetConfigFileAttribute(type).Compression);
    }

    public static IConfigFile? ReadConfigFile(Type type, string path, ConfigFileCompression compression = ConfigFileCompression.None)
    {
        using var file = File.OpenRead(path);
        using Stream stream = compression == ConfigFileCompression.Deflate
            ? new DeflateStream(file, CompressionMode.Decompress)
            : file;
        return (IConfigFile?)JsonSerializer.Deserialize(stream, type, SerializerOptions);
    }

    /// <summary>
    /// Writes to a temporary file first, so a failed write leaves the old file whole.
    /// </summary>
    public static void WriteConfigFile(IConfigFile config, string path, ConfigFileCompression compression = ConfigFileCompression.None)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        var tempPath = path + ".tmp";
        using (var file = File.Create(tempPath))
        using (Stream stream = compression == ConfigFileCompression.Deflate
                   ? new DeflateStream(file, CompressionLevel.Optimal)
                   : file)
        {
            JsonSerializer.Serialize(stream, config, config.GetType(), SerializerOptions);
        }
        File.Move(tempPath, path, true);
    }

    /// <summary>
    /// Registers every IConfigFile class with a [ConfigFile] attribute as a singleton, loaded from
    /// its file on first use.
    /// </summary>
    public static void RegisterAllConfigs(IServiceCollection services)
    {
        var assemblies = AppDomain.CurrentDomain.GetAssemblies().Append(typeof(ConfigUtils).Assembly).Distinct();
        foreach (var type in assemblies.SelectMany(GetLoadableTypes))
        {
            if (!type.IsClass || type.IsAbstract || !typeof(IConfigFile).IsAssignableFrom(type) ||
                type.GetCustomAttribute<ConfigFileAttribute>() == null)
                continue;
            var configType = type;
            services.AddSingleton(configType, _ => LoadConfig(configType));
        }
    }

    private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException ex)
        {
            return ex.Types.Where(t => t != null)!;
        }
    }

    private static ConfigFileAttribute GetConfigFileAttribute(Type type) =>
        type.GetCustomAttribute<ConfigFileAttribute>()
        ?? throw new InvalidOperationException($"{type.Name} has no [ConfigFile] attribute");
}
