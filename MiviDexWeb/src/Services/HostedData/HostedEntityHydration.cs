using MiviDex.Common.Database.Model.Game;
using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Database.Model.Member;
using MiviDex.Common.Database.Model.PostGame;
using MiviDex.Common.Database.Model.Season;
using MiviDex.Common.Database.Model.Team;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Services.HostedData;

/// <summary>
/// Turns hosted workspace rows into the local database's entities (the reverse of
/// <see cref="HostedPostGameMapping"/> and the importer's commands). Hosted ids are kept as they
/// are; 0 stands for "none" where the local column is nullable.
/// </summary>
internal static class HostedEntityHydration
{
    /// <summary>
    /// Null or unparsable text yields Guid.Empty instead of throwing.
    /// </summary>
    public static Guid ParseGuid(string? text) => Guid.TryParse(text, out var g) ? g : Guid.Empty;

    /// <summary>
    /// Ticks of 0 or less mean no date: 0 gives null.
    /// </summary>
    private static DateTime? FromTicks(long ticks) => ticks > 0 ? new DateTime(ticks) : null;

    /// <summary>
    /// Ids of 0 or less mean no reference; positive ids become uint.
    /// </summary>
    private static uint? NullIfZero(long id) => id > 0 ? (uint)id : null;

    /// <summary>
    /// The icon URI comes from the caller, not from the row.
    /// </summary>
    public static TeamData ToTeamData(HostedTeamDto dto, string? iconUri) => new()
    {
        TeamId = (uint)dto.TeamId,
        Name = dto.Name,
        Tag = dto.Tag,
        Description = dto.Description,
        IconUri = iconUri,
        IsActive = dto.IsActive,
        PrimaryColor = dto.PrimaryColor,
        SecondaryColor = dto.SecondaryColor,
        TertiaryColor = dto.TertiaryColor,
        BackgroundColor = dto.BackgroundColor,
        IsDeleted = dto.IsDeleted,
    };

    /// <summary>
    /// An unparsable PUUID becomes Guid.Empty. An empty display name or stream URL is stored as
    /// null.
    /// </summary>
    public static TeamMember ToTeamMember(HostedMemberDto dto, string? iconUri) => new()
    {
        MemberId = (uint)dto.MemberId,
        TeamId = (uint)dto.TeamId,
        Alias = dto.Alias,
        PUUID = ParseGuid(dto.Puuid),
        IsActive = dto.IsActive,
        Tag = dto.Tag,
        IconUri = iconUri,
        Role = (TeamMemberRole)(int)dto.Role,
        FamilyName = dto.FamilyName,
        GivenName = dto.GivenName,
        DisplayName = string.IsNullOrEmpty(dto.DisplayName) ? null : dto.DisplayName,
        VideoStreamUrl = string.IsNullOrEmpty(dto.VideoStreamUrl) ? null : dto.VideoStreamUrl,
    };

    public static SeasonData ToSeasonData(HostedSeasonDto dto) => new()
    {
        SeasonId = (uint)dto.SeasonId,
        SeasonName = dto.Name,
        IsActive = dto.IsActive,
        StartDate = FromTicks(dto.StartDateTicks),
        EndDate = FromTicks(dto.EndDateTicks),
    };

    public static IEnumerable<TeamInSeason> ToTeamsInSeason(HostedSeasonDto dto) =>
        dto.TeamIds.Distinct().Select(t => new TeamInSeason { SeasonId = (uint)dto.SeasonId, TeamId = (uint)t }).ToList();

    public static TeamSeasonScore ToTeamSeasonScore(HostedTeamSeasonScoreDto dto) => new()
    {
        SeasonId = (uint)dto.SeasonId,
        TeamId = (uint)dto.TeamId,
        Wins = (uint)dto.Wins,
        Losses = (uint)dto.Losses,
    };

    /// <summary>
    /// Season, winner and next-match ids of 0 become null. An unrecognized lifecycle state reads as
    /// Scheduled.
    /// </summary>
    public static MatchData ToMatchData(HostedMatchDto dto) => new()
    {
        MatchId = (uint)dto.MatchId,
        SeasonId = NullIfZero(dto.SeasonId),
        Name = dto.Name,
        Date = FromTicks(dto.DateTicks),
        Type = (BestOfType)dto.BestOf,
        RuleSet = (MatchRuleSet)(int)dto.RuleSet,
        IsActive = dto.IsActive,
        OnStage = dto.OnStage,
        WinnerId = NullIfZero(dto.WinnerId),
        // The hosted Abandoned state has no local counterpart; it is over, so it reads as Completed.
        LifecycleState = dto.LifecycleState switch
        {
            HostedMatchLifecycle.Active => MatchLifecycleState.Current,
            HostedMatchLifecycle.Completed or HostedMatchLifecycle.Abandoned => MatchLifecycleState.Completed,
            _ => MatchLifecycleState.Scheduled,
        },
        NextMatchId = NullIfZero(dto.NextMatchId),
        WinnerNextMatchId = NullIfZero(dto.WinnerNextMatchId),
        LoserNextMatchId = NullIfZero(dto.LoserNextMatchId),
    };

    /// <summary>
    /// Negative stage positions are clamped to 0 before the unsigned cast: -1 becomes 0.
    /// </summary>
    public static IEnumerable<TeamInMatch> ToTeamsInMatch(HostedMatchDto dto) =>
        dto.Teams.Select(t => new TeamInMatch
        {
            MatchId = (uint)dto.MatchId,
            TeamId = (uint)t.TeamId,
            StagePosition = (uint)Math.Max(0, t.StagePosition),
        }).ToList();

