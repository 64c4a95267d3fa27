namespace MiviDex.Common.Hotkey;

/// <summary>
/// Handler of a caster page switch: the id of the page switched to.
/// </summary>
public delegate void CasterPageSwitchHotkeyEventHandler(string pageId);
