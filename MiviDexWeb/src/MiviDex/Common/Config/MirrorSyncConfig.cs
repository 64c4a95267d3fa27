using MiviDex.Common.Hotkey;

namespace MiviDex.Common.Config;

/// <summary>
/// Mirror sync: whether the mirrored game keeps following the host's time, the offset added to the
/// host's game time in seconds, and the resync and camera hotkeys. Every Set/Update writes the file.
/// </summary>
[ConfigFile(FileName = "MirrorSync")]
[ConfigFileVersion("1.0")]
public class MirrorSyncConfig : IConfigFile
{
    public Version FileVersion { get; set; } = new(1, 0);

    public bool KeepSynced { get; set; } = true;
    public double TimeOffset { get; set; }

    public HotkeyBinding ResyncHotkey { get; set; } = new();
    public HotkeyBinding CameraPeekHotkey { get; set; } = new();
    public HotkeyBinding CameraToggleFollowHotkey { get; set; } = new();

    public void UpdateFileVersion(Version previous)
    {
    }

    public void SetKeepSynced(bool enabled)
    {
        KeepSynced = enabled;
        ConfigUtils.SaveConfig(this);
    }

    public void SetTimeOffset(double seconds)
    {
        TimeOffset = seconds;
        ConfigUtils.SaveConfig(this);
    }

    public void UpdateResyncHotkey(HotkeyBinding binding)
    {
        ResyncHotkey = binding;
        ConfigUtils.SaveConfig(this);
    }

    public void UpdateCameraPeekHotkey(HotkeyBinding binding)
    {
        CameraPeekHotkey = binding;
        ConfigUtils.SaveConfig(this);
    }

    public void UpdateCameraToggleFollowHotkey(HotkeyBinding binding)
    {
        CameraToggleFollowHotkey = binding;
        ConfigUtils.SaveConfig(this);
    }
}
