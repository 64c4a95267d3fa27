using MiviDex.Common.Hotkey;

namespace MiviDex.Tests.Hotkey;

public class GlobalHotKeyTests
{
    [Fact]
    public void Hook_key_events_become_the_bound_key_with_its_modifiers()
    {
        var binding = new HotkeyBinding { Hotkey = "F", HotkeyCode = "KeyF", Modifiers = ["Ctrl"] };
        using var hook = new GlobalHotKey();
        var pressed = new List<KeyWithModifiers>();
        var released = new List<KeyWithModifiers>();
        hook.KeyPressed += (_, key) => pressed.Add(key);
        hook.KeyReleased += (_, key) => released.Add(key);

        // VK 'F' down with Ctrl held, then up after Ctrl was let go.
        hook.OnKey(0x46, up: false, ctrl: true, shift: false, alt: false, win: false);
        hook.OnKey(0x46, up: true, ctrl: false, shift: false, alt: false, win: false);

        Assert.True(Assert.Single(pressed).Matches(binding));
        Assert.True(Assert.Single(released).IsKeyOf(binding));
    }

    [Fact]
    public void A_modifier_key_going_down_counts_itself_as_held()
    {
        var binding = new HotkeyBinding { Hotkey = "Control", HotkeyCode = "ControlLeft", Modifiers = ["Ctrl"] };
        using var hook = new GlobalHotKey();
        KeyWithModifiers? pressed = null;
        hook.KeyPressed += (_, key) => pressed = key;

        // The low-level hook reads Ctrl as not yet held while its own key goes down.
        hook.OnKey(0xA2, up: false, ctrl: false, shift: false, alt: false, win: false);

        Assert.True(pressed?.Matches(binding));
    }
}
