using MiviDex.Common.Hotkey;
using MiviDex.GameLib.Ingame;
using MiviDex.Web.Websocket.Messages.Hotkeys;

namespace MiviDex.Tests.Hotkey;

public class IngameHotkeyEventTests
{
    [Fact]
    public void Fired_overlay_button_reaches_the_ui_as_a_hotkey_fired_message()
    {
        var handler = new IngameHotkeyEventHandler();
        HotkeyFiredMessage? sent = null;
        handler.HotkeyTriggered += (_, e) => sent = new HotkeyFiredMessage(e);

        // show: true arrives on the UI message as Toggle.
        HotkeyEventBus.FireIngameHotkey(
            new CastermodeConfig.OverlayButtonConfig { Id = "btn-7", OverlayName = "ScoreboardDamageGraph" }, "hotkey", show: true);

        Assert.NotNull(sent);
        Assert.Equal("hotkey-fired", sent.Type);
        Assert.Equal("btn-7", sent.ActivatedButtonId);
        Assert.Equal("ScoreboardDamageGraph", sent.ActivatedOverlayName);
        Assert.True(sent.Toggle);
    }
}
