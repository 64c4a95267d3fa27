using MiviDex.Common.Hotkey;

namespace MiviDex.GameLib.Ingame;

/// <summary>
/// Announces a fired in-game overlay hotkey to its listeners (WebUISocketServer sends it on to the
/// UI as a hotkey-fired message).
/// </summary>
public class IngameHotkeyEventHandler
{
    public IngameHotkeyEventHandler()
    {
        // In-game overlay buttons carry no numeric overlay id (only post-game buttons do).
        HotkeyEventBus.IngameHotkeyEvent += (button, show) => OnHotkeyTriggered(button.Id, button.OverlayName, null, show);
    }

    public event EventHandler<HotkeyTriggeredEventArgs>? HotkeyTriggered;

    /// <summary>
    /// Raises HotkeyTriggered for the button that fired and the overlay it shows or hides.
    /// </summary>
    public void OnHotkeyTriggered(string? activatedButtonId, string? activatedOverlayName, int? activatedOverlayId, bool toggle) =>
        HotkeyTriggered?.Invoke(this, new HotkeyTriggeredEventArgs(activatedButtonId, activatedOverlayName, activatedOverlayId, toggle));

    public class HotkeyTriggeredEventArgs(string? activatedButtonId, string? activatedOverlayName, int? activatedOverlayId, bool toggle) : EventArgs
    {
        public string? ActivatedButtonId { get; } = activatedButtonId;
        public string? ActivatedOverlayName { get; } = activatedOverlayName;
        public int? ActivatedOverlayId { get; } = activatedOverlayId;
        public bool Toggle { get; } = toggle;
    }
}
