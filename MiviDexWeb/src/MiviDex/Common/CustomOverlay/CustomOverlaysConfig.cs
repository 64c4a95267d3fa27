using MiviDex.Common.Config;

namespace MiviDex.Common.CustomOverlay;

/// <summary>
/// The registered overlays (<c>customoverlays.json</c>).
/// </summary>
[ConfigFile("customoverlays")]
[ConfigFileVersion("1.0")]
public class CustomOverlaysConfig : IConfigFile
{
    public Version FileVersion { get; set; } = new(1, 0);

    public List<CustomOverlay> Overlays { get; set; } = [];

    /// <summary>
    /// Nothing to migrate: 1.0 is the only file version this class declares.
    /// </summary>
    public void UpdateFileVersion(Version previous)
    {
    }
}
