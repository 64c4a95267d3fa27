namespace MiviDex.Common.Config;

/// <summary>
/// Base for config classes: FileVersion starts at the class's [ConfigFileVersion], so a new file
/// is written as current.
/// </summary>
public abstract class ConfigFile : IConfigFile
{
    public Version FileVersion { get; set; }

    protected ConfigFile()
    {
        FileVersion = ConfigUtils.GetCurrentVersion(GetType());
    }

    public abstract void UpdateFileVersion(Version previous);
}
