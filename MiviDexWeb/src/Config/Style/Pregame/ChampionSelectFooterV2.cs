/*
 * Models the champion select footer as a tree of primary-constructor classes. The footer holds a
 * container, a patch block and two team blocks that share one type. Each team block holds
 * identity, icon, name, score, a bans container and a ban image style. Every class copies its
 * constructor arguments into settable properties and carries a StyleNodeMeta that is written to
 * JSON as "_node".
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Pregame;

public class ChampionSelectFooterStyleV2(
    StyleNodeMeta node,
    ContainerStyleV2 container,
    ChampionSelectTeamFooterStyleV2 blueTeam,
    ChampionSelectPatchStyleV2 patch,
    ChampionSelectTeamFooterStyleV2 redTeam)
{
    /// <summary>
    /// Serialized as "_node" through the property attribute, not as "Node".
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;
    public ContainerStyleV2 Container { get; set; } = container;
    /// <summary>
    /// Blue and red use the same class, so a change to ChampionSelectTeamFooterStyleV2 affects both
    /// sides.
    /// </summary>
    public ChampionSelectTeamFooterStyleV2 BlueTeam { get; set; } = blueTeam;
    public ChampionSelectPatchStyleV2 Patch { get; set; } = patch;
    public ChampionSelectTeamFooterStyleV2 RedTeam { get; set; } = redTeam;
}

public class ChampionSelectPatchStyleV2(
    StyleNodeMeta node,
    ContainerStyleV2 container,
    TextElementStyleV2 label,
    TextElementStyleV2 number)
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;
    public ContainerStyleV2 Container { get; set; } = container;
    public TextElementStyleV2 Label { get; set; } = label;
    public TextElementStyleV2 Number { get; set; } = number;
}

public class ChampionSelectTeamFooterStyleV2(
    StyleNodeMeta node,
    ContainerStyleV2 container,
    ContainerElementStyleV2 identity,
    ImageElementStyleV2 icon,
    TextElementStyleV2 name,
    TextElementStyleV2 score,
    ContainerElementStyleV2 bans,
    ImageElementStyleV2 ban)
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;
    public ContainerStyleV2 Container { get; set; } = container;
    public ContainerElementStyleV2 Identity { get; set; } = identity;
    public ImageElementStyleV2 Icon { get; set; } = icon;
    public TextElementStyleV2 Name { get; set; } = name;
    public TextElementStyleV2 Score { get; set; } = score;
    /// <summary>
    /// Bans is a container style and Ban a single image style, and both are required constructor
    /// arguments.
    /// </summary>
    public ContainerElementStyleV2 Bans { get; set; } = bans;
    public ImageElementStyleV2 Ban { get; set; } = ban;
}
