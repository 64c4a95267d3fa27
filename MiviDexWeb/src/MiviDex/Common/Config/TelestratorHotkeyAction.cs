namespace MiviDex.Common.Config;

/// <summary>
/// A telestrator action a hotkey triggers. The values are the action numbers the drawing UI sends
/// and receives; the back end only stores and hands them on.
/// </summary>
public enum TelestratorHotkeyAction
{
}
