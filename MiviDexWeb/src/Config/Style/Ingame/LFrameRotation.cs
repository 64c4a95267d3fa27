/*
 * Holds the default style for an in-game L-Frame sponsor rotation: layout, a black color, 30
 * seconds per sponsor, a bottom-aligned position and a half-second fade. The constructor sets
 * every default, and UpdateFileVersion brings settings saved below version 1.1 forward to 1.1.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame;

[StyleVariant(OutDir = "ingame", MinimumFeature = 0, TypeIdentifier = "L-Frame", Category = "Global")]
[ConfigFileVersion("1.1")]
public class LFrameRotation : StyleVariant
{
    public LayoutStyle Layout { get; set; }
    public ColorStyle Color { get; set; }
    public float SecondsPerSponsor { get; set; }
    public GlobalPosition Position { get; set; }
    public TransitionStyle Transition { get; set; }

    public LFrameRotation()
    {
        Layout = new LayoutStyle("15px", "0px", new BorderStyle(), "119px", "306px", "center");
        Color = "#000000";
        SecondsPerSponsor = 30;
        Position = new GlobalPosition(ContentAlign.Bottom, "0px", "0px");
        Transition = new() { Type = TransitionType.Fade, Duration = 0.5f };
    }

    public override void UpdateFileVersion(Version previous)
    {
        // Only Position and SecondsPerSponsor go back to their defaults, and Layout, Color and
        // Transition keep their loaded values. For previous 1.0 both are reset and the version
        // becomes 1.1. For 1.1 or later nothing changes.
        if(previous < new Version(1, 1))
        {
            Position = new GlobalPosition(ContentAlign.Bottom, "0px", "0px");
            SecondsPerSponsor = 30;

            FileVersion = new Version(1, 1);
        }
    }
}

public class TransitionStyle
{
    public TransitionType Type { get; set; }
    public float Duration { get; set; }
}
