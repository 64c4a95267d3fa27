namespace MiviDex.Common.Style.Shared;

/// <summary>
/// A CSS colour value, or a gradient that the overlay draws instead of it.
/// </summary>
public class ColorStyleV2
{
    public string Value { get; set; } = "";
    public ColorGradientDataV2? Gradient { get; set; }

    public ColorStyleV2()
    {
    }

    public ColorStyleV2(string Value)
    {
        this.Value = Value;
    }

    public ColorStyleV2(ColorGradientDataV2 gradient)
    {
        Gradient = gradient;
    }
}
