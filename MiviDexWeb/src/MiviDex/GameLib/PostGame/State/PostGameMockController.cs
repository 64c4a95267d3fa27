using System.Buffers.Binary;
using System.Reactive.Subjects;
using MiviDex.Common.Data;
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.Game;
using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Database.Model.PostGame;
using MiviDex.Common.Database.Model.Season;
using MiviDex.Common.Database.Model.Team;
using MiviDex.GameLib.PostGame.Damage;
using MiviDex.GameLib.PostGame.Gold;
using MiviDex.GameLib.PostGame.Stats;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.GameLib.PostGame.State;

/// <summary>
/// The post-game mock mode: while <see cref="Enabled"/> is on, the overlays show a made-up finished
/// game of the current match's teams (two sample teams when there is no match) instead of stored
/// games. The mock game's numbers are drawn once per refresh and never touch the databases.
/// </summary>
public class PostGameMockController
{
    /// <summary>
    /// Read at t * 5 + lane, so the first five go to the Order side and the last five to Chaos, in
    /// lane order.
    /// </summary>
    private static readonly string[] MockChampions =
        ["Aatrox", "LeeSin", "Ahri", "Jinx", "Thresh", "Gnar", "Vi", "Orianna", "Kaisa", "Nautilus"];

    /// <summary>
    /// 32 minutes in seconds, 1920; GoldSeries turns it into 33 points, minutes 0 to 32.
    /// </summary>
    private const float MockGameTime = 32 * 60;

    private readonly MatchDatabase _matchDb;
    private readonly object _lock = new();
    /// <summary>
    /// _match and _infos are replaced together under _lock and read as a pair through Snapshot, so
    /// a reader never mixes one draw's match with another's stats.
    /// </summary>
    private MatchWithGamesAndTeams _match;
    private PostGameInfos _infos;
    private byte _selectedPlayerIndex;

    public PostGameMockController(MatchDatabase matchDb)
    {
        _matchDb = matchDb;
        (_match, _infos) = Build(null);
    }

    public BehaviorSubject<bool> Enabled { get; } = new(false);

    public MatchWithGamesAndTeams MatchData
    {
        get { lock (_lock) return _match; }
    }

    public IEnumerable<MatchWithGamesAndTeams> Matches => [MatchData];

    /// <summary>Draws a new mock game for the current (or previous) match's teams.</summary>
    public async Task RefreshCurrentMatchAsync()
    {
        // Falls back to the previous match; with neither, Build uses the two sample teams.
        var match = await _matchDb.GetCurrentMatchAsync() ?? await _matchDb.GetPreviousMatchAsync();
        // Built outside the lock; only the swap holds it, so readers wait only for the assignment.
        var built = Build(match);
        lock (_lock)
        {
            (_match, _infos) = built;
        }
    }

    public (uint MatchId, uint GameId) GetDefaultMockIds()
    {
        var match = MatchData;
        // Games[0] always exists, because Build makes exactly one game.
        return (match.MatchId, match.Games[0].GameId);
    }

    public void SetSelectedPlayerIndex(byte playerIndex)
    {
        lock (_lock)
        {
            // The index is resolved when stats are read, so it still applies after a refresh draws
            // new players.
            _selectedPlayerIndex = playerIndex;
        }
    }

    public Task<PostGameOverview> GetGameOverview()
    {
        var (match, infos) = Snapshot();
        var game = match.Games[0];
        return Task.FromResult(new PostGameOverview
        {
            GameId = game.GameId,
            MatchId = match.MatchId,
            GameNumber = game.GameNumber,
            GameTime = game.GameTime ?? 0,
            WinnerTeamId = game.GameWinnerId,
            Teams = infos.TeamInfos.Select(t => PostGameController.ToTeamOverview(t, game, infos)).ToList(),
        });
    }

    public async Task<Dictionary<byte, PostGameTeamOverview>> GetGameTeamOverviewAsync()
    {
        var overview = await GetGameOverview();
        var result = new Dictionary<byte, PostGameTeamOverview>();
        // Keys are positions in TeamInfos, 0 for Order and 1 for Chaos. Players is emptied so only
        // team totals go out; the teams come from a fresh overview, so the stored mock is
        // untouched.
        for (int i = 0; i < overview.Teams.Count; i++)
        {
            var team = overview.Teams[i];
            team.Players = new();
            result[(byte)i] = team;
        }
        return result;
    }

