using MiviDex.Common.Config;
using MiviDex.GameLib.Ingame;
using MiviDex.Rpc.Contracts;
using MiviDex.Web.Dtos;
using MiviDex.Web.Rpc;
using NordeTecIPC.LeagueBroadcast.Common;

namespace MiviDex.Web.Services;

/// <summary>
/// Applies brush commands from remote brush members to the local drawing tool. A command's type is
/// the drawing_client operation it stands for (set_color, undo, ...), its value travels in the
/// matching typed slot, and it runs through the same drawing client the local tool uses. The tool,
/// fill colour, outline and line style are remembered here, since the game does not report them.
/// </summary>
public class BrushCommandExecutor
{
    public sealed record Result(bool Ok, string? Error = null);

    private readonly IDrawingClientRpc _drawing;
    private readonly BrushPresetsConfig _presetsConfig;

    public BrushCommandExecutor(
        TelestratorDefaultsGate defaultsGate,
        TelestratorConfig telestratorConfig,
        BrushPresetsConfig presetsConfig,
        IEnumerable<IngameController> ingameControllers,
        IEnumerable<ITelestratorAnchorTargetProvider> anchorTargetProviders,
        ILoggerFactory loggerFactory)
    {
        _drawing = new DrawingClientRpcImpl(loggerFactory.CreateLogger<DrawingClientRpcImpl>(), defaultsGate,
            telestratorConfig, ingameControllers, anchorTargetProviders);
        _presetsConfig = presetsConfig;
    }

    public int Tool { get; private set; }
    /// <summary>
    /// Before the first matching command these hold their defaults: tool 0, empty fill colour, no
    /// outline, solid line.
    /// </summary>
    public string FillColor { get; private set; } = "";
    public bool HasOutline { get; private set; }
    public string LineStyle { get; private set; } = StrokeLineStyle.Solid.ToString();

    public Task<DrawingPropertiesDto> GetPropertiesAsync() => _drawing.GetProperties();

    /// <summary>
    /// Returns a failed Result for an unknown command or preset, and for FormatException or
    /// ArgumentException from the drawing client. Any other exception reaches the caller.
    /// </summary>
    public async Task<Result> ExecuteAsync(BrushCommandDto cmd)
    {
        try
        {
            switch (cmd.CommandType)
            {
                case "set_tool":
                    await _drawing.SetTool(cmd.IntValue);
                    // The remembered value is set only after the drawing call returns, so a call
                    // that throws leaves the previous value in place.
                    Tool = cmd.IntValue;
                    break;
                case "set_active": await _drawing.SetActive(cmd.BoolValue); break;
                case "set_color": await _drawing.SetColor(cmd.StringValue); break;
                case "set_fill_color":
                    await _drawing.SetFillColor(cmd.StringValue);
                    FillColor = cmd.StringValue;
                    break;
                case "set_has_outline":
                    await _drawing.SetHasOutline(cmd.BoolValue);
                    HasOutline = cmd.BoolValue;
                    break;
                case "set_anchor_mode": await _drawing.SetAnchorMode(cmd.BoolValue); break;
                case "set_anchor_target": await _drawing.SetAnchorTarget(cmd.UintValue); break;
                case "set_camera_lock": await _drawing.SetCameraLock(cmd.UintValue); break;
                case "set_thickness": await _drawing.SetThickness(cmd.IntValue); break;
                case "set_layer": await _drawing.SetLayer(cmd.IntValue); break;
                case "set_start_tip": await _drawing.SetStartTip(cmd.IntValue); break;
                case "set_end_tip": await _drawing.SetEndTip(cmd.IntValue); break;
                case "set_line_style":
                    await _drawing.SetLineStyle(cmd.IntValue);
                    // The value is cut to its low byte before it is named, so 258 is recorded as
                    // style 2. A byte with no StrokeLineStyle member is recorded as its number.
                    LineStyle = ((StrokeLineStyle)(byte)cmd.IntValue).ToString();
                    break;
                case "set_vanish_time": await _drawing.SetVanishTime(cmd.FloatValue); break;
                case "set_time_mode": await _drawing.SetTimeMode(cmd.IntValue); break;
                case "undo": await _drawing.Undo(); break;
                case "redo": await _drawing.Redo(); break;
                case "clear_drawings": await _drawing.ClearDrawings(); break;
                case "apply_preset":
                    // The preset id must match exactly. An unknown id returns a failure without
                    // touching the drawing client. Applying a preset does not update the
                    // remembered tool, fill, outline or line style.
                    var preset = _presetsConfig.Presets.Find(p => p.Id == cmd.StringValue);
                    if (preset == null) return new Result(false, $"Unknown brush preset '{cmd.StringValue}'");
                    await BrushPresetApplier.ApplyAsync(preset);
                    break;
                default:
                    return new Result(false, $"Unknown brush command '{cmd.CommandType}'");
            }
            return new Result(true);
        }
        catch (Exception ex) when (ex is FormatException or ArgumentException)
        {
            return new Result(false, ex.Message);
        }
    }
}
