using System.Linq;
using MiviDex.Common.Database.Model.PostGame;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Services.HostedData;

/// <summary>
/// Static mappers that turn stored post-game records into RPC DTOs; they only copy and convert
/// fields, and keep no state of their own.
/// </summary>
internal static class HostedPostGameMapping
{
    /// <summary>
    /// Null fields get default values instead of passing null through: a null champion identifier
    /// becomes "", a null summoner spell id becomes 0, and a null rune or historic blob becomes an
    /// empty collection. The PUUID is sent as its string form and the team side enum as its int
    /// value.
    /// </summary>
    public static HostedPostGamePlayerDto ToPlayerDto(PostGamePlayerInfo p) => new()
    {
        Puuid = p.PUUID.ToString(),
        ChampionIdentifier = p.ChampionIdentifier ?? "",
        TeamSide = (int)p.TeamSide,
        LaneIndex = p.LaneIndex,
        Kills = p.Kills,
        Deaths = p.Deaths,
        Assists = p.Assists,
        CreepScore = p.CreepScore,
        VisionScore = p.VisionScore,
        Gold = p.Gold,
        DamageDealt = p.DamageDealt,
        PhysicalDamageDealt = p.PhysicalDamageDealt,
        MagicDamageDealt = p.MagicDamageDealt,
        TrueDamageDealt = p.TrueDamageDealt,
        DamageTaken = p.DamageTaken,
        PhysicalDamageTaken = p.PhysicalDamageTaken,
        MagicDamageTaken = p.MagicDamageTaken,
        TrueDamageTaken = p.TrueDamageTaken,
        WardsPlaced = p.WardsPlaced,
        WardsKilled = p.WardsKilled,
        ControlWardsPlaced = p.ControlWardsPlaced,
        DeepWardsPlaced = p.DeepWardsPlaced,
        TurretPlatesTaken = p.TurretPlatesTaken,
        TowersTaken = p.TowersTaken,
        SummonerSpell1Id = p.SummonerSpell1Id ?? 0,
        SummonerSpell2Id = p.SummonerSpell2Id ?? 0,
        RuneBlob = [.. p.RuneBlob ?? []],
        HistoricBlob = [.. p.HistoricBlob ?? []],
    };

    /// <summary>
    /// The team id is not read from the record; the caller supplies it as remappedTeamId. The
    /// objective counts are cast to int, and a null historic blob becomes an empty collection.
    /// </summary>
    public static HostedPostGameTeamDto ToTeamDto(PostGameTeamInfo t, long remappedTeamId) => new()
    {
        TeamId = remappedTeamId,
        TeamSide = (int)t.TeamSide,
        Towers = (int)t.Towers,
        TurretPlates = (int)t.TurretPlates,
        Grubs = (int)t.Grubs,
        RiftHeralds = (int)t.RiftHeralds,
        Gold = t.Gold,
        Kills = t.Kills,
        Deaths = t.Deaths,
        Assists = t.Assists,
        HistoricBlob = [.. t.HistoricBlob ?? []],
    };

    /// <summary>
    /// ToList copies each blob into a new list, and the killer and victim ids are sent as strings.
    /// </summary>
    public static HostedPlayerDeathDto ToDeathDto(PlayerDeath d) => new()
    {
        PositionBlob = d.PositionBlob.ToList(),
        GameTime = d.GameTime,
        KillerId = d.KillerId.ToString(),
        VictimId = d.VictimId.ToString(),
        AssisterBlob = d.AssisterBlob.ToList(),
    };

    /// <summary>
    /// A null hero identifier becomes "", and the kill, death and assist counts are cast to int.
    /// </summary>
    public static HostedPickInGameDto ToPickDto(PickInGame k) => new()
    {
        Puuid = k.PUUID.ToString(),
        EventType = k.EventType,
        HeroIdentifier = k.HeroIdentifier ?? "",
        HeroId = k.HeroId,
        GameWon = k.GameWon,
        LaneIndex = k.LaneIndex,
        Kills = (int)k.Kills,
        Deaths = (int)k.Deaths,
        Assists = (int)k.Assists,
    };
}
