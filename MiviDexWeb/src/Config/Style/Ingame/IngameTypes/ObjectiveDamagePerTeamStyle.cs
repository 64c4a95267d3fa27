/*
 * Holds default styles for an objective damage panel that compares two teams. It covers overall
 * position, size and colors, a header with badge colors, the team damage numbers, a progress bar,
 * and a smite strip with portrait and reaction-time texts. It uses the older non-V2 style types
 * and assigns every default in parameterless constructors rather than property initializers, so
 * each nested section builds its own defaults when the root constructor runs. Unlike the other
 * variants, its StyleVariant attribute sets no MinimumFeature and it carries no StyleEditorV2
 * attribute.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = StyleOutDir.Ingame, TypeIdentifier = "ObjectiveDamagePerTeam", Category = "Objective")]
[ConfigFileVersion("1.0")]
public class ObjectiveDamagePerTeamStyle : IStyleVariant
{
    public GlobalPosition Position { get; set; }
    public LayoutStyle Layout { get; set; }
    public ColorStyle Background { get; set; }
    public BorderStyle Border { get; set; }
    public ObjectiveDpsHeaderStyle Header { get; set; }
    public ObjectiveDpsTeamNumbersStyle TeamNumbers { get; set; }
    public ObjectiveDpsBarStyle ProgressBar { get; set; }
    public ObjectiveDpsSmiteStrip SmiteStrip { get; set; }
    public ColorStyle BlueTeamColor { get; set; }
    public ColorStyle RedTeamColor { get; set; }

    public System.Version FileVersion { get; set; } = new System.Version(1, 0);

    /// <summary>
    /// Every property is assigned here, so a freshly constructed instance has no null sections.
    /// </summary>
    public ObjectiveDamagePerTeamStyle()
    {
        Position = new GlobalPosition(ContentAlign.BottomRight, "268px", "0px");
        // The layout's border repeats the values of Border below as a separate new instance, so
        // editing one leaves the other unchanged.
        Layout = new LayoutStyle("0px", "0px",
            new BorderStyle("1px", "solid", new ColorStyle("rgba(255,255,255,0.10)"), "0px"),
            "270px", "306px");
        Background = new ColorStyle("rgba(0,0,0,1)");
        Border = new BorderStyle("1px", "solid", new ColorStyle("rgba(255,255,255,0.10)"), "0px");
        Header = new ObjectiveDpsHeaderStyle();
        TeamNumbers = new ObjectiveDpsTeamNumbersStyle();
        ProgressBar = new ObjectiveDpsBarStyle();
        SmiteStrip = new ObjectiveDpsSmiteStrip();
        // Team colors sit on the root; none of the sections below has its own blue or red team
        // color.
        BlueTeamColor = new ColorStyle("#3b82f6");
        RedTeamColor = new ColorStyle("#ef4444");
    }

    /// <summary>
    /// Empty: loading a file from an older version changes nothing.
    /// </summary>
    public void UpdateFileVersion(System.Version previous) { }
}

/// <summary>
/// Three text styles plus one color per badge state. The badge text stays white for both the
/// secured and contested states.
/// </summary>
public class ObjectiveDpsHeaderStyle
{
    public TextStyle LabelText { get; set; }
    public TextStyle TitleText { get; set; }
    public TextStyle BadgeText { get; set; }
    public ColorStyle SecuredBadgeColor { get; set; }
    public ColorStyle ContestedBadgeColor { get; set; }

    public ObjectiveDpsHeaderStyle()
    {
        LabelText = new TextStyle("Arial", "700", "9px", "left", new ColorStyle("rgba(255,255,255,0.30)"), null, false);
        TitleText = new TextStyle("Arial", "700", "15px", "left", new ColorStyle("#ffffff"), null, false);
        BadgeText = new TextStyle("Arial", "700", "10px", "right", new ColorStyle("#ffffff"), null, false);
        SecuredBadgeColor = new ColorStyle("#4CAF50");
        ContestedBadgeColor = new ColorStyle("#E84057");
    }
}

public class ObjectiveDpsTeamNumbersStyle
{
    public TextStyle TeamLabelText { get; set; }
    public TextStyle DamageValueText { get; set; }
    public TextStyle VsText { get; set; }

    public ObjectiveDpsTeamNumbersStyle()
    {
        TeamLabelText = new TextStyle("Arial", "700", "9px", "left", new ColorStyle("rgba(255,255,255,0.65)"), null, false);
        // The 30px damage value is the largest text in the panel, more than three times the 9px
        // labels.
        DamageValueText = new TextStyle("Arial", "700", "30px", "left", new ColorStyle("#ffffff"), null, false);
        VsText = new TextStyle("Arial", "700", "13px", "center", new ColorStyle("rgba(255,255,255,0.55)"), null, false);
    }
}

public class ObjectiveDpsBarStyle
{
    public string Height { get; set; }
    public string BorderRadius { get; set; }
    public ColorStyle TrackBackground { get; set; }
    public TextStyle PercentageText { get; set; }

    public ObjectiveDpsBarStyle()
    {
        Height = "12px";
        // A 9999px radius far exceeds half of the 12px height, so CSS draws fully rounded ends on
        // the bar.
        BorderRadius = "9999px";
        TrackBackground = new ColorStyle("rgba(255,255,255,0.05)");
        PercentageText = new TextStyle("Arial", "700", "9px", "left", new ColorStyle("#ffffff"), null, false);
    }
}

/// <summary>
/// Among the strip's text styles, the reaction time is the only one at weight 800, and only it and
/// its label are right aligned.
/// </summary>
public class ObjectiveDpsSmiteStrip
{
    public ColorStyle Background { get; set; }
    public BorderStyle Border { get; set; }
    public ImageStyle PortraitImage { get; set; }
    public TextStyle NameText { get; set; }
    public TextStyle SmiteLabelText { get; set; }
    public TextStyle StatusText { get; set; }
    public TextStyle ReactionTimeText { get; set; }
    public TextStyle ReactionLabelText { get; set; }

    public ObjectiveDpsSmiteStrip()
    {
        Background = new ColorStyle("rgba(255,255,255,0.025)");
        Border = new BorderStyle("1px", "solid", new ColorStyle("rgba(255,255,255,0.07)"), "0px");
        PortraitImage = new ImageStyle("0px", "0px",
            new BorderStyle("0px", "none", new ColorStyle("#000"), "4px"), "42px", "42px");
        NameText = new TextStyle("Arial", "700", "12px", "left", new ColorStyle("rgba(255,255,255,0.80)"), null, false);
        SmiteLabelText = new TextStyle("Arial", "700", "9px", "left", new ColorStyle("rgba(255,255,255,0.22)"), null, false);
        StatusText = new TextStyle("Arial", "700", "9px", "left", new ColorStyle("#ffffff"), null, false);
        ReactionTimeText = new TextStyle("Arial", "800", "21px", "right", new ColorStyle("#ffffff"), null, false);
        ReactionLabelText = new TextStyle("Arial", "700", "9px", "right", new ColorStyle("rgba(255,255,255,0.50)"), null, false);
    }
}
