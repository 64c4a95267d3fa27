namespace MiviDex.Common.Style.Shared;

/// <summary>
/// A CSS gradient: its angle ("90deg"), colour space ("srgb"), kind ("linear", "radial") and stops.
/// </summary>
public class ColorGradientDataV2
{
    public string Angle { get; set; } = "";
    public string Space { get; set; } = "";
    public string Type { get; set; } = "";
    public List<ColorStopV2> Stops { get; set; } = [];

    public ColorGradientDataV2()
    {
    }

    public ColorGradientDataV2(string Angle, string Space, string Type, List<ColorStopV2> Stops)
    {
        this.Angle = Angle;
        this.Space = Space;
        this.Type = Type;
        this.Stops = Stops;
    }
}
