namespace MiviDex.Common.Style.Shared;

/// <summary>
/// One stop of a ColorGradientDataV2: a CSS colour at a CSS position ("12%").
/// </summary>
public class ColorStopV2
{
    public string Color { get; set; } = "";
    public string Position { get; set; } = "";

    public ColorStopV2()
    {
    }

    public ColorStopV2(string color, string position)
    {
        Color = color;
        Position = position;
    }
}
