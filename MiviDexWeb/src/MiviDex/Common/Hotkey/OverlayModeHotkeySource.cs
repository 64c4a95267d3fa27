using Farsight.Auth;

namespace MiviDex.Common.Hotkey;

/// <summary>
/// The hotkeys of the post-game buttons: each shows its post-game view when the licence holds the
/// button's MinFeature.
/// </summary>
public sealed class OverlayModeHotkeySource(CastermodeConfig config, IFeatureProvider featureProvider) : IHotkeySource
{
    public bool IsEnabled => true;

    public bool HasBindings => config.PostgameOverlayConfigs.Any(button => !string.IsNullOrEmpty(button.Hotkey?.HotkeyCode));

    /// <summary>
    /// CastermodeConfig announces no binding changes; HasBindings reads the stored buttons live.
    /// </summary>
    public event EventHandler? BindingsChanged { add { } remove { } }

    public void Initialize()
    {
    }

    public bool HandleKeyDown(KeyWithModifiers key)
    {
        var button = config.PostgameOverlayConfigs.FirstOrDefault(b => b.Hotkey != null && key.Matches(b.Hotkey));
        if (button == null) return false;
        if (CasterFeatureGate.IsAllowed(featureProvider, button.MinFeature))
            HotkeyEventBus.FirePostgameHotkey(button, "hotkey");
        return true;
    }

    public bool HandleKeyUp(KeyWithModifiers key) => false;

    public void Reset()
    {
    }
}
