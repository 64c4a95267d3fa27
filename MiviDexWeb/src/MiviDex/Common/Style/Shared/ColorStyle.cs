using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.Common.Style.Shared;

/// <summary>
/// A CSS colour for the overlays: a colour string, or a gradient that the overlay draws instead of it.
/// A plain string converts to a ColorStyle, so style defaults can assign colour strings directly.
/// </summary>
public class ColorStyle
{
    public string Color { get; set; } = "";
    public ColorGradientData? Gradient { get; set; }
    /// <summary>
    /// The opacity in percent that the overlay applies to the colour; null leaves the colour as it is.
    /// </summary>
    public int? Opacity { get; set; }

    public ColorStyle()
    {
    }

    public ColorStyle(string color)
    {
        Color = color;
    }

    /// <summary>
    /// Follows the team's colour variable of the overlay theme; any other side takes the neutral one.
    /// </summary>
    public ColorStyle(Team team)
    {
        Color = team switch
        {
            Team.Blue => "var(--lb-overlay-team-blue)",
            Team.Red => "var(--lb-overlay-team-red)",
            _ => "var(--lb-overlay-team-neutral)"
        };
    }

    public ColorStyle(string color, int opacity)
    {
        Color = color;
        Opacity = opacity;
    }

    public ColorStyle(ColorGradientData gradient)
    {
        Gradient = gradient;
    }

    public static implicit operator ColorStyle(string color) => new(color);
}
