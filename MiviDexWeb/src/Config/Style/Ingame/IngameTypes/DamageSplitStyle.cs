/*
 * The "DamageSplit" style variant in the Damage category. It has the same properties and
 * constructor pattern as the first-generation damage recap, so a new instance is fully populated.
 * Only a few defaults differ: BottomRight alignment with "306px", layout values "251px" and
 * "270px", a last border value of "0px" instead of "6px", and a different accent colour.
 */
using System;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "DamageSplit", Category = "Damage")]
[ConfigFileVersion("1.0")]
public class DamageSplitStyle : IStyleVariant
{
    public GlobalPosition Position { get; set; }

    public LayoutStyle Layout { get; set; }

    public ColorStyle Background { get; set; }

    public ColorStyle AccentColor { get; set; }

    public TextStyle PlayerNameText { get; set; }

    public TextStyle SubtitleText { get; set; }

    public TextStyle TotalDamageText { get; set; }

    public DamageSplitEntryStyle Entry { get; set; }

    public ImageStyle PortraitImage { get; set; }

    public DamageCompositionColors DamageTypeColors { get; set; }

    public bool Paginate { get; set; }

    public float PageDurationInSeconds { get; set; }
    /// <summary>
    /// The body is empty, so a file from an earlier version is left as read. FileVersion starts at
    /// 1.0, matching the attribute.
    /// </summary>
    public void UpdateFileVersion(Version previous){}

    public Version FileVersion { get; set; } = new Version(1,0);

    public DamageSplitStyle()
    {
        Position = new GlobalPosition(ContentAlign.BottomRight, "306px", "0px");
        Layout = new LayoutStyle("0px", "0px", new BorderStyle("0px", "none", "#000", "0px"), "251px", "270px", "");
        Background = new ColorStyle("rgba(3,7,18,1)");
        AccentColor = new ColorStyle("rgba(200,155,60,0.9)");
        PlayerNameText = new TextStyle("Arial", "700", "14px", "left", "#ffffff");
        SubtitleText = new TextStyle("Arial", "400", "11px", "left", "rgba(255,255,255,0.5)");
        TotalDamageText = new TextStyle("Arial", "700", "18px", "left", "#ffffff");
        Entry = new DamageSplitEntryStyle();
        PortraitImage = new ImageStyle("0px", "0px", new BorderStyle("0px", "none", "#000", "0px"), "56px", "56px", "", ObjectFit.Cover, 1f);
        DamageTypeColors = new DamageCompositionColors();
        Paginate = true;
        PageDurationInSeconds = 7f;
    }
}

public class DamageSplitEntryStyle
{
    public TextStyle NameText { get; set; }

    public TextStyle DamageText { get; set; }

    public ImageStyle Icon { get; set; }

    public DamageSplitBarStyle DamageBar { get; set; }

    public string Gap { get; set; }

    /// <summary>
    /// Same values as DamageRecapEntryStyle. The bar is a DamageSplitBarStyle built from the same
    /// "6px", faint background and "3px" arguments.
    /// </summary>
    public DamageSplitEntryStyle()
    {
        NameText = new TextStyle("Arial", "600", "12px", "left", "rgba(255,255,255,0.7)");
        DamageText = new TextStyle("Arial", "700", "12px", "right", "#ffffff");
        Icon = new ImageStyle("0px", "0px", new BorderStyle("1px", "solid", "rgba(255,255,255,0.15)", "4px"), "28px", "28px", "", ObjectFit.Cover, 1f);
        DamageBar = new DamageSplitBarStyle("6px", new ColorStyle("rgba(255,255,255,0.08)"), "3px");
        Gap = "4px";
    }
}
