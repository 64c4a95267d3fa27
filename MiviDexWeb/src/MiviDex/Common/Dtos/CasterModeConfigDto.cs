using MiviDex.Common.Hotkey;

namespace MiviDex.Common.Dtos;

/// <summary>
/// The caster-mode settings as the settings page reads and writes them: the in-game overlay buttons,
/// the post-game buttons and the pages they sit on.
/// </summary>
public class CasterModeConfigDto
{
    public List<CastermodeConfig.OverlayButtonConfig> IngameOverlayConfigs { get; set; } = [];
    public List<CastermodeConfig.PostgameButtonConfig> PostgameOverlayConfigs { get; set; } = [];
    public List<CastermodeConfig.CasterPageConfig> IngamePages { get; set; } = [];
    public List<CastermodeConfig.CasterPageConfig> PostgamePages { get; set; } = [];
}
