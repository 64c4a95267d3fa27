/*
 * Holds the default style for a smite reaction overlay: its screen position, box, background and
 * border, a ring around a portrait, three text styles, colored result badges and a powered-by
 * line, with a duration of 8 seconds. Each part is a plain settings class whose constructor fills
 * in defaults, and the SmiteReactionStyle constructor creates one of each, so a new instance is
 * fully populated. UpdateFileVersion replaces the position of a file saved before 1.1 with the
 * current default.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "SmiteReaction", Category = "Objective")]
[ConfigFileVersion("1.1")]
public class SmiteReactionStyle : IStyleVariant
{
    public float DurationInSeconds { get; set; } = 8;

    public GlobalPosition Position { get; set; }

    public LayoutStyle Layout { get; set; }

    public ColorStyle Background { get; set; }

    public BorderStyle Border { get; set; }

    public SmiteReactionRingStyle Ring { get; set; }

    public SmiteReactionTextStyle Texts { get; set; }

    public SmiteReactionBadgeStyle Badges { get; set; }

    public SmiteReactionPoweredByStyle PoweredBy { get; set; }

    /// <summary>
    /// Kept equal to ConfigFileVersion("1.1") and to the threshold checked in UpdateFileVersion.
    /// </summary>
    public Version FileVersion { get; set; } = new(1, 1);

    public void UpdateFileVersion(Version previous)
    {
        // Only files below 1.1 are changed. A 1.0 file has its saved position overwritten with
        // bottom-left at 128px and 112px, while a 1.1 file keeps its own, and no other property is
        // touched.
        if (previous < new Version(1, 1))
        {
            Position = new GlobalPosition(ContentAlign.BottomLeft, "128px", "112px");
        }
    }

    public SmiteReactionStyle()
    {
        Position = new GlobalPosition(ContentAlign.BottomLeft, "128px", "112px");
        // Repeats the 1px, 6px-radius border that Border sets below. The two are separate objects,
        // so changing one default leaves the other unchanged.
        Layout = new LayoutStyle(
            "0px",
            "0px",
            new BorderStyle("1px", "solid", "rgba(255,255,255,0.08)", "6px"),
            "auto",
            "auto",
            ""
        );
        Background = new ColorStyle("rgba(0,0,0,0.8)");
        Border = new BorderStyle("1px", "solid", "rgba(255,255,255,0.08)", "6px");
        Ring = new SmiteReactionRingStyle();
        Texts = new SmiteReactionTextStyle();
        Badges = new SmiteReactionBadgeStyle();
        PoweredBy = new SmiteReactionPoweredByStyle();
        // Repeats the property initializer's value of 8.
        DurationInSeconds = 8;
    }
}

public class SmiteReactionRingStyle
{
    public string Size { get; set; }

    public string Thickness { get; set; }

    public ColorStyle TrackColor { get; set; }

    public ImageStyle PortraitImage { get; set; }

    public SmiteReactionRingStyle()
    {
        // The ring is 56px across with a 3px track, and 56 − 2 × 3 = 50 matches the portrait's
        // width and height, so the portrait fits inside the track.
        Size = "56px";
        Thickness = "3px";
        TrackColor = new ColorStyle("rgba(255,255,255,0.08)");
        // No border, but the 50% radius makes the portrait circular, and the image is fitted with
        // Contain.
        PortraitImage = new ImageStyle(
            "0px",
            "0px",
            new BorderStyle("0px", "none", "#000", "50%"),
            "50px",
            "50px",
            "",
            ObjectFit.Contain,
            1.0f
        );
    }
}

public class SmiteReactionTextStyle
{
    public TextStyle TitleText { get; set; }

    public TextStyle ReactionTimeText { get; set; }

    public TextStyle PlayerNameText { get; set; }

    public SmiteReactionTextStyle()
    {
        TitleText = new TextStyle(
            "Arial",
            "700",
            "12px",
            "left",
            "rgba(255,255,255,0.85)",
            null,
            false,
            TextOrientation.Mixed,
            WritingMode.HorizontalTb
        );
        // The largest text at 24px, twice the 12px title and player name.
        ReactionTimeText = new TextStyle(
            "Arial",
            "700",
            "24px",
            "left",
            "#ffffff",
            null,
            false,
            TextOrientation.Mixed,
            WritingMode.HorizontalTb
        );
        // Same as TitleText except for the lighter 400 weight.
        PlayerNameText = new TextStyle(
            "Arial",
            "400",
            "12px",
            "left",
            "rgba(255,255,255,0.85)",
            null,
            false,
            TextOrientation.Mixed,
            WritingMode.HorizontalTb
        );
    }
}

public class SmiteReactionBadgeStyle
{
    public TextStyle BadgeText { get; set; }

    public string BorderRadius { get; set; }

    public ColorStyle GreatColor { get; set; }

    public ColorStyle AverageColor { get; set; }

    public ColorStyle SlowColor { get; set; }

    public ColorStyle EarlyColor { get; set; }

    public ColorStyle SecuredColor { get; set; }

    public ColorStyle MissedColor { get; set; }

    public SmiteReactionBadgeStyle()
    {
        BadgeText = new TextStyle(
            "Arial",
            "700",
            "11px",
            "center",
            "#ffffff",
            null,
            false,
            TextOrientation.Mixed,
            WritingMode.HorizontalTb
        );
        BorderRadius = "2px";
        // Green marks Great and Secured and amber marks Average. Slow, Early and Missed share one
        // red, so those three badges look the same by default.
        GreatColor = new ColorStyle("#4CAF50");
        AverageColor = new ColorStyle("#FFC107");
        SlowColor = new ColorStyle("#E84057");
        EarlyColor = new ColorStyle("#E84057");
        SecuredColor = new ColorStyle("#4CAF50");
        MissedColor = new ColorStyle("#E84057");
    }
}

public class SmiteReactionPoweredByStyle
{
    public bool Show { get; set; }

    public TextStyle Text { get; set; }

    public string LogoHeight { get; set; }

    public SmiteReactionPoweredByStyle()
    {
        // Shown by default, with small 8px right-aligned text, while the logo's height is set
        // separately to 20px.
        Show = true;
        Text = new TextStyle(
            "Arial",
            "700",
            "8px",
            "right",
            "#ffffff",
            null,
            false,
            TextOrientation.Mixed,
            WritingMode.HorizontalTb
        );
        LogoHeight = "20px";
    }
}
