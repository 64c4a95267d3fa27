namespace MiviDex.Common.Config;

/// <summary>
/// The current version of a config file's layout; files written at an older version are
/// brought up to date through IConfigFile.UpdateFileVersion on load.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class ConfigFileVersionAttribute : Attribute
{
    public Version Version { get; }

    public ConfigFileVersionAttribute(string version)
    {
        Version = Version.Parse(version);
    }
}
