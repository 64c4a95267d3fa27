using System.Drawing;

namespace MiviDex.Common.Utils;

public static class ColorUtils
{
    /// <summary>
    /// Packs a colour as RGBA, red in the high byte (the form the team colours are stored in).
    /// </summary>
    public static int ToRGBA(Color color) => (color.R << 24) | (color.G << 16) | (color.B << 8) | color.A;
}
