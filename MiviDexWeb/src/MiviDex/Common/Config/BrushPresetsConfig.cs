namespace MiviDex.Common.Config;

/// <summary>
/// The saved brush presets. Every change is written to the file and then raised as PresetsChanged
/// with a copy of the new list.
/// </summary>
[ConfigFile(FileName = "BrushPresets")]
[ConfigFileVersion("1.0")]
public class BrushPresetsConfig : IConfigFile
{
    private readonly object _sync = new();

    public Version FileVersion { get; set; } = new(1, 0);

    public List<BrushPreset> Presets { get; set; } = [];

    public event EventHandler<BrushPresetsChangedEventArgs>? PresetsChanged;

    public void UpdateFileVersion(Version previous)
    {
    }

    public void AddPreset(BrushPreset preset)
    {
        lock (_sync)
            Presets.Add(preset);
        Save();
    }

    /// <summary>
    /// Replaces the preset stored under id; the stored preset keeps that id whatever the body
    /// says. False when there is none.
    /// </summary>
    public bool UpdatePreset(string id, BrushPreset preset)
    {
        lock (_sync)
        {
            var index = Presets.FindIndex(p => p.Id == id);
            if (index < 0)
                return false;
            preset.Id = id;
            Presets[index] = preset;
        }
        Save();
        return true;
    }

    public bool DeletePreset(string id)
    {
        lock (_sync)
        {
            if (Presets.RemoveAll(p => p.Id == id) == 0)
                return false;
        }
        Save();
        return true;
    }

    private void Save()
    {
        List<BrushPreset> snapshot;
        lock (_sync)
        {
            ConfigUtils.SaveConfig(this);
            snapshot = [.. Presets];
        }
        PresetsChanged?.Invoke(this, new BrushPresetsChangedEventArgs(snapshot));
    }
}
