using System.Text.Json.Serialization;
using NordeTecIPC.LeagueBroadcast.Common;

namespace MiviDex.Common.Config;

/// <summary>
/// Telestrator settings: the colour, thickness and vanish-time choices the drawing UI offers, the
/// hotkeys, the default vanish time and clock of new strokes, and the pen and touch input options.
/// Every Update/Set writes the file and then raises ConfigChanged.
/// </summary>
[ConfigFile(FileName = "Telestrator")]
[ConfigFileVersion("1.0")]
public class TelestratorConfig : IConfigFile
{
    private const float DefaultPenPressureMinScale = 0.2f;

    private readonly object _sync = new();

    public Version FileVersion { get; set; } = new(1, 0);

    public List<string> Colors { get; set; } = [];
    public List<string> ThicknessPresets { get; set; } = [];
    public List<string> VanishPresets { get; set; } = [];

    public List<TelestratorHotkeyBinding> Hotkeys { get; set; } = [];
    public List<TelestratorPresetHotkeyBinding> PresetHotkeys { get; set; } = [];

    /// <summary>
    /// Seconds until a new stroke vanishes, on the clock DefaultTimeMode names.
    /// </summary>
    public float DefaultVanishTime { get; set; }

    /// <summary>
    /// A StrokeTimeMode name, in the UI's camel case ("wallClock", "gameTime").
    /// </summary>
    public string DefaultTimeMode { get; set; } = "wallClock";

    public bool AutoActivateDrawingOnToolSelection { get; set; }

    public bool PenPressureEnabled { get; set; }
    public float PenPressureMinScale { get; set; } = DefaultPenPressureMinScale;
    public List<TelestratorPressureCurvePoint> PenPressureCurve { get; set; } = [];
    public bool TouchPanEnabled { get; set; }
    public bool TouchPanWhileDrawingOff { get; set; }
    public bool PenEraserEnabled { get; set; }
    public bool PenCursorHideEnabled { get; set; }
    public bool AnchorClickSelectEnabled { get; set; }
    public bool AnchorDoubleClickCameraLockEnabled { get; set; }

    public event EventHandler<TelestratorConfigChangedEventArgs>? ConfigChanged;

    /// <summary>
    /// DefaultVanishTime, or 0 where it is negative or not a number.
    /// </summary>
    [JsonIgnore]
    public float ResolvedDefaultVanishTime =>
        float.IsFinite(DefaultVanishTime) && DefaultVanishTime >= 0 ? DefaultVanishTime : 0f;

    /// <summary>
    /// DefaultTimeMode as a StrokeTimeMode (ignoring case); wall clock where it names none.
    /// </summary>
    [JsonIgnore]
    public StrokeTimeMode ResolvedDefaultTimeMode =>
        Enum.TryParse<StrokeTimeMode>(DefaultTimeMode, true, out var mode) && Enum.IsDefined(mode) ? mode : StrokeTimeMode.WallClock;

    /// <summary>
    /// PenPressureMinScale held to 0..1; the default where it is not a number.
    /// </summary>
    [JsonIgnore]
    public float ResolvedPenPressureMinScale =>
        float.IsFinite(PenPressureMinScale) ? Math.Clamp(PenPressureMinScale, 0f, 1f) : DefaultPenPressureMinScale;

    /// <summary>
    /// The stored curve ordered by X, or the straight line from (0,0) to (1,1) when fewer than two
    /// points are stored.
    /// </summary>
    [JsonIgnore]
    public List<TelestratorPressureCurvePoint> ResolvedPenPressureCurve =>
        PenPressureCurve.Count >= 2
            ? [.. PenPressureCurve.OrderBy(p => p.X)]
            : [new() { X = 0, Y = 0 }, new() { X = 1, Y = 1 }];

    public void UpdateFileVersion(Version previous)
    {
    }

    public void UpdateColors(List<string> colors) => Change(() => Colors = colors);

    public void UpdateThicknessPresets(List<string> presets) => Change(() => ThicknessPresets = presets);

    public void UpdateVanishPresets(List<string> presets) => Change(() => VanishPresets = presets);

    public void UpdateHotkeys(List<TelestratorHotkeyBinding> hotkeys, List<TelestratorPresetHotkeyBinding> presetHotkeys) =>
        Change(() =>
        {
            Hotkeys = hotkeys;
            PresetHotkeys = presetHotkeys;
        });

    public void UpdateDefaultVanishTime(float vanishTime, string timeMode) =>
        Change(() =>
        {
            DefaultVanishTime = vanishTime;
            DefaultTimeMode = timeMode;
        });

    public void SetAutoActivateDrawingOnToolSelection(bool enabled) => Change(() => AutoActivateDrawingOnToolSelection = enabled);

    public void UpdatePenTouchSettings(bool penPressureEnabled, float penPressureMinScale, List<TelestratorPressureCurvePoint> penPressureCurve,
        bool touchPanEnabled, bool touchPanWhileDrawingOff, bool penEraserEnabled, bool penCursorHideEnabled,
        bool anchorClickSelectEnabled, bool anchorDoubleClickCameraLockEnabled) =>
        Change(() =>
        {
            PenPressureEnabled = penPressureEnabled;
            PenPressureMinScale = penPressureMinScale;
            PenPressureCurve = penPressureCurve;
            TouchPanEnabled = touchPanEnabled;
            TouchPanWhileDrawingOff = touchPanWhileDrawingOff;
            PenEraserEnabled = penEraserEnabled;
            PenCursorHideEnabled = penCursorHideEnabled;
            AnchorClickSelectEnabled = anchorClickSelectEnabled;
            AnchorDoubleClickCameraLockEnabled = anchorDoubleClickCameraLockEnabled;
        });

    private void Change(Action apply)
    {
        lock (_sync)
        {
            apply();
            ConfigUtils.SaveConfig(this);
        }
        ConfigChanged?.Invoke(this, new TelestratorConfigChangedEventArgs());
    }
}
