namespace MiviDex.Common.Style.Shared;

/// <summary>
/// The two colours of a bar: its track behind and its fill.
/// </summary>
public class ProgressBarStyle
{
    public ColorStyle Background { get; set; } = new();
    public ColorStyle Foreground { get; set; } = new();

    public ProgressBarStyle()
    {
    }

    public ProgressBarStyle(ColorStyle background, ColorStyle foreground)
    {
        Background = background;
        Foreground = foreground;
    }
}
