/*
 * The second-generation damage recap style, registered as "DamageRecapV2" and shown in the V2
 * editor as "Damage Recap", with "DamageRecap" passed alongside. It describes a victim header, a
 * damage-type stripe, a list of damage-source cards and a page indicator, each a node whose dotted
 * id begins with "damageRecap". Most nodes come from three static helpers, Element, Text and
 * Image. The entry style and the damage flow player style call the same helpers, so changing a
 * helper changes defaults in all of them.
 */
using System;
using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "DamageRecapV2", Category = "Damage")]
[StyleEditorV2("Damage Recap", new[] { "DamageRecap" })]
[ConfigFileVersion("1.0")]
public class DamageRecapV2 : IStyleVariant
{
    [JsonPropertyName("_node")] public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node(
        nodeId: "damageRecap",
        label: "Damage Recap",
        type: "container");

    // Positioned absolutely at the top, 16.75rem from the right. The bottom-biased shadow and the
    // translucent border are the only decoration on the outer box.
    public ContainerStyleV2 Container { get; set; } = StyleElementDefaultsV2.Container(
        new LayoutStyleV2(
            Display: "flex",
            Direction: "column"),
        new SizingStyleV2("22rem", "", "", "34rem"),
        new PositionTransformStyleV2(
            Position: "absolute",
            Top: "0px",
            Right: "16.75rem"),
        new ColorStyleV2("#07101AF2"),
        new BorderStyleV2(new ColorStyleV2("#FFFFFF26"), "1px", "solid", "0px"),
        new ShadowStyleV2(true, new ColorStyleV2("#00000080"), "0px", "12px", "32px", "0px", false));
    // A grid with a 4.5rem portrait track and a 1fr details track. The id ends in "header", so
    // Element also gives it a 1px bottom border and a height of 5.5rem.
    public ContainerElementStyleV2 Header { get; set; } = Element(
        "damageRecap.header", "Victim Summary", "grid", "4.5rem 1fr", "0.85rem", "0.85rem", "5.5rem");
    // The 4rem portrait fits inside the header's 4.5rem first track.
    public ImageElementStyleV2 VictimPortrait { get; set; } = Image("damageRecap.victimPortrait", "Victim Portrait", "4rem", "4rem");
    public ContainerElementStyleV2 VictimDetails { get; set; } = Element(
        "damageRecap.victimDetails", "Victim Details", "flex", null, "0.3rem", "0px", "100%", "column");
    public TextStyleV2 Title { get; set; } = Text("damageRecap.title", "Title", "#E84057", "800", "0.65rem");
    public TextStyleV2 VictimName { get; set; } = Text("damageRecap.victimName", "Victim Name", "#FFFFFF", "800", "1rem");
    public TextStyleV2 TotalDamage { get; set; } = Text("damageRecap.totalDamage", "Total Damage", "#B6C1D1", "700", "0.72rem");
    // The direction is omitted, so Element falls back to "row". A height of 0.3rem makes this a
    // thin strip.
    public ContainerElementStyleV2 DamageStripe { get; set; } = Element(
        "damageRecap.damageStripe", "Damage Type Summary", "flex", null, "0px", "0px", "100%", null, "0.3rem");
    public DamagePaletteV2 DamageColors { get; set; } = new();
    public ContainerElementStyleV2 Entries { get; set; } = Element(
        "damageRecap.entries", "Damage Sources", "flex", null, "0px", "0px", "100%", "column");
    public DamageRecapEntryStyleV2 Entry { get; set; } = new();
    public ContainerElementStyleV2 Pagination { get; set; } = Element(
        "damageRecap.pagination", "Page Indicator", "flex", null, "0.35rem", "0.5rem", "100%");
    public bool Paginate { get; set; } = true;
    public float PageDurationInSeconds { get; set; } = 7f;
    public int EntriesPerPage { get; set; } = 4;
    public void UpdateFileVersion(Version previous) { }
    public Version FileVersion { get; set; } = new Version(1, 0);
    public string CustomCss { get; set; }

    // Wraps a node and a container into one element. A null direction becomes "row", null columns
    // become an empty grid template and a null height becomes "auto". alignItems is always
    // "center". The id's ending picks two extras: "pagination" centres the content, "header" adds
    // a 1px bottom border, and any other id gets an empty border. Example:
    // "damageRecap.pagination" gets justifyContent "center", flexDirection "row" and height
    // "auto". The id must not be null, because EndsWith is called on it.
    internal static ContainerElementStyleV2 Element(
        string id,
        string label,
        string display,
        string columns,
        string gap,
        string padding,
        string width,
        string direction = null,
        string height = null)
    {
        return StyleElementDefaultsV2.ContainerElement(
            StyleElementDefaultsV2.Node(id, label, "container"),
            StyleElementDefaultsV2.Container(
                new LayoutStyleV2(
                    display: display,
                    flexDirection: direction ?? "row",
                    gridTemplateColumns: columns ?? "",
                    gap: gap,
                    alignItems: "center",
                    justifyContent: id.EndsWith("pagination") ? "center" : "",
                    padding: padding),
                new SizingStyleV2(width, "", "", height ?? "auto"),
                Border: id.EndsWith("header")
                    ? new BorderStyleV2(new ColorStyleV2("#FFFFFF1F"), "0 0 1px 0", "solid", "0px")
                    : new BorderStyleV2(new ColorStyleV2(), "", "", ""))
        );
    }

