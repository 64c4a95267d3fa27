namespace MiviDex.Common.Hotkey;

/// <summary>
/// A key event from the keyboard hook: the key code (as a binding's HotkeyCode names it) and the
/// modifiers held with it.
/// </summary>
public readonly record struct KeyWithModifiers(string KeyCode, bool Ctrl = false, bool Shift = false, bool Alt = false, bool Win = false)
{
    /// <summary>
    /// True when the binding is bound, names this key and holds exactly these modifiers.
    /// </summary>
    public bool Matches(HotkeyBinding binding)
    {
        if (string.IsNullOrEmpty(binding.HotkeyCode)
            || !string.Equals(binding.HotkeyCode, KeyCode, StringComparison.OrdinalIgnoreCase))
            return false;
        return Ctrl == Has(binding, "Ctrl", "Control")
            && Shift == Has(binding, "Shift")
            && Alt == Has(binding, "Alt")
            && Win == Has(binding, "Win", "Meta");
    }

    /// <summary>
    /// Same key, whatever the modifiers: a release matches the press it ends even when a modifier
    /// was let go first.
    /// </summary>
    public bool IsKeyOf(HotkeyBinding binding) =>
        !string.IsNullOrEmpty(binding.HotkeyCode)
        && string.Equals(binding.HotkeyCode, KeyCode, StringComparison.OrdinalIgnoreCase);

    private static bool Has(HotkeyBinding binding, params string[] names) =>
        binding.Modifiers.Any(modifier => names.Contains(modifier, StringComparer.OrdinalIgnoreCase));

    public override string ToString() =>
        $"{(Ctrl ? "Ctrl+" : "")}{(Shift ? "Shift+" : "")}{(Alt ? "Alt+" : "")}{(Win ? "Win+" : "")}{KeyCode}";
}
