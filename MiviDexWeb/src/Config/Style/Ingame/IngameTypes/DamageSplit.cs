/*
 * Defines the default, editable style of a damage split panel. It has a source header with a
 * portrait, name, total and overall composition bar, then per-target cards with their own
 * portrait, damage, bar and spell contributions. DamageSplitV2 is the root, and its property
 * initializers build every part through the StyleElementDefaultsV2 and DamageBreakdownDefaultsV2
 * helpers. Node ids such as "damageSplit.target.spellIcon.image" follow the nesting of the
 * properties.
 */
using System;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

/// <summary>
/// Plain holder for a bar's height, background and corner radius; each property is initialised from
/// the constructor parameter of the same name and stays settable afterwards.
/// </summary>
public class DamageSplitBarStyle(string Height, ColorStyle BarBackground, string BorderRadius)
{
    public string Height { get; set; } = Height;
    public ColorStyle BarBackground { get; set; } = BarBackground;
    public string BorderRadius { get; set; } = BorderRadius;
}

[StyleVariant(OutDir = "ingame", TypeIdentifier = "DamageSplitV2", Category = "Damage", Format = StyleVariantFormat.Json)]
[StyleEditorV2("Damage Split", new[] { "DamageSplit" })]
[ConfigFileVersion("1.0")]
public class DamageSplitV2 : IStyleVariant
{
    // Serialized under the JSON key "_node" instead of "Node", so changing this value changes the
    // stored format.
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("damageSplit", "Damage Split", "container");

    public ContainerStyleV2 Container { get; set; } = DamageBreakdownDefaultsV2.Root("19rem", "16rem", "0px", null, "0px", null);
    // "3rem 1fr" is a grid track list: a fixed 3rem first column, with the second column taking
    // the remaining width.
    public ContainerElementStyleV2 Header { get; set; } = DamageBreakdownDefaultsV2.Box("damageSplit.header", "Source Summary", "grid", "3rem 1fr", "0.65rem", "row");
    // The image uses 2.7rem for both its first and last sizing values, and its frame gets a 1px
    // solid border in #C89B3C, the same colour as the total damage text.
    public ImageElementStyleV2 SourcePortrait { get; set; } = StyleElementDefaultsV2.ImageElement(
        StyleElementDefaultsV2.Node("damageSplit.sourcePortrait", "Source Portrait", "container"),
        StyleElementDefaultsV2.Image(StyleElementDefaultsV2.Node("damageSplit.sourcePortrait.image", "Source Image", "image"), new SizingStyleV2("2.7rem", "", "", "2.7rem")),
        StyleElementDefaultsV2.Container(null, null, null, null, new BorderStyleV2(new ColorStyleV2("#C89B3C"), "1px", "solid", "50%")));
    public ContainerElementStyleV2 SourceDetails { get; set; } = DamageBreakdownDefaultsV2.Box("damageSplit.sourceDetails", "Source Details", "flex", "", "0.25rem", "column");
    public TextElementStyleV2 SourceName { get; set; } = DamageBreakdownDefaultsV2.Text("damageSplit.sourceName", "Source Name", "#FFFFFF", "800", "0.8rem", "left");
    public TextElementStyleV2 TotalDamage { get; set; } = DamageBreakdownDefaultsV2.Text("damageSplit.totalDamage", "Total Damage", "#C89B3C", "800", "1rem", "left");
    public DamageBreakdownBarStyleV2 OverallBar { get; set; } = DamageBreakdownDefaultsV2.Bar("damageSplit.overallBar", "Overall Damage Composition", "0.3rem");
    public ContainerElementStyleV2 Targets { get; set; } = DamageBreakdownDefaultsV2.Box("damageSplit.targets", "Damage Targets", "flex", "", "0.4rem", "column");
    public DamageSplitTargetStyleV2 Target { get; set; } = CreateTarget();

    // Default paging is on, with three targets per page and 7 seconds per page; these setters
    // accept any value, including zero or negative numbers.
    public bool Paginate { get; set; } = true;
    public int PageSize { get; set; } = 3;
    public float PageDurationInSeconds { get; set; } = 7f;