    public static GameData ToGameData(HostedGameDto dto) => new()
    {
        GameId = (uint)dto.GameId,
        MatchId = (uint)dto.MatchId,
        GameNumber = dto.GameNumber,
        GameWinnerId = NullIfZero(dto.GameWinnerId),
        IsActive = dto.IsActive,
        IsComplete = dto.IsComplete,
        GameTime = dto.GameTimeSeconds,
        GameDate = FromTicks(dto.GameDateTicks),
        RuleSet = (MatchRuleSet)(int)dto.RuleSet,
        Patch = string.IsNullOrEmpty(dto.Patch) ? null : dto.Patch,
    };

    public static IEnumerable<TeamInGame> ToTeamsInGames(HostedGameDto dto) =>
        dto.Teams.Select(t => new TeamInGame
        {
            GameId = (uint)dto.GameId,
            TeamId = (uint)t.TeamId,
            Position = (uint)Math.Max(0, t.Position),
        }).ToList();

    /// <summary>
    /// An unparsable target becomes null, while an unparsable actor becomes Guid.Empty. Negative
    /// event ticks are clamped to 0, the DateTime minimum.
    /// </summary>
    public static PreGameEvent ToPreGameEvent(HostedDraftEventDto dto) => new()
    {
        PreGameEventId = (ulong)dto.EventId,
        GameId = (uint)dto.GameId,
        TeamId = (uint)dto.TeamId,
        ActorPUUID = ParseGuid(dto.ActorPuuid),
        TargetActorId = Guid.TryParse(dto.TargetActorId, out var target) ? target : null,
        EventType = dto.EventType,
        HeroId = dto.HeroId,
        HeroIdentifier = string.IsNullOrEmpty(dto.HeroIdentifier) ? null : dto.HeroIdentifier,
        EventTime = new DateTime(Math.Max(0, dto.EventTimeTicks)),
    };

    /// <summary>
    /// A summoner spell id of 0 and empty blobs are stored as null. Non-empty blobs are copied into
    /// new arrays.
    /// </summary>
    public static PostGamePlayerInfo ToPlayerInfo(HostedPostGamePlayerDto p, uint gameId, PostGameDataType dataType) => new()
    {
        GameId = gameId,
        DataType = dataType,
        PUUID = ParseGuid(p.Puuid),
        ChampionIdentifier = string.IsNullOrEmpty(p.ChampionIdentifier) ? null : p.ChampionIdentifier,
        TeamSide = (NordeTecIPC.LeagueBroadcast.Snapshot.Team)p.TeamSide,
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
        SummonerSpell1Id = p.SummonerSpell1Id == 0 ? null : p.SummonerSpell1Id,
        SummonerSpell2Id = p.SummonerSpell2Id == 0 ? null : p.SummonerSpell2Id,
        RuneBlob = p.RuneBlob.Count == 0 ? null : p.RuneBlob.ToArray(),
        HistoricBlob = p.HistoricBlob.Count == 0 ? null : p.HistoricBlob.ToArray(),
    };

    public static PostGameTeamInfo ToTeamInfo(HostedPostGameTeamDto t, uint gameId, PostGameDataType dataType) => new()
    {
        GameId = gameId,
        DataType = dataType,
        TeamId = (uint)t.TeamId,
        TeamSide = (NordeTecIPC.LeagueBroadcast.Snapshot.Team)t.TeamSide,
        Towers = (uint)t.Towers,
        TurretPlates = (uint)t.TurretPlates,
        Grubs = (uint)t.Grubs,
        RiftHeralds = (uint)t.RiftHeralds,
        Gold = t.Gold,
        Kills = t.Kills,
        Deaths = t.Deaths,
        Assists = t.Assists,
        HistoricBlob = t.HistoricBlob.Count == 0 ? null : t.HistoricBlob.ToArray(),
    };

    /// <summary>
    /// These blobs are always copied, so an empty one stays an empty array rather than null.
    /// Unparsable killer or victim ids become Guid.Empty.
    /// </summary>
    public static PlayerDeath ToPlayerDeath(HostedPlayerDeathDto d, uint gameId) => new()
    {
        GameId = gameId,
        PositionBlob = d.PositionBlob.ToArray(),
        GameTime = d.GameTime,
        KillerId = ParseGuid(d.KillerId),
        VictimId = ParseGuid(d.VictimId),
        AssisterBlob = d.AssisterBlob.ToArray(),
    };

    /// <summary>
    /// An empty hero identifier is stored as null; an unparsable PUUID becomes Guid.Empty.
    /// </summary>
    public static PickInGame ToPickInGame(HostedPickInGameDto k, uint gameId) => new()
    {
        GameId = gameId,
        PUUID = ParseGuid(k.Puuid),
        EventType = k.EventType,
        HeroIdentifier = string.IsNullOrEmpty(k.HeroIdentifier) ? null : k.HeroIdentifier,
        HeroId = (int)k.HeroId,
        GameWon = k.GameWon,
        LaneIndex = k.LaneIndex,
        Kills = (uint)k.Kills,
        Deaths = (uint)k.Deaths,
        Assists = (uint)k.Assists,
    };
}
