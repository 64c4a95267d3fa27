// Stand-in for the maker's Farsight library (not served): the drawing settings that changed in the
// game; a setting left null did not change.
using NordeTecIPC.LeagueBroadcast.Common;

namespace Farsight;

public sealed class PartialStrokeProperties
{
    public bool? Enabled { get; init; }
    public StrokeTool? Tool { get; init; }
    public ColorRGBA? Color { get; init; }
    public ColorRGBA? FillColor { get; init; }
    public bool? HasOutline { get; init; }
    public StrokeLayer? Layer { get; init; }
    public float? Width { get; init; }
    public StrokeTipStyle? StartStyle { get; init; }
    public StrokeTipStyle? EndStyle { get; init; }
    public StrokeLineStyle? LineStyle { get; init; }
    public float? VanishTime { get; init; }
    public StrokeTimeMode? TimeMode { get; init; }

    /// <summary>
    /// The changed settings by name, for a telemetry event.
    /// </summary>
    public Dictionary<string, object> ToTelemetryProperties()
    {
        var properties = new Dictionary<string, object>();
        void Add(string name, object? value)
        {
            if (value is not null) properties[name] = value is Enum or ColorRGBA ? value.ToString()! : value;
        }

        Add("enabled", Enabled);
        Add("tool", Tool);
        Add("color", Color);
        Add("fill_color", FillColor);
        Add("has_outline", HasOutline);
        Add("layer", Layer);
        Add("width", Width);
        Add("start_style", StartStyle);
        Add("end_style", EndStyle);
        Add("line_style", LineStyle);
        Add("vanish_time", VanishTime);
        Add("time_mode", TimeMode);
        return properties;
    }
}
