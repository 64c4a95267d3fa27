namespace MiviDex.Common.Style.Shared;

/// <summary>
/// A CSS colour for the overlays: a colour string, or a gradient that the overlay draws instead of it.
/// A plain string converts to a ColorStyle, so style defaults can assign colour strings directly.
/// </summary>
public class ColorStyle
{
    public string Color { get; set; } = "";
    public ColorGradientData? Gradient { get; set; }

    public ColorStyle()
    {
    }

    public ColorStyle(string color)
    {
        Color = color;
    }

    public ColorStyle(ColorGradientData gradient)
    {
        Gradient = gradient;
    }

    public static implicit operator ColorStyle(string color) => new(color);
}
