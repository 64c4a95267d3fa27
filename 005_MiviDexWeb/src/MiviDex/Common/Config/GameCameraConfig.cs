namespace MiviDex.Common.Config;

/// <summary>
/// Game camera options applied when the game connects: unlocking the camera zoom (needs the
/// GameCameraZoomUnlock feature) and the spectator gold floating-text fix. Both are off by default.
/// </summary>
[ConfigFile(FileName = "GameCamera")]
[ConfigFileVersion("1.0")]
public class GameCameraConfig : IConfigFile
{
    public Version FileVersion { get; set; } = new(1, 0);

    public bool AutoUnlockZoomOnConnect { get; set; }

    public bool FixSpectatorGoldFloatingText { get; set; }

    public void UpdateFileVersion(Version previous)
    {
    }
}
