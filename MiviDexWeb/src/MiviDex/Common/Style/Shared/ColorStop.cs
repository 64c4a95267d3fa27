using System.Drawing;

namespace MiviDex.Common.Style.Shared;

/// <summary>
/// One stop of a ColorGradientData: a colour at a position from 0 to 100.
/// </summary>
public class ColorStop
{
    public Color Color { get; set; }
    public float Position { get; set; }

    public ColorStop()
    {
    }

    public ColorStop(Color color, float position)
    {
        Color = color;
        Position = position;
    }
}
