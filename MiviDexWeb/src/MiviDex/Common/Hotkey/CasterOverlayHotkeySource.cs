using Farsight.Auth;

namespace MiviDex.Common.Hotkey;

/// <summary>
/// The hotkeys of the caster's in-game buttons: a page-switch button switches to its target page,
/// an overlay button toggles its overlay when the licence holds the overlay's feature. Champion
/// detail buttons belong to ChampionDetailHotkeySource.
/// </summary>
public sealed class CasterOverlayHotkeySource(CastermodeConfig config, IFeatureProvider featureProvider) : IHotkeySource
{
    public bool IsEnabled => true;

    public bool HasBindings => Buttons.Any(button => IsBound(button.Hotkey));

    /// <summary>
    /// CastermodeConfig announces no binding changes; HasBindings reads the stored buttons live.
    /// </summary>
    public event EventHandler? BindingsChanged { add { } remove { } }

    public void Initialize()
    {
    }

    public bool HandleKeyDown(KeyWithModifiers key)
    {
        var button = Buttons.FirstOrDefault(b => b.Hotkey != null && key.Matches(b.Hotkey));
        if (button == null) return false;
        if (button.ActionType == "page-switch")
        {
            if (!string.IsNullOrEmpty(button.TargetPageId))
                HotkeyEventBus.FireCasterPageSwitch(button.TargetPageId, "hotkey");
        }
        else if (CasterFeatureGate.IsAllowed(featureProvider, CasterFeatureGate.GetRequiredFeature(button)))
        {
            HotkeyEventBus.FireIngameHotkey(button, "hotkey", true);
        }
        return true;
    }

    public bool HandleKeyUp(KeyWithModifiers key) => false;

    public void Reset()
    {
    }

    private IEnumerable<CastermodeConfig.OverlayButtonConfig> Buttons =>
        config.IngameOverlayConfigs.Where(button => button.OverlayName != ChampionDetailHotkeySource.OverlayName);

    private static bool IsBound(HotkeyBinding? binding) => !string.IsNullOrEmpty(binding?.HotkeyCode);
}
