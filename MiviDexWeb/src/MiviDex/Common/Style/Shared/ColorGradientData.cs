namespace MiviDex.Common.Style.Shared;

/// <summary>
/// A gradient of a ColorStyle: its angle in degrees, its kind and its colour stops (positions 0 to 100).
/// </summary>
public class ColorGradientData
{
    public float Angle { get; set; }
    public GradientType Type { get; set; }
    public List<ColorStop> Stops { get; set; } = [];

    public ColorGradientData()
    {
    }

    public ColorGradientData(float angle, GradientType type, List<ColorStop> colorStops)
    {
        Angle = angle;
        Type = type;
        Stops = colorStops;
    }
}
