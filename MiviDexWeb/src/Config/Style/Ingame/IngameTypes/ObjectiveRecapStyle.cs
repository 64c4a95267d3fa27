/*
 * Holds the default styling for an objective recap panel, using plain style classes that
 * constructors fill in rather than property initializers. ObjectiveRecapStyle positions and sizes
 * the panel and owns one instance each of the header, card and smite bar style classes. It creates
 * those in its own constructor, so building the top-level object builds the whole tree. Each
 * nested class sets only the colors, borders, text and image styles for its own section and reads
 * none of the others.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "ObjectiveRecap", Category = "Objective")]
[ConfigFileVersion("1.0")]
public class ObjectiveRecapStyle : IStyleVariant
{
    public GlobalPosition Position { get; set; }
    public LayoutStyle Layout { get; set; }
    public ColorStyle Background { get; set; }
    public ObjectiveRecapHeaderStyle Header { get; set; }
    public ObjectiveRecapCardStyle Card { get; set; }
    public ObjectiveRecapSmiteBarStyle SmiteBar { get; set; }
    /// <summary>
    /// A CSS length for the space between cards; unlike the other properties it is set by an
    /// initializer, which runs before the constructor body.
    /// </summary>
    public string CardGap { get; set; } = "12px";

    public Version FileVersion { get; set; } = new(1, 0);

    /// <summary>
    /// Every property is assigned here, so a default instance has no null sections, and each nested
    /// constructor in turn fills its own properties.
    /// </summary>
    public ObjectiveRecapStyle()
    {
        this.Position = new GlobalPosition(ContentAlign.CENTER, "0px", "0px");
        this.Layout = new LayoutStyle(
            "0px",
            "0px",
            new BorderStyle("0px", "none", "#000", "6px"),
            "252px",
            "770px");
        this.Background = new ColorStyle("rgba(0,0,0,1)");
        this.Header = new ObjectiveRecapHeaderStyle();
        this.Card = new ObjectiveRecapCardStyle();
        this.SmiteBar = new ObjectiveRecapSmiteBarStyle();
    }

    public void UpdateFileVersion(Version previous)
    {
    }
}

public class ObjectiveRecapHeaderStyle
{
    public ColorStyle Background { get; set; }
    public BorderStyle Border { get; set; }
    public TextStyle TitleText { get; set; }
    public TextStyle SubtitleText { get; set; }
    public ImageStyle PortraitImage { get; set; }

    public ObjectiveRecapHeaderStyle()
    {
        this.Background = new ColorStyle("rgba(255,255,255,0.04)");
        this.Border = new BorderStyle("1px", "solid", "rgba(255,255,255,0.08)", "0px");
        this.TitleText = new TextStyle("Arial", "700", "15px", "left", new ColorStyle("#ffffff"));
        this.SubtitleText = new TextStyle("Arial", "400", "12px", "left", new ColorStyle("rgba(255,255,255,0.4)"));
        this.PortraitImage = new ImageStyle("0px", "0px", new BorderStyle("2px", "solid", "rgba(255,255,255,0.2)", "4px"), "40px", "40px", "");
    }
}

public class ObjectiveRecapCardStyle
{
    public ColorStyle Background { get; set; }
    public BorderStyle Border { get; set; }
    public TextStyle DamageValueText { get; set; }
    public TextStyle DamageTypeText { get; set; }
    public TextStyle TimeText { get; set; }
    public ImageStyle SourceIcon { get; set; }
    public ImageStyle SpellIcon { get; set; }
    /// <summary>
    /// A separate background and border for smite cards let them be styled apart from ordinary
    /// damage cards while they keep the same text and icon styles.
    /// </summary>
    public ColorStyle SmiteCardBackground { get; set; }
    public BorderStyle SmiteCardBorder { get; set; }

    /// <summary>
    /// The low alphas keep the layers subtle: the background is white at 0.03 and the border white
    /// at 0.06, drawn over the black panel background set on ObjectiveRecapStyle.
    /// </summary>
    public ObjectiveRecapCardStyle()
    {
        this.Background = new ColorStyle("rgba(255,255,255,0.03)");
        this.Border = new BorderStyle("1px", "solid", "rgba(255,255,255,0.06)", "4px");
        this.DamageValueText = new TextStyle("Arial", "800", "22px", "center", new ColorStyle("#ffffff"));
        this.DamageTypeText = new TextStyle("Arial", "700", "9px", "center", new ColorStyle("rgba(255,255,255,0.67)"));
        this.TimeText = new TextStyle("monospace", "400", "11px", "center", new ColorStyle("rgba(255,255,255,0.85)"));
        this.SourceIcon = new ImageStyle("0px", "0px", new BorderStyle("1px", "solid", "rgba(255,255,255,0.12)", "4px"), "32px", "32px", "");
        this.SpellIcon = new ImageStyle("0px", "0px", new BorderStyle("1px", "solid", "rgba(255,255,255,0.15)", "4px"), "32px", "32px", "");
        // rgba(255,193,7,...) is the same amber as SmiteAccentColor "#FFC107" (FF=255, C1=193,
        // 07=7), here at 0.06 alpha for the fill and 0.25 for the border.
        this.SmiteCardBackground = new ColorStyle("rgba(255,193,7,0.06)");
        this.SmiteCardBorder = new BorderStyle("1px", "solid", "rgba(255,193,7,0.25)", "4px");
    }
}

public class ObjectiveRecapSmiteBarStyle
{
    public ColorStyle Background { get; set; }
    public BorderStyle Border { get; set; }
    public TextStyle LabelText { get; set; }
    public TextStyle StatusText { get; set; }
    public TextStyle ReactionValueText { get; set; }
    public TextStyle ReactionLabelText { get; set; }
    public ImageStyle JunglerIcon { get; set; }
    public BorderStyle ReactionBadgeBorder { get; set; }
    public ColorStyle SmiteAccentColor { get; set; }

    /// <summary>
    /// Every smite bar color uses the amber #FFC107 at a different strength, from 0.04 for the
    /// background up to full opacity in LabelText and SmiteAccentColor; each is its own literal, so
    /// changing the accent alone does not update the others.
    /// </summary>
    public ObjectiveRecapSmiteBarStyle()
    {
        this.Background = new ColorStyle("rgba(255,193,7,0.04)");
        this.Border = new BorderStyle("1px", "solid", "rgba(255,193,7,0.15)", "4px");
        this.LabelText = new TextStyle("Arial", "700", "13px", "left", new ColorStyle("#FFC107"));
        this.StatusText = new TextStyle("Arial", "800", "12px", "left", new ColorStyle("#ffffff"));
        this.ReactionValueText = new TextStyle("Arial", "800", "20px", "center", new ColorStyle("#ffffff"));
        this.ReactionLabelText = new TextStyle("Arial", "700", "9px", "center", new ColorStyle("rgba(255,255,255,0.5)"));
        this.JunglerIcon = new ImageStyle("0px", "0px", new BorderStyle("1px", "solid", "rgba(255,193,7,0.3)", "4px"), "32px", "32px", "");
        this.ReactionBadgeBorder = new BorderStyle("2px", "solid", "#ffffff", "4px");
        this.SmiteAccentColor = new ColorStyle("#FFC107");
    }
}
