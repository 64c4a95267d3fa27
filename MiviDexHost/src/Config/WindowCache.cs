using MiviDex.Common.Config;
using MiviDex.Web.Services;

namespace MiviDex.Host.Config;

/// <summary>
/// Where each kind of window was when it was last closed, so it reopens there. The windows write
/// their entry when they close; the file is written when the app stops.
/// </summary>
[ConfigFile(FileName = "WindowCache")]
[ConfigFileVersion("1.0")]
public class WindowCache : IConfigFile
{
    public Version FileVersion { get; set; } = new(1, 0);

    public Dictionary<WindowType, WindowStateData> Windows { get; set; } = [];

    public void UpdateFileVersion(Version previous)
    {
    }

    /// <summary>
    /// The restore bounds of a window in device-independent units, and whether it was maximized.
    /// </summary>
    public class WindowStateData
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public bool IsMaximized { get; set; }
    }
}
