using Farsight.Auth;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.Common.Hotkey;

/// <summary>
/// The hotkeys of the caster's champion detail buttons: a button that targets one player pins that
/// player's champion detail when the licence holds its feature. Players are indexed by roster
/// position, the blue team's Top to Support as 0 to 4 and the red team's as 5 to 9.
/// </summary>
public sealed class ChampionDetailHotkeySource(CastermodeConfig config, IFeatureProvider featureProvider) : IHotkeySource
{
    public const string OverlayName = "ChampionDetail";

    public bool IsEnabled => true;

    public bool HasBindings => Buttons.Any(button => !string.IsNullOrEmpty(button.Hotkey?.HotkeyCode));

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
        // A button without exactly one player has no champion to pin.
        if (button.Players is [var player] && player.Team is Team.Order or Team.Chaos
            && CasterFeatureGate.IsAllowed(featureProvider, CasterFeatureGate.GetRequiredFeature(OverlayName)))
            HotkeyEventBus.FireChampionDetailHotkey((player.Team == Team.Chaos ? 5 : 0) + (int)player.Role);
        return true;
    }

    public bool HandleKeyUp(KeyWithModifiers key) => false;

    public void Reset()
    {
    }

    private IEnumerable<CastermodeConfig.OverlayButtonConfig> Buttons =>
        config.IngameOverlayConfigs.Where(button => button.OverlayName == OverlayName);
}