    // Starts at 1.0, matching the ConfigFileVersion attribute above.
    public Version FileVersion { get; set; } = new(1, 0);

    // Has no initializer, so it stays null until set.
    public string? CustomCss { get; set; }

    // Has nothing to migrate yet: every previous version leaves the object as it is.
    public void UpdateFileVersion(Version previous)
    {
    }

    // Arguments are positional and must follow the DamageSplitTargetStyleV2 constructor order:
    // node, container, portrait, name, damage, bar, spells, spell icon, spell damage. The card
    // grid declares three columns ("2rem 1fr auto") and two auto rows. Its background #FFFFFF08 is
    // white with alpha byte 0x08, about 3% opacity.
    private static DamageSplitTargetStyleV2 CreateTarget() => new(
        StyleElementDefaultsV2.Node("damageSplit.target", "Target Card", "container"),
        StyleElementDefaultsV2.Container(new LayoutStyleV2("grid", null, "2rem 1fr auto", "auto auto", "0.25rem 0.5rem", null, null, null, "center", "0.4rem"), null, null, new ColorStyleV2("#FFFFFF08"), new BorderStyleV2(new ColorStyleV2("#FFFFFF14"), "1px", "solid", "0.15rem")),
        StyleElementDefaultsV2.ImageElement(StyleElementDefaultsV2.Node("damageSplit.target.portrait", "Target Portrait", "container"), StyleElementDefaultsV2.Image(StyleElementDefaultsV2.Node("damageSplit.target.portrait.image", "Target Image", "image"), new SizingStyleV2("1.8rem", "", "", "1.8rem"))),
        DamageBreakdownDefaultsV2.Text("damageSplit.target.name", "Target Name", "#FFFFFF", "700", "0.65rem", "left"),
        DamageBreakdownDefaultsV2.Text("damageSplit.target.damage", "Target Damage", "#FFFFFF", "800", "0.68rem", "right"),
        DamageBreakdownDefaultsV2.Bar("damageSplit.target.bar", "Target Damage Composition", "0.32rem"),
        DamageBreakdownDefaultsV2.Box("damageSplit.target.spells", "Spell Contributions", "flex", "", "0.3rem", "row"),
        StyleElementDefaultsV2.ImageElement(StyleElementDefaultsV2.Node("damageSplit.target.spellIcon", "Spell Icon", "container"), StyleElementDefaultsV2.Image(StyleElementDefaultsV2.Node("damageSplit.target.spellIcon.image", "Spell Image", "image"), new SizingStyleV2("1rem", "", "", "1rem"))),
        DamageBreakdownDefaultsV2.Text("damageSplit.target.spellDamage", "Spell Damage", "#D7E0EC", "700", "0.55rem", "left"));
}

/// <summary>
/// Style of one target card, with nine settable parts, each initialised from the constructor
/// parameter in the same position; DamageSplitV2.CreateTarget supplies the defaults.
/// </summary>
public class DamageSplitTargetStyleV2(
    StyleNodeMeta node,
    ContainerStyleV2 container,
    ImageElementStyleV2 portrait,
    TextElementStyleV2 name,
    TextElementStyleV2 damage,
    DamageBreakdownBarStyleV2 bar,
    ContainerElementStyleV2 spells,
    ImageElementStyleV2 spellIcon,
    TextElementStyleV2 spellDamage)
{
    /// <summary>
    /// Serialized as "_node", like the root's node metadata.
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;
    public ContainerStyleV2 Container { get; set; } = container;
    public ImageElementStyleV2 Portrait { get; set; } = portrait;
    public TextElementStyleV2 Name { get; set; } = name;
    public TextElementStyleV2 Damage { get; set; } = damage;
    public DamageBreakdownBarStyleV2 Bar { get; set; } = bar;
    public ContainerElementStyleV2 Spells { get; set; } = spells;
    public ImageElementStyleV2 SpellIcon { get; set; } = spellIcon;
    public TextElementStyleV2 SpellDamage { get; set; } = spellDamage;
}
