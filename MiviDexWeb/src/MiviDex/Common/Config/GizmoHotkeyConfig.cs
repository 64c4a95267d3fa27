using MiviDex.Common.Hotkey;

namespace MiviDex.Common.Config;

/// <summary>
/// The editor gizmo hotkeys. The key lookup is built from the bindings by RebuildHotkeyLookups; the
/// first binding of a key combination wins.
/// </summary>
[ConfigFile(FileName = "GizmoHotkeys")]
[ConfigFileVersion("1.0")]
public class GizmoHotkeyConfig : IConfigFile
{
    private readonly object _sync = new();
    /// <summary>
    /// Empty until RebuildHotkeyLookups runs, so TryGetAction finds nothing before then. Keys are
    /// KeyWithModifiers strings compared ignoring case.
    /// </summary>
    private Dictionary<string, GizmoHotkeyAction> _lookup = new(StringComparer.OrdinalIgnoreCase);

    public Version FileVersion { get; set; } = new(1, 0);

    public List<GizmoHotkeyBinding> Hotkeys { get; set; } = [];

    public void UpdateFileVersion(Version previous)
    {
    }

    public void RebuildHotkeyLookups()
    {
        // Built outside the lock and swapped in whole, so a reader sees the old or the new map,
        // never a partial one.
        var lookup = new Dictionary<string, GizmoHotkeyAction>(StringComparer.OrdinalIgnoreCase);
        foreach (var binding in Hotkeys.Where(binding => !string.IsNullOrEmpty(binding.HotkeyCode)))
            lookup.TryAdd(KeyOf(binding).ToString(), binding.Action);
        lock (_sync) _lookup = lookup;
    }

    public bool TryGetAction(KeyWithModifiers key, out GizmoHotkeyAction action)
    {
        lock (_sync) return _lookup.TryGetValue(key.ToString(), out action);
    }

    private static KeyWithModifiers KeyOf(HotkeyBinding binding)
    {
        // Modifier names match ignoring case; "Control" counts as Ctrl and "Meta" as Win, and any
        // other name is ignored.
        bool Has(params string[] names) =>
            binding.Modifiers.Any(modifier => names.Contains(modifier, StringComparer.OrdinalIgnoreCase));
        return new KeyWithModifiers(binding.HotkeyCode, Has("Ctrl", "Control"), Has("Shift"), Has("Alt"), Has("Win", "Meta"));
    }
}
