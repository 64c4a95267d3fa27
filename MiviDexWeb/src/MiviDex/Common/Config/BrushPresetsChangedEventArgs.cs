namespace MiviDex.Common.Config;

/// <summary>
/// The preset list after a change.
/// </summary>
public class BrushPresetsChangedEventArgs(List<BrushPreset> presets) : EventArgs
{
    public List<BrushPreset> Presets { get; } = presets;
}
