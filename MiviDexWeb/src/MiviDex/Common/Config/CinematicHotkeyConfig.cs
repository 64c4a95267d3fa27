namespace MiviDex.Common.Config;

/// <summary>
/// Cinematic hotkeys: whether they are on, the action, sequence and random-group bindings, how many
/// recent picks a random group avoids repeating, and the selected cinematic. Every Update/Set writes
/// the file.
/// </summary>
[ConfigFile(FileName = "CinematicHotkeys")]
[ConfigFileVersion("1.0")]
public class CinematicHotkeyConfig : IConfigFile
{
    /// <summary>
    /// Serializes the setters, so two updates cannot save the file at the same time or interleave
    /// their fields.
    /// </summary>
    private readonly object _sync = new();

    public Version FileVersion { get; set; } = new(1, 0);

    public bool HotkeysEnabled { get; set; } = true;
    public List<CinematicActionHotkeyBinding> Hotkeys { get; set; } = [];
    public List<CinematicSequenceHotkeyBinding> SequenceHotkeys { get; set; } = [];
    public List<CinematicRandomGroup> RandomGroups { get; set; } = [];
    /// <summary>
    /// How many recent picks a random group avoids repeating; stored as given, with no range
    /// enforced here.
    /// </summary>
    public int RandomRecentHistorySize { get; set; } = 3;
    public string? SelectedCinematicId { get; set; }

    public void UpdateFileVersion(Version previous)
    {
    }

    /// <summary>
    /// Replaces all four values together and saves once; the lists are kept by reference, not
    /// copied.
    /// </summary>
    public void UpdateHotkeys(List<CinematicActionHotkeyBinding> hotkeys, List<CinematicSequenceHotkeyBinding> sequenceHotkeys,
        List<CinematicRandomGroup> randomGroups, int randomRecentHistorySize)
    {
        lock (_sync)
        {
            Hotkeys = hotkeys;
            SequenceHotkeys = sequenceHotkeys;
            RandomGroups = randomGroups;
            RandomRecentHistorySize = randomRecentHistorySize;
            ConfigUtils.SaveConfig(this);
        }
    }

    public void SetHotkeysEnabled(bool enabled)
    {
        lock (_sync)
        {
            HotkeysEnabled = enabled;
            ConfigUtils.SaveConfig(this);
        }
    }

    public void SetSelectedCinematic(string? cinematicId)
    {
        lock (_sync)
        {
            SelectedCinematicId = cinematicId;
            ConfigUtils.SaveConfig(this);
        }
    }
}