    public MatchOverviewData GetMatchOverviewData()
    {
        var (match, infos) = Snapshot();
        var game = match.Games[0];
        var summary = new MatchOverviewGameSummary
        {
            GameId = game.GameId,
            GameNumber = game.GameNumber,
            GameTime = game.GameTime ?? 0,
            GameDate = game.GameDate,
            GameWinnerId = game.GameWinnerId,
            IsComplete = game.IsComplete,
        };
        foreach (var team in infos.TeamInfos)
        {
            summary.TeamSummaries[team.TeamId] = new MatchOverviewTeamSummary
            {
                TeamId = team.TeamId,
                Kills = team.Kills,
                Deaths = team.Deaths,
                Assists = team.Assists,
                Picks = infos.PlayerInfos.Where(p => p.TeamSide == team.TeamSide)
                    .Select(p => new SimpleChampionData { Alias = p.ChampionIdentifier ?? "", Name = p.ChampionIdentifier ?? "" })
                    .ToList(),
            };
        }
        var overview = new MatchOverviewData();
        overview.Games.Add(summary);
        return overview;
    }

    public Task<PostGamePlayerStats> GetPlayerStatsAsync() => Task.FromResult(PostGamePlayerStats.From(SelectedPlayer()));

    public Task<PostGamePlayerRunesAndItems> GetPlayerRuneAndItemInfoAsync()
        => Task.FromResult(PostGamePlayerRunesAndItems.From(SelectedPlayer()));

    public PostGameGoldGraph GetGoldGraph()
    {
        var (match, infos) = Snapshot();
        // First throws without a team of that side; Build always adds one Order and one Chaos
        // team.
        return PostGameGoldGraph.Create(match.Games[0].GameId,
            PostGameGraphPoint.ReadSeries(infos.TeamInfos.First(t => t.TeamSide == Team.Order).HistoricBlob),
            PostGameGraphPoint.ReadSeries(infos.TeamInfos.First(t => t.TeamSide == Team.Chaos).HistoricBlob));
    }

    public Task<PostGameDamageGraph> GetDamageGraph()
    {
        var (match, infos) = Snapshot();
        return Task.FromResult(new PostGameDamageGraph
        {
            GameId = match.Games[0].GameId,
            Players = infos.PlayerInfos.Select(PostGameDamageEntry.From).OrderBy(p => p.PlayerIndex).ToList(),
        });
    }

    /// <summary>The mock game's players as season rows (one game played each).</summary>
    public List<PlayerSeasonStatsRow> GetPlayerSeasonStats()
    {
        var (match, infos) = Snapshot();
        var game = match.Games[0];
        return infos.PlayerInfos.Select(p =>
        {
            var team = infos.TeamInfos.First(t => t.TeamSide == p.TeamSide);
            var won = game.GameWinnerId == team.TeamId;
            return new PlayerSeasonStatsRow
            {
                PUUID = p.PUUID,
                Alias = p.ChampionIdentifier ?? "",
                TeamId = team.TeamId,
                GamesPlayed = 1,
                Wins = won ? 1 : 0,
                Kills = p.Kills,
                Deaths = p.Deaths,
                Assists = p.Assists,
                Kda = (p.Kills + p.Assists) / (float)Math.Max(1, p.Deaths),
                AverageCreepScore = p.CreepScore,
                AverageGold = p.Gold,
            };
        }).ToList();
    }

    private (MatchWithGamesAndTeams, PostGameInfos) Snapshot()
    {
        lock (_lock)
        {
            return (_match, _infos);
        }
    }

    private PostGamePlayerInfo SelectedPlayer()
    {
        lock (_lock)
        {
            var index = _selectedPlayerIndex;
            // An index with no matching player falls back to the first one, the Order side's lane
            // 0.
            return _infos.PlayerInfos.FirstOrDefault(p => PostGamePlayerStatsExtensions.ToPlayerIndex(p.TeamSide, p.LaneIndex) == index)
                ?? _infos.PlayerInfos[0];
        }
    }

