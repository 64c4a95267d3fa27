namespace MiviDex.Common.Config;

/// <summary>
/// A point of the pen pressure curve: X the pen pressure, Y the stroke width scale, both 0 to 1.
/// </summary>
public class TelestratorPressureCurvePoint
{
    public float X { get; set; }
    public float Y { get; set; }
}
