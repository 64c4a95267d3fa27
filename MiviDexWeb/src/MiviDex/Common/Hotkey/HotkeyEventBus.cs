using MiviDex.Common.Config;

namespace MiviDex.Common.Hotkey;

/// <summary>
/// Where hotkey sources and remote commands announce a fired hotkey, and where the services that act
/// on it listen. Handlers run on the firing thread.
/// </summary>
public static class HotkeyEventBus
{
    public static event Action? MirrorSyncResyncHotkeyEvent;
    public static event Action? CameraPeekStartEvent;
    public static event Action? CameraPeekEndEvent;
    public static event Action? CameraFollowToggleEvent;
    public static event Action<CinematicHotkeyAction>? CinematicHotkeyActionEvent;
    public static event Action<string>? CinematicSequenceHotkeyEvent;
    public static event Action<string>? CinematicRandomGroupHotkeyEvent;
    public static event Action<GizmoHotkeyAction>? GizmoHotkeyActionEvent;
    public static event CasterPageSwitchHotkeyEventHandler? CasterPageSwitchEvent;
    public static event Action<CastermodeConfig.OverlayButtonConfig, bool>? IngameHotkeyEvent;
    public static event Action<CastermodeConfig.PostgameButtonConfig>? PostgameHotkeyEvent;
    public static event Action<int>? ChampionDetailHotkeyEvent;

    public static void FireMirrorSyncResync() => MirrorSyncResyncHotkeyEvent?.Invoke();

    public static void FireCameraPeekStart() => CameraPeekStartEvent?.Invoke();

    public static void FireCameraPeekEnd() => CameraPeekEndEvent?.Invoke();

    public static void FireCameraFollowToggle() => CameraFollowToggleEvent?.Invoke();

    public static void FireCinematicAction(CinematicHotkeyAction action) => CinematicHotkeyActionEvent?.Invoke(action);

    public static void FireCinematicSequence(string sequenceName) => CinematicSequenceHotkeyEvent?.Invoke(sequenceName);

    public static void FireCinematicRandomGroup(string groupId) => CinematicRandomGroupHotkeyEvent?.Invoke(groupId);

    public static void FireGizmoAction(GizmoHotkeyAction action) => GizmoHotkeyActionEvent?.Invoke(action);

    /// <summary>
    /// origin names who switched (a hotkey, a remote caster); the listeners only need the page.
    /// </summary>
    public static void FireCasterPageSwitch(string pageId, string origin) => CasterPageSwitchEvent?.Invoke(pageId);

    /// <summary>
    /// An in-game overlay button fired: show (or hide) its overlay with the button's settings.
    /// origin names who fired it (null for the program itself); the listeners only need the button.
    /// </summary>
    public static void FireIngameHotkey(CastermodeConfig.OverlayButtonConfig config, string? origin, bool show) =>
        IngameHotkeyEvent?.Invoke(config, show);

    public static void FirePostgameHotkey(CastermodeConfig.PostgameButtonConfig config, string origin) =>
        PostgameHotkeyEvent?.Invoke(config);

    public static void FireChampionDetailHotkey(int playerIndex) => ChampionDetailHotkeyEvent?.Invoke(playerIndex);
}