    private static (MatchWithGamesAndTeams, PostGameInfos) Build(MatchWithGamesAndTeams? source)
    {
        // Only the first two teams play; with fewer than two, sample teams with ids 1 and 2 stand
        // in.
        var teams = source is { Teams.Count: >= 2 }
            ? source.Teams.Take(2).ToList()
            : [new TeamWithMembers { TeamId = 1, Name = "Blue Team", Tag = "BLU" }, new TeamWithMembers { TeamId = 2, Name = "Red Team", Tag = "RED" }];
        var matchId = source?.MatchId ?? 1;
        var gameId = source?.Games.FirstOrDefault()?.GameId ?? 1;
        // A new Random each build, so every refresh draws a different game.
        var random = new Random();
        var game = new GameWithTeams
        {
            GameId = gameId,
            MatchId = matchId,
            GameNumber = 1,
            GameWinnerId = teams[random.Next(2)].TeamId,
            IsComplete = true,
            GameTime = MockGameTime,
            GameDate = DateTime.UtcNow,
            Teams = teams,
        };
        var match = new MatchWithGamesAndTeams
        {
            MatchId = matchId,
            SeasonId = source?.SeasonId,
            Name = source?.Name ?? "Mock Match",
            Date = source?.Date ?? DateTime.UtcNow,
            Teams = teams,
            Games = [game],
        };

        var infos = new PostGameInfos();
        for (int t = 0; t < 2; t++)
        {
            var side = t == 0 ? Team.Order : Team.Chaos;
            var players = new List<PostGamePlayerInfo>();
            for (int lane = 0; lane < 5; lane++)
            {
                // Upper bounds of Random.Next are exclusive, e.g. physical damage is 2000 to
                // 24999. DamageDealt below is the sum of the three parts.
                float physical = random.Next(2000, 25000), magic = random.Next(1000, 20000), trueDamage = random.Next(0, 3000);
                players.Add(new PostGamePlayerInfo
                {
                    GameId = gameId,
                    PUUID = teams[t].Members.Skip(lane).FirstOrDefault()?.PUUID ?? Guid.NewGuid(),
                    ChampionIdentifier = MockChampions[t * 5 + lane],
                    TeamSide = side,
                    LaneIndex = lane,
                    Kills = random.Next(0, 10),
                    Deaths = random.Next(0, 8),
                    Assists = random.Next(0, 15),
                    CreepScore = lane == 4 ? random.Next(20, 60) : random.Next(150, 320),
                    VisionScore = random.Next(10, 90),
                    Gold = random.Next(7000, 16000),
                    PhysicalDamageDealt = physical,
                    MagicDamageDealt = magic,
                    TrueDamageDealt = trueDamage,
                    DamageDealt = physical + magic + trueDamage,
                    DamageTaken = random.Next(8000, 40000),
                    WardsPlaced = random.Next(5, 40),
                    WardsKilled = random.Next(0, 15),
                    ControlWardsPlaced = random.Next(0, 10),
                    SummonerSpell1Id = 4,
                    SummonerSpell2Id = lane == 1 ? 11 : 14,
                    RuneBlob = IntBlob(8005 + lane, 9111, 9104, 8014),
                });
            }
            infos.PlayerInfos.AddRange(players);
            infos.TeamInfos.Add(new PostGameTeamInfo
            {
                GameId = gameId,
                TeamId = teams[t].TeamId,
                TeamSide = side,
                Towers = (uint)random.Next(2, 11),
                TurretPlates = (uint)random.Next(0, 8),
                Grubs = (uint)random.Next(0, 4),
                RiftHeralds = (uint)random.Next(0, 2),
                Gold = players.Sum(p => p.Gold),
                Kills = players.Sum(p => p.Kills),
                Deaths = players.Sum(p => p.Deaths),
                Assists = players.Sum(p => p.Assists),
                HistoricBlob = GoldSeries(random, players.Sum(p => p.Gold)),
            });
        }

        return (match, infos);
    }

    private static byte[] IntBlob(params int[] values)
    {
        // Four bytes per value, written little-endian on every platform.
        var blob = new byte[values.Length * 4];
        for (int i = 0; i < values.Length; i++)
        {
            BinaryPrimitives.WriteInt32LittleEndian(blob.AsSpan(i * 4), values[i]);
        }
        return blob;
    }

    /// <summary>A team's gold once a minute, rising from the start gold to its end gold.</summary>
    private static byte[] GoldSeries(Random random, float endGold)
    {
        const int minutes = (int)(MockGameTime / 60);
        const float startGold = 2500;
        // Eight bytes per point, the time in seconds and then the gold, both as floats: 33 points
        // make 264 bytes.
        var blob = new byte[(minutes + 1) * 8];
        for (int m = 0; m <= minutes; m++)
        {
            // Noise of -500 to 499 only between the ends, so the series starts at exactly 2500 and
            // ends at the team's gold. With end gold 50000, minute 16 is 2500 + 47500 * 16 / 32 =
            // 26250 plus noise.
            var gold = startGold + (endGold - startGold) * m / minutes + (m is > 0 and < minutes ? random.Next(-500, 500) : 0);
            BinaryPrimitives.WriteSingleLittleEndian(blob.AsSpan(m * 8), m * 60f);
            BinaryPrimitives.WriteSingleLittleEndian(blob.AsSpan(m * 8 + 4), gold);
        }
        return blob;
    }
}
