/*
 * Defines the second-version damage composition style used by the V2 editor. Shared parts come
 * from DamageBreakdownDefaultsV2, and CreateTeam builds two mirrored team blocks that differ in
 * accent, alignment, order and node path. Node ids follow the prefix "damageComposition.<...>",
 * and each node's metadata is serialized under "_node". Team and player styles live in two small
 * classes whose primary-constructor parameters simply seed settable properties.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(
    OutDir = "ingame",
    Category = "Damage",
    TypeIdentifier = "DamageCompositionV2",
    Format = StyleVariantFormat.Directory)]
[StyleEditorV2("Damage Composition", ["DamageComposition"])]
[ConfigFileVersion("1.0")]
public class DamageCompositionV2 : IStyleVariant
{
    /// <summary>
    /// CSS var() with a fallback: the value of --lb-side-blue is used when it is defined, and
    /// otherwise --lb-overlay-team-blue. RedAccent follows the same pattern for the red side.
    /// </summary>
    private const string BlueAccent = "var(--lb-side-blue, var(--lb-overlay-team-blue))";
    private const string RedAccent = "var(--lb-side-red, var(--lb-overlay-team-red))";

    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("damageComposition", "Damage Composition", "container");
    public ContainerStyleV2 Container { get; set; } = DamageBreakdownDefaultsV2.Root();
    public TextElementStyleV2 Title { get; set; } = DamageBreakdownDefaultsV2.Title();
    public ContainerElementStyleV2 Content { get; set; } = DamageBreakdownDefaultsV2.Content();
    /// <summary>
    /// The blue team is left-aligned with order 0, and the red team is right-aligned with order 2.
    /// </summary>
    public DamageCompositionTeamStyleV2 BlueTeam { get; set; } = CreateTeam("blue", "Blue Team", BlueAccent, "left", 0);
    public ContainerElementStyleV2 Legend { get; set; } = DamageBreakdownDefaultsV2.Legend();
    public TextElementStyleV2 LegendText { get; set; } = DamageBreakdownDefaultsV2.Text("damageComposition.legend.text", "Legend Text", "var(--lb-overlay-text-secondary)", "700", "0.75rem", "left");
    public DamageCompositionTeamStyleV2 RedTeam { get; set; } = CreateTeam("red", "Red Team", RedAccent, "right", 2);
    /// <summary>
    /// A single bar style with id "damageComposition.player.bar" and "0.5rem" is shared by both
    /// teams rather than held per team.
    /// </summary>
    public DamageBreakdownBarStyleV2 DamageBar { get; set; } = DamageBreakdownDefaultsV2.CompositionBar("damageComposition.player.bar", "Damage Composition Bars", "0.5rem");
    /// <summary>
    /// Percentages are shown by default.
    /// </summary>
    public bool ShowPercentages { get; set; } = true;
    public string CustomCss { get; set; }
    public Version FileVersion { get; set; } = new(1, 0);

    public void UpdateFileVersion(Version previous) { }

    /// <summary>
    /// For "left" the border widths are "0 0 0 2px", which in CSS order gives a 2px accent line on
    /// the left edge. Any other alignment gets "0 2px 0 0", a line on the right. The team total,
    /// player list and player template all reuse the same path prefix, accent and alignment, so for
    /// example the blue total becomes "damageComposition.blue.total".
    /// </summary>
    private static DamageCompositionTeamStyleV2 CreateTeam(string id, string label, string accent, string alignment, int order)
    {
        var path = $"damageComposition.{id}";
        var barSide = alignment == "left" ? "0 0 0 2px" : "0 2px 0 0";
        return new DamageCompositionTeamStyleV2(
            StyleElementDefaultsV2.Node(path, label, "container", order),
            StyleElementDefaultsV2.Container(layout: new LayoutStyleV2("flex", "column", gap: "2px", padding: "0.5rem 0.55rem 0.55rem"), sizing: new SizingStyleV2("100%", "", "", "100%"), color: new ColorStyleV2("var(--lb-overlay-surface-base)"), border: new BorderStyleV2(new ColorStyleV2(accent), barSide, "solid", "0px")),
            DamageBreakdownDefaultsV2.TeamTotal($"{path}.total", $"{label} Total", accent, alignment),
            DamageBreakdownDefaultsV2.Players($"{path}.players", $"{label} Players"),
            DamageBreakdownDefaultsV2.Player(path, accent, alignment));
    }
}

/// <summary>
/// Each primary-constructor parameter only sets the initial value of a settable property, so the
/// serializer and editor can replace any part later.
/// </summary>
public class DamageCompositionTeamStyleV2(
    StyleNodeMeta node,
    ContainerStyleV2 container,
    TextElementStyleV2 total,
    ContainerElementStyleV2 players,
    DamageBreakdownPlayerStyleV2 player)
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;
    public ContainerStyleV2 Container { get; set; } = container;
    public TextElementStyleV2 Total { get; set; } = total;
    public ContainerElementStyleV2 Players { get; set; } = players;
    public DamageBreakdownPlayerStyleV2 Player { get; set; } = player;
}

/// <summary>
/// Groups one player's container, portrait, name text and total text, and follows the same pattern
/// as the team style, including "_node" for its metadata.
/// </summary>
public class DamageBreakdownPlayerStyleV2(
    StyleNodeMeta node,
    ContainerStyleV2 container,
    ImageElementStyleV2 portrait,
    TextElementStyleV2 name,
    TextElementStyleV2 total)
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;
    public ContainerStyleV2 Container { get; set; } = container;
    public ImageElementStyleV2 Portrait { get; set; } = portrait;
    public TextElementStyleV2 Name { get; set; } = name;
    public TextElementStyleV2 Total { get; set; } = total;
}