    // Each text built here uses the global font variable, left alignment and "1.1" as its last
    // value, so only the id, label, colour, weight and size vary between callers.
    internal static TextStyleV2 Text(string id, string label, string color, string weight, string size)
    {
        return StyleElementDefaultsV2.Text(
            StyleElementDefaultsV2.Node(id, label, "text"),
            new ColorStyleV2(color),
            "var(--lb-global-font)",
            weight,
            size,
            "left",
            "1.1");
    }

    // Builds two nodes from one id. The container keeps the id, and the image appends ".image" and
    // " Image": "damageRecap.victimPortrait" yields "damageRecap.victimPortrait.image", labelled
    // "Victim Portrait Image". Both get the same width and height, and the container always has a
    // 2px solid #E84057 border.
    internal static ImageElementStyleV2 Image(string id, string label, string width, string height)
    {
        return StyleElementDefaultsV2.ImageElement(
            StyleElementDefaultsV2.Node(id, label, "container"),
            StyleElementDefaultsV2.Image(
                StyleElementDefaultsV2.Node(id + ".image", label + " Image", "image"),
                new SizingStyleV2(width, Height: height),
                "cover",
                "center"),
            StyleElementDefaultsV2.Container(
                null,
                new SizingStyleV2(width, Height: height),
                Border: new BorderStyleV2(new ColorStyleV2("#E84057"), "2px", "solid", "0px")));
    }
}

public class DamageRecapEntryStyleV2
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("damageRecap.entry", "Damage Source Card", "container");
    /// <summary>
    /// Three grid tracks. The 2.35rem source icon fits the 2.75rem first track, and the bottom-only
    /// border separates stacked cards.
    /// </summary>
    public ContainerStyleV2 Container { get; set; } = StyleElementDefaultsV2.Container(
        new LayoutStyleV2(
            Display: "grid",
            ColumnsTracks: "2.75rem 1fr auto",
            ContainerGap: "0.65rem",
            AlignItems: "center",
            Padding: "0.65rem 0.8rem"),
        new SizingStyleV2("100%", "", "", "auto"),
        Background: new ColorStyleV2("#FFFFFF08"),
        Border: new BorderStyleV2(new ColorStyleV2("#FFFFFF14"), "0 0 1px 0", "solid", "0px"));
    public ImageElementStyleV2 SourceIcon { get; set; } = DamageRecapV2.Image("damageRecap.entry.sourceIcon", "Source Icon", "2.35rem", "2.35rem");
    public ContainerElementStyleV2 Details { get; set; } = DamageRecapV2.Element(
        "damageRecap.entry.details", "Source Details", "flex", null, "0.35rem", "0px", "100%", "column");
    public TextStyleV2 SourceName { get; set; } = DamageRecapV2.Text("damageRecap.entry.sourceName", "Source Name", "#FFFFFF", "700", "0.7rem");
    /// <summary>
    /// Direction and columns are null, so Element turns them into "row" and "". The explicit
    /// 0.35rem height keeps the bar thin.
    /// </summary>
    public ContainerElementStyleV2 DamageBar { get; set; } = DamageRecapV2.Element(
        "damageRecap.entry.damageBar", "Damage Bar", "flex", null, "0px", "0px", "100%", null, "0.35rem");
    public TextStyleV2 DamageValue { get; set; } = DamageRecapV2.Text("damageRecap.entry.damageValue", "Damage Value", "#FFFFFF", "800", "0.78rem");
    public ContainerElementStyleV2 Spells { get; set; } = DamageRecapV2.Element(
        "damageRecap.entry.spells", "Spell Breakdown", "flex", null, "0.3rem", "0px", "100%");
    /// <summary>
    /// A bare image rather than an image element, so unlike SourceIcon it has no wrapping container
    /// and no border.
    /// </summary>
    public ImageStyleV2 SpellIcon { get; set; } = StyleElementDefaultsV2.Image(
        StyleElementDefaultsV2.Node("damageRecap.entry.spellIcon", "Spell Icon", "image"),
        new SizingStyleV2("1.3rem", Height: "1.3rem"),
        "cover",
        "center");
    public TextStyleV2 SpellDamage { get; set; } = DamageRecapV2.Text("damageRecap.entry.spellDamage", "Spell Damage", "#FFFFFF", "700", "0.62rem");
}

/// <summary>
/// One colour per damage type, grouped under the "damageRecap.damageColors" node and serialized
/// with it under "_node".
/// </summary>
public class DamagePaletteV2
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("damageRecap.damageColors", "Damage Type Colors", "container");
    public ColorStyleV2 Physical { get; set; } = new("#D99054");
    public ColorStyleV2 Magic { get; set; } = new("#5B8DEF");
    public ColorStyleV2 True { get; set; } = new("#F3F4F6");
}
