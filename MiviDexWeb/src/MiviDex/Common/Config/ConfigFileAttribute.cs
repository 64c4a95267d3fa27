namespace MiviDex.Common.Config;

/// <summary>
/// Names the file of a config class (without extension) and where it is kept.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class ConfigFileAttribute : Attribute
{
    public string FileName { get; set; } = "";
    public FileLocation Location { get; set; } = FileLocation.ConfigFolder;
    public ConfigFileCompression Compression { get; set; } = ConfigFileCompression.None;

    public ConfigFileAttribute()
    {
    }

    public ConfigFileAttribute(string fileName)
    {
        FileName = fileName;
    }
}
