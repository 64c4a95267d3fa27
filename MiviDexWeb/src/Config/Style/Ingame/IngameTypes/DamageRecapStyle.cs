/*
 * The first-generation damage recap style variant, registered as "DamageRecap" in the Damage
 * category under the "ingame" output directory. Its constructor fills every property. The nested
 * entry constructor builds its own text, icon and bar defaults, so one new DamageRecapStyle yields
 * a complete object graph. Every property has a public setter, so a loaded style can replace any
 * part of it.
 */
using System;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "DamageRecap", Category = "Damage")]
[ConfigFileVersion("1.0")]
public class DamageRecapStyle : IStyleVariant
{
    public GlobalPosition Position { get; set; }

    public LayoutStyle Layout { get; set; }

    public ColorStyle Background { get; set; }

    public ColorStyle AccentColor { get; set; }

    public TextStyle PlayerNameText { get; set; }

    public TextStyle SubtitleText { get; set; }

    public TextStyle TotalDamageText { get; set; }

    public DamageRecapEntryStyle Entry { get; set; }

    public ImageStyle PortraitImage { get; set; }

    public DamageCompositionColors DamageTypeColors { get; set; }

    public bool Paginate { get; set; }

    public float PageDurationInSeconds { get; set; }
    /// <summary>
    /// The body is empty, so a file from an earlier version is left as read. FileVersion defaults
    /// to 1.0, the same value as the ConfigFileVersion attribute.
    /// </summary>
    public void UpdateFileVersion(Version previous){}

    public Version FileVersion { get; set; } = new Version(1,0);

    public DamageRecapStyle()
    {
        Position = new GlobalPosition(ContentAlign.MiddleRight, "267px", "0px");
        Layout = new LayoutStyle("0px", "0px", new BorderStyle("0px", "none", "#000", "6px"), "270px", "306px", "");
        Background = new ColorStyle("rgba(3,7,18,1)");
        AccentColor = new ColorStyle("rgba(232,64,87,0.7)");
        PlayerNameText = new TextStyle("Arial", "700", "14px", "left", "#ffffff");
        SubtitleText = new TextStyle("Arial", "400", "11px", "left", "rgba(255,255,255,0.5)");
        TotalDamageText = new TextStyle("Arial", "700", "18px", "left", "#ffffff");
        Entry = new DamageRecapEntryStyle();
        PortraitImage = new ImageStyle("0px", "0px", new BorderStyle("0px", "none", "#000", "0px"), "56px", "56px", "", ObjectFit.Cover, 1f);
        DamageTypeColors = new DamageCompositionColors();
        Paginate = true;
        PageDurationInSeconds = 7f;
    }
}

public class DamageRecapEntryStyle
{
    public TextStyle NameText { get; set; }

    public TextStyle DamageText { get; set; }

    public ImageStyle Icon { get; set; }

    public DamageRecapDamageBarStyle DamageBar { get; set; }

    public string Gap { get; set; }

    /// <summary>
    /// These defaults match DamageSplitEntryStyle value for value: a dimmed name, right-aligned
    /// damage text, a 28px bordered icon and a 6px bar.
    /// </summary>
    public DamageRecapEntryStyle()
    {
        NameText = new TextStyle("Arial", "600", "12px", "left", "rgba(255,255,255,0.7)");
        DamageText = new TextStyle("Arial", "700", "12px", "right", "#ffffff");
        Icon = new ImageStyle("0px", "0px", new BorderStyle("1px", "solid", "rgba(255,255,255,0.15)", "4px"), "28px", "28px", "", ObjectFit.Cover, 1f);
        DamageBar = new DamageRecapDamageBarStyle("6px", new ColorStyle("rgba(255,255,255,0.08)"), "3px");
        Gap = "4px";
    }
}

public class DamageRecapDamageBarStyle
{
    /// <summary>
    /// There is no parameterless constructor, so every instance must be given a height, a
    /// background and a radius. The entry style passes "6px", a faint white background and "3px".
    /// </summary>
    public DamageRecapDamageBarStyle(string Height, ColorStyle BarBackground, string BorderRadius)
    {
        this.Height = Height;
        this.BarBackground = BarBackground;
        this.BorderRadius = BorderRadius;
    }

    public string Height { get; set; }

    public ColorStyle BarBackground { get; set; }

    public string BorderRadius { get; set; }
}
