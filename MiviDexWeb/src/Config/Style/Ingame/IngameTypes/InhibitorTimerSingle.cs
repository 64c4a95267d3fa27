/*
 * Default style for the one-sided inhibitor timer, built from three containers: an outer box, an
 * icon container with a title, and a timer container. The small classes below are plain holders
 * whose constructors copy each argument into a settable property of the same name. The timer
 * container type is shared with the dual variant. Loading a file older than 1.1 rewrites the title
 * text.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "InhibitorSingle", Format = StyleVariantFormat.Json,
    Category = "Global")]
[ConfigFileVersion("1.1")]
public class InhibitorTimerSingle : IStyleVariant
{
    public InhibitorTimerContainer InhibitorTimerSingleContainer { get; set; }
    public InhibitorTimerIconContainer InhibitorTimerIconContainer { get; set; }
    public InhibitorTimerTimerContainer InhibitorTimerTimerContainer { get; set; }


    public InhibitorTimerSingle(InhibitorTimerContainer inhibitorTimerSingleContainer,
        InhibitorTimerIconContainer inhibitorTimerIconContainer,
        InhibitorTimerTimerContainer inhibitorTimerTimerContainer)
    {
        InhibitorTimerSingleContainer = inhibitorTimerSingleContainer;
        InhibitorTimerIconContainer = inhibitorTimerIconContainer;
        InhibitorTimerTimerContainer = inhibitorTimerTimerContainer;
    }

    public InhibitorTimerSingle()
    {
        InhibitorTimerSingleContainer = new InhibitorTimerContainer(
            new LayoutStyle("10px 0px 10px 0px", "0px", new BorderStyle("", "", "", ""), "132px",
                "306px", "center"),
            "#000000");

        // The title text is the literal "{{teamTag}}", stored as-is in the string;
        // UpdateFileVersion writes the same literal into older files.
        InhibitorTimerIconContainer = new InhibitorTimerIconContainer("2rem", "{{teamTag}}",
            new LayoutStyle("10px 0px 10px 0px",
                "0px", new BorderStyle("", "", "", ""), "auto", "35%", "center"),
            new TextStyle("Arial", "700", "1rem", "center", "#FFFFFF"), true);
        // The bar width and the layout value both use 4.75vw. Unlike the dual default, this bar
        // has a "1px" "solid" border and the text is shown.
        InhibitorTimerTimerContainer = new InhibitorTimerTimerContainer(
            new TimerBarStyle("6px", "2vh", "4.75vw",
                new BorderStyle("1px", "solid", "", "")), new LayoutStyle("0px", "0px",
                new BorderStyle("", "", "", ""),
                "auto", "4.75vw", "center"), new TextStyle("Arial", "400", "1rem", "center", "#FFFFFF"),
            "10px", true, true, true);
    }

    public Version FileVersion { get; set; } = new(1, 1);

    public void UpdateFileVersion(Version previous)
    {
        // Only files below 1.1 get the "{{teamTag}}" title; 1.1 and newer are left unchanged.
        if (previous < new Version(1, 1))
        {
            InhibitorTimerIconContainer.TitleText = "{{teamTag}}";

            FileVersion = previous;
        }
    }
}

/// <summary>
/// The constructor parameter names equal the property names, so this. is needed to assign the
/// property rather than the parameter itself.
/// </summary>
public class TimerBarStyle
{
    public TimerBarStyle(string Gap, string Height, string Width, BorderStyle Border)
    {
        this.Gap = Gap;
        this.Height = Height;
        this.Width = Width;
        this.Border = Border;
    }

    /// <summary>
    /// Spacing inside the bar element. It is separate from the Gap on InhibitorTimerTimerContainer,
    /// which InhibitorTimer's 1.2 migration changes.
    /// </summary>
    public string Gap { get; set; }

    public string Height { get; set; }
    public string Width { get; set; }

    public BorderStyle Border { get; set; }
}

/// <summary>
/// Used by both the single and dual variants. It holds three show flags for text, lane and bar,
/// each taken from the constructor with no default of its own.
/// </summary>
public class InhibitorTimerTimerContainer
{
    public InhibitorTimerTimerContainer(TimerBarStyle InhibitorTimerBar,
        LayoutStyle LayoutStyling, TextStyle TextStyling, string Gap, bool ShowText,
        bool ShowLane, bool ShowBar)
    {
        this.InhibitorTimerBar = InhibitorTimerBar;
        this.LayoutStyling = LayoutStyling;
        this.TextStyling = TextStyling;
        this.Gap = Gap;
        this.ShowText = ShowText;
        this.ShowLane = ShowLane;
        this.ShowBar = ShowBar;
    }

    public TimerBarStyle InhibitorTimerBar { get; set; }
    public LayoutStyle LayoutStyling { get; set; }
    public TextStyle TextStyling { get; set; }

    public string Gap { get; set; }

    public bool ShowText { get; set; }
    public bool ShowLane { get; set; }
    public bool ShowBar { get; set; }
}

/// <summary>
/// ImageSize is a string size such as "2rem" in the single default, and ShowIcon takes whatever
/// value the constructor receives.
/// </summary>
public class InhibitorTimerIconContainer
{
    public InhibitorTimerIconContainer(string ImageSize, string TitleText, LayoutStyle LayoutStyling,
        TextStyle TextStyling, bool ShowIcon)
    {
        this.ImageSize = ImageSize;
        this.TitleText = TitleText;
        this.LayoutStyling = LayoutStyling;
        this.TextStyling = TextStyling;
        this.ShowIcon = ShowIcon;
    }

    public string ImageSize { get; set; }

    public string TitleText { get; set; }
    public LayoutStyle LayoutStyling { get; set; }

    public TextStyle TextStyling { get; set; }

    public bool ShowIcon { get; set; }
}

/// <summary>
/// Outer box pairing a layout with a background colour; both timer variants pass the same layout
/// values and "#000000".
/// </summary>
public class InhibitorTimerContainer
{
    public InhibitorTimerContainer(LayoutStyle InhibitorTimerLayout, ColorStyle Background)
    {
        this.InhibitorTimerLayout = InhibitorTimerLayout;
        this.Background = Background;
    }

    public LayoutStyle InhibitorTimerLayout { get; set; }

    public ColorStyle Background { get; set; }
}
