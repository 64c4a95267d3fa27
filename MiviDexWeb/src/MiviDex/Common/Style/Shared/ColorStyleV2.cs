namespace MiviDex.Common.Style.Shared;

/// <summary>
/// A CSS colour value, or a gradient that the overlay draws instead of it. A colour string converts
/// to a ColorStyleV2.
/// </summary>
public class ColorStyleV2
{
    public string Color { get; set; } = "";
    public ColorGradientDataV2? Gradient { get; set; }

    public ColorStyleV2()
    {
    }

    // Value is the other spelling the style files use for the colour.
    public ColorStyleV2(string? color = null, string? Value = null)
    {
        Color = color ?? Value ?? "";
    }

    public ColorStyleV2(ColorGradientDataV2 gradient)
    {
        Gradient = gradient;
    }

    public static implicit operator ColorStyleV2(string color) => new(color);
}
