/*
 * Version 1.0 style variant for the damage-flow overlay. Its attributes tag it with the identifier
 * "DamageFlow", the Damage category, overlay format and output folder "ingame". The parameterless
 * constructor gives every property a default. DamageFlowNodeStyle groups a node's border and
 * fallback background, and DamageFlowRibbonStyle groups three ribbon opacities as strings.
 * UpdateFileVersion does nothing, since 1.0 is the only version.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(
    OutDir = "ingame",
    TypeIdentifier = "DamageFlow",
    Category = "Damage",
    Format = StyleVariantFormat.OVERLAY
)]
[ConfigFileVersion("1.0")]
public class DamageFlow : IStyleVariant
{
    public GlobalPosition Position { get; set; }
    public LayoutStyle Layout { get; set; }
    public ColorStyle Background { get; set; }
    public BorderStyle Border { get; set; }
    public TextStyle HeaderText { get; set; }
    public TextStyle PlayerNameText { get; set; }
    public TextStyle PlayerDamageText { get; set; }
    public DamageFlowNodeStyle BlueNode { get; set; }
    public DamageFlowNodeStyle RedNode { get; set; }
    public DamageFlowRibbonStyle Ribbon { get; set; }

    public string NodeSize { get; set; }

    public string NodeGap { get; set; }

    public int CycleDurationMs { get; set; }

    public void UpdateFileVersion(Version previous)
    {
        // 1.0 — initial
    }

    public Version FileVersion { get; set; } = new(1, 0);

    public DamageFlow()
    {
        // Anchored to the bottom-right corner with both offsets at 0px.
        Position = new GlobalPosition(ContentAlign.BottomRight, "0px", "0px");
        // Layout holds its own border object with the same values as Border below; changing one
        // leaves the other as it is.
        Layout = new LayoutStyle(
            margin: "0px",
            border: new BorderStyle("1px", "solid", "rgba(200,155,60,0.6)", "4px 4px 0 0"),
            width: "252px",
            height: "770px");
        Background = new ColorStyle("rgba(0,0,0,1)");
        Border = new BorderStyle("1px", "solid", "rgba(200,155,60,0.6)", "4px 4px 0 0");
        HeaderText = new TextStyle("Arial", "700", "9px", "center", "rgba(255,255,255,0.8)");
        PlayerNameText = new TextStyle("Arial", "700", "13px", "left", "rgba(255,255,255,0.5)");
        PlayerDamageText = new TextStyle("Arial", "700", "16px", "left", "rgba(200,155,60,0.85)");
        // The blue and red nodes share border width, style and radius, and differ only in their
        // colors.
        BlueNode = new DamageFlowNodeStyle(
            new BorderStyle("1px", "solid", "rgba(66,133,244,0.45)", "2px"),
            new ColorStyle("rgba(66,133,244,0.12)"));
        RedNode = new DamageFlowNodeStyle(
            new BorderStyle("1px", "solid", "rgba(234,67,53,0.45)", "2px"),
            new ColorStyle("rgba(234,67,53,0.12)"));
        // Arguments in order are source, target and stroke opacity.
        Ribbon = new DamageFlowRibbonStyle("0.7", "0.2", "0.5");
        NodeSize = "32px";
        NodeGap = "12px";
        // 7000 ms, or 7 seconds per cycle.
        CycleDurationMs = 7000;
    }
}

public class DamageFlowNodeStyle
{
    public DamageFlowNodeStyle(BorderStyle border, ColorStyle fallbackBackground)
    {
        Border = border;
        FallbackBackground = fallbackBackground;
    }

    public BorderStyle Border { get; set; }
    public ColorStyle FallbackBackground { get; set; }

    /// <summary>
    /// Chains to the main constructor with a fixed default border and background, so a node style
    /// built without arguments is still fully populated.
    /// </summary>
    public DamageFlowNodeStyle()
        : this(new BorderStyle("1px", "solid", "#444", "2px"), new ColorStyle("#222"))
    {
    }
}

public class DamageFlowRibbonStyle
{
    /// <summary>
    /// The parameters share the property names, so this. is needed to assign the properties rather
    /// than the parameters themselves.
    /// </summary>
    public DamageFlowRibbonStyle(string SourceOpacity, string TargetOpacity, string StrokeOpacity)
    {
        this.SourceOpacity = SourceOpacity;
        this.TargetOpacity = TargetOpacity;
        this.StrokeOpacity = StrokeOpacity;
    }

    public string SourceOpacity { get; set; }
    public string TargetOpacity { get; set; }
    public string StrokeOpacity { get; set; }
}
