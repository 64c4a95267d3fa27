using MiviDex.Common.Config;

namespace MiviDex.Common.Style.Attributes;

/// <summary>
/// Base for style variant classes: FileVersion starts at the class's [ConfigFileVersion].
/// </summary>
public abstract class StyleVariant : IStyleVariant
{
    public Version FileVersion { get; set; }

    protected StyleVariant()
    {
        FileVersion = ConfigUtils.GetCurrentVersion(GetType());
    }

    public abstract void UpdateFileVersion(Version previous);
}
