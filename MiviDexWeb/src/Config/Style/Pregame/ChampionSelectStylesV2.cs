/*
 * Holds the section types that ChampionSelectEUV2 fills in: coaches, timer, draft row, picks per
 * side and the player card. Each class takes every part through its primary constructor and copies
 * it into a settable property. Node metadata is serialized under the _node key. The nesting of
 * these objects is the nesting of the style tree: the draft holds two picks, and each picks holds
 * one player card.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Pregame;

/// <summary>
/// Holds one text element for each side's coach, placed inside a shared row container.
/// </summary>
public class ChampionSelectCoachesStyleV2(
        StyleNodeMeta node,
        ContainerStyleV2 container,
        TextElementStyleV2 blue,
        TextElementStyleV2 red
    )
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;

    public ContainerStyleV2 Container { get; set; } = container;

    public TextElementStyleV2 Blue { get; set; } = blue;

    public TextElementStyleV2 Red { get; set; } = red;
}

/// <summary>
/// Fill is the inner progress box; Container is the strip behind it.
/// </summary>
public class ChampionSelectTimerStyleV2(
        StyleNodeMeta node,
        ContainerStyleV2 container,
        ContainerElementStyleV2 fill
    )
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;

    public ContainerStyleV2 Container { get; set; } = container;

    public ContainerElementStyleV2 Fill { get; set; } = fill;
}

/// <summary>
/// The properties run blue, icon, red, the same order as the three grid columns in CreateDraft.
/// </summary>
public class ChampionSelectDraftStyleV2(
        StyleNodeMeta node,
        ContainerStyleV2 container,
        ChampionSelectPicksStyleV2 blueTeam,
        ImageElementStyleV2 tournamentIcon,
        ChampionSelectPicksStyleV2 redTeam
    )
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;

    public ContainerStyleV2 Container { get; set; } = container;

    public ChampionSelectPicksStyleV2 BlueTeam { get; set; } = blueTeam;

    public ImageElementStyleV2 TournamentIcon { get; set; } = tournamentIcon;

    public ChampionSelectPicksStyleV2 RedTeam { get; set; } = redTeam;
}

/// <summary>
/// Holds one Player style, which describes every card on that side.
/// </summary>
public class ChampionSelectPicksStyleV2(
        StyleNodeMeta node,
        ContainerStyleV2 container,
        ChampionSelectPlayerStyleV2 player
    )
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;

    public ContainerStyleV2 Container { get; set; } = container;

    public ChampionSelectPlayerStyleV2 Player { get; set; } = player;
}

/// <summary>
/// Groups the card container with its portrait, name, champion name, statistics box and statistics
/// text.
/// </summary>
public class ChampionSelectPlayerStyleV2(
        StyleNodeMeta node,
        ContainerStyleV2 container,
        ImageElementStyleV2 portrait,
        TextElementStyleV2 name,
        TextElementStyleV2 champion,
        ContainerElementStyleV2 statistics,
        TextElementStyleV2 statisticsText
    )
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;

    public ContainerStyleV2 Container { get; set; } = container;

    public ImageElementStyleV2 Portrait { get; set; } = portrait;

    public TextElementStyleV2 Name { get; set; } = name;

    public TextElementStyleV2 Champion { get; set; } = champion;

    public ContainerElementStyleV2 Statistics { get; set; } = statistics;

    public TextElementStyleV2 StatisticsText { get; set; } = statisticsText;
}
