using System.Threading.Tasks;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Registered under "drawing_config"; presets and tuning kept on the local desktop.
/// </summary>
[FlatBuffersRpc("drawing_config")]
public interface IDrawingConfigRpc
{
    Task<BrushPresetListDto> GetBrushPresets();
    Task<BrushPresetDto> SaveBrushPreset(BrushPresetDto preset);
    /// <summary>
    /// Delete and Apply return false when the outcome is not a success, such as an unknown id.
    /// </summary>
    Task<bool> DeleteBrushPreset(string id);
    Task<bool> ApplyBrushPreset(string id);
    /// <summary>League telestrator draw tuning, overlay-desktop local like brush presets.</summary>
    Task<TelestratorDrawSettingsDto> GetTelestratorDrawSettings();
    Task SetTelestratorDrawSettings(TelestratorDrawSettingsDto settings);
    /// <summary>Indirect-drawing pen tuning (pressure response + wacom authoring), overlay-desktop local.</summary>
    Task<PenInputSettingsDto> GetPenInputSettings();
    Task SetPenInputSettings(PenInputSettingsDto settings);
}
