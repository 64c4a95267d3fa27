/*
 * Describes a first-version style for a damage-type composition panel. It has plain properties of
 * the shared v1 style types, and the parameterless constructor sets every default. Three helper
 * classes group related settings: the color for each damage type, the bar appearance and the donut
 * chart. UpdateFileVersion is empty, so older files are loaded without migration.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;


namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame", Category = "Damage", TypeIdentifier = "DamageComposition",
    Format = StyleVariantFormat.Directory)]
[ConfigFileVersion("1.0")]
public class DamageCompositionStyle : IStyleVariant
{
    public GlobalPosition Position { get; set; }
    public LayoutStyle Layout { get; set; }
    public ColorStyle Background { get; set; }
    public TextStyle HeaderText { get; set; }
    public ColorStyle HeaderBackground { get; set; }
    public string HeaderTitle { get; set; }
    public DamageCompositionColors Colors { get; set; }
    public TextStyle PlayerTotalText { get; set; }
    public TextStyle LegendText { get; set; }
    public DamageCompositionBarStyle PlayerBar { get; set; }
    public ImageStyle ChampionIcon { get; set; }
    public BorderStyle Border { get; set; }
    public DamageCompositionDonutStyle DonutChart { get; set; }
    public Version FileVersion { get; set; } = new(1, 0);

    /// <summary>
    /// All defaults are set here rather than in property initializers. The panel is anchored
    /// bottom-right with zero offsets, and the layout border and outer Border share the same 1px
    /// translucent white line.
    /// </summary>
    public DamageCompositionStyle()
    {
        Position = new GlobalPosition(ContentAlign.BottomRight, "0px", "0px");
        Layout = new LayoutStyle("0px", "0px",
            new BorderStyle("1px", "solid", "rgba(255,255,255,0.15)", "0px"),
            "252px", "770px");
        Background = new ColorStyle("rgba(8,8,12,1)");
        HeaderText = new TextStyle("Arial", "900", "13px", "center", "#ffffff");
        HeaderBackground = new ColorStyle("rgba(255,255,255,0.04)");
        HeaderTitle = "Damage Type Composition";
        // Colors and DonutChart come from their own parameterless constructors, so their defaults
        // live in those classes.
        Colors = new DamageCompositionColors();
        PlayerTotalText = new TextStyle("Arial", "700", "11px", "right", "#ffffff");
        LegendText = new TextStyle("Arial", "600", "12px", "left", "#ffffff");
        PlayerBar = new DamageCompositionBarStyle("16px", "rgba(255,255,255,0.1)", "4px");
        ChampionIcon = new ImageStyle("0px", "0px",
            new BorderStyle("1px", "solid", "rgba(255,255,255,0.25)", "50%"),
            "24px", "24px");
        Border = new BorderStyle("1px", "solid", "rgba(255,255,255,0.15)", "0px");
        DonutChart = new DamageCompositionDonutStyle();
    }

    public void UpdateFileVersion(Version previous) { }
}

/// <summary>
/// Holds one color for each damage type (physical, magic and true), each set in the constructor.
/// </summary>
public class DamageCompositionColors
{
    public ColorStyle Physical { get; set; }
    public ColorStyle Magic { get; set; }
    public ColorStyle True { get; set; }

    public DamageCompositionColors()
    {
        Physical = new ColorStyle("#e8903a");
        Magic = new ColorStyle("#3b82f6");
        True = new ColorStyle("#d4d4d8");
    }
}

/// <summary>
/// The constructor parameters share the property names, so each assignment needs "this." to reach
/// the property rather than the parameter.
/// </summary>
public class DamageCompositionBarStyle
{
    public DamageCompositionBarStyle(string Height, ColorStyle BarBackground, string BorderRadius)
    {
        this.Height = Height;
        this.BarBackground = BarBackground;
        this.BorderRadius = BorderRadius;
    }

    public string Height { get; set; }
    public ColorStyle BarBackground { get; set; }
    public string BorderRadius { get; set; }
}

/// <summary>
/// By default the donut takes 60% of the available size and hides percentages, while the V2 style
/// shows them by default.
/// </summary>
public class DamageCompositionDonutStyle
{
    public string Size { get; set; }
    public TextStyle CenterValueText { get; set; }
    public TextStyle CenterLabelText { get; set; }
    public bool ShowPercentages { get; set; }

    public DamageCompositionDonutStyle()
    {
        Size = "60%";
        ShowPercentages = false;
        CenterValueText = new TextStyle("Arial", "700", "16px", "center", "#ffffff");
        CenterLabelText = new TextStyle("Arial", "700", "12px", "center", "#ffffff");
    }
}
