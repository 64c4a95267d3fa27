namespace MiviDex.Common.Config;

/// <summary>
/// The game camera settings the host applies to the game each time a game starts.
/// </summary>
[ConfigFile(FileName = "GameCamera")]
[ConfigFileVersion("1.0")]
public class GameCameraConfig : ConfigFile
{
    public override void UpdateFileVersion(Version previous)
    {
    }

    /// <summary>
    /// Unlocks the camera zoom when a game starts (needs the zoom-unlock feature too).
    /// </summary>
    public bool AutoUnlockZoomOnConnect { get; set; }

    public bool FixSpectatorGoldFloatingText { get; set; }
}
