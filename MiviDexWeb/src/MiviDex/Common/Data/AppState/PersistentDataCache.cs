using MiviDex.Common.Config;

namespace MiviDex.Common.Data.AppState;

/// <summary>
/// Small pieces of app state that outlive a run, such as the assets uploaded last.
/// </summary>
[ConfigFile(FileName = "PersistentDataCache")]
[ConfigFileVersion("1.0")]
public class PersistentDataCache : ConfigFile
{
    public override void UpdateFileVersion(Version previous)
    {
    }

    /// <summary>
    /// The web paths of the assets uploaded last, oldest first; the oldest drop out when it is full.
    /// </summary>
    public CircularBuffer<string> RecentlyUploadedAssets { get; set; } = new();
}
