using MiviDex.Common.Config;

namespace MiviDex.Common.Hotkey;

/// <summary>
/// The cinematic hotkeys from CinematicHotkeyConfig: the action bindings, the sequence bindings and
/// the random groups, offered while the config has hotkeys enabled.
/// </summary>
public sealed class CinematicHotkeySource(CinematicHotkeyConfig config) : IHotkeySource
{
    public bool IsEnabled => config.HotkeysEnabled;

    public bool HasBindings =>
        config.Hotkeys.Any(IsBound) || config.SequenceHotkeys.Any(IsBound) || config.RandomGroups.Any(IsBound);

    /// <summary>
    /// CinematicHotkeyConfig announces no binding changes; HasBindings reads the stored bindings live.
    /// </summary>
    public event EventHandler? BindingsChanged { add { } remove { } }

    public void Initialize()
    {
    }

    public bool HandleKeyDown(KeyWithModifiers key)
    {
        var action = config.Hotkeys.Find(key.Matches);
        if (action != null)
        {
            HotkeyEventBus.FireCinematicAction(action.Action);
            return true;
        }
        var sequence = config.SequenceHotkeys.Find(key.Matches);
        if (sequence != null)
        {
            HotkeyEventBus.FireCinematicSequence(sequence.SequenceName);
            return true;
        }
        var group = config.RandomGroups.Find(key.Matches);
        if (group == null) return false;
        HotkeyEventBus.FireCinematicRandomGroup(group.GroupId);
        return true;
    }

    public bool HandleKeyUp(KeyWithModifiers key) => false;

    public void Reset()
    {
    }

    private static bool IsBound(HotkeyBinding binding) => !string.IsNullOrEmpty(binding.HotkeyCode);
}
