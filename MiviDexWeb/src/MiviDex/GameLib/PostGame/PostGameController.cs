using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.Game;
using MiviDex.Common.Database.Model.PostGame;
using MiviDex.Common.Database.Model.Team;
using MiviDex.GameLib.PostGame.Stats;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.GameLib.PostGame;

/// <summary>
/// Reads finished games' post-game records (overview, teams, players) and holds the component on
/// air; every change of that component raises <see cref="ActiveComponentChanged"/>.
/// </summary>
public class PostGameController
{
    /// <summary>The component setting that names the season a season-scoped component shows.</summary>
    public const string SeasonIdSetting = "seasonId";

    private readonly GameDatabase _gameDb;
    private readonly MatchDatabase _matchDb;
    private readonly object _activeLock = new();
    private ActiveComponentChangedEventArgs? _activeComponent;

    public PostGameController(GameDatabase gameDb, MatchDatabase matchDb)
    {
        _gameDb = gameDb;
        _matchDb = matchDb;
    }

    /// <summary>Raised with the new component on every change; a clear raises an empty name.</summary>
    public event EventHandler<ActiveComponentChangedEventArgs>? ActiveComponentChanged;

    /// <summary>Season components (leaderboard, spotlight, season stats) show a season, not a game.</summary>
    public static bool IsSeasonScopedComponent(string componentType)
        => componentType.StartsWith("Season", StringComparison.OrdinalIgnoreCase);

    public ActiveComponentChangedEventArgs? GetActiveComponent()
    {
        lock (_activeLock)
        {
            return _activeComponent;
        }
    }

    public void SetActiveComponent(string componentType, uint? matchId, uint? gameId, Team? teamSide = null,
        byte? playerIndex = null, Dictionary<string, string>? componentSettings = null,
        // team and playerPosition: the companion's names for the side and the player.
        Team? team = null, byte? playerPosition = null)
    {
        var active = new ActiveComponentChangedEventArgs(componentType, matchId, gameId, teamSide ?? team, playerIndex ?? playerPosition)
        {
            ComponentSettings = componentSettings,
        };
        lock (_activeLock)
        {
            _activeComponent = active;
        }
        ActiveComponentChanged?.Invoke(this, active);
    }

    public void SetActiveComponentWithMatch(string componentType, uint matchId, Dictionary<string, string>? componentSettings = null)
        => SetActiveComponent(componentType, matchId, null, componentSettings: componentSettings);

    /// <summary>
    /// Shows a player's component; the player's side is read from the game's post-game record
    /// (from the index when the record lacks the player).
    /// </summary>
    public async Task SetActiveComponentWithPlayerPositionAsync(string componentType, uint gameId, byte playerIndex,
        Dictionary<string, string>? componentSettings = null)
    {
        var game = await _gameDb.GetGameAsync(gameId);
        var infos = await _gameDb.GetPostGameInfosForGameAsync(gameId, PostGameDataType.PostGame);
        var player = infos?.PlayerInfos.FirstOrDefault(p => PostGamePlayerStatsExtensions.ToPlayerIndex(p.TeamSide, p.LaneIndex) == playerIndex);
        var side = player?.TeamSide ?? PostGamePlayerStatsExtensions.ToTeamSide(playerIndex);
        SetActiveComponent(componentType, game?.MatchId, gameId, side, playerIndex, componentSettings);
    }

    public void ClearActiveComponent()
    {
        lock (_activeLock)
        {
            _activeComponent = null;
        }
        ActiveComponentChanged?.Invoke(this, new ActiveComponentChangedEventArgs());
    }

    /// <summary>
    /// The settings with the season filled in: one already named stays, else the season of the
    /// current (or previous) match; null settings stay null when no season is found.
    /// </summary>
    public async Task<Dictionary<string, string>?> ResolveSeasonScopeAsync(Dictionary<string, string>? componentSettings)
    {
        if (componentSettings != null && componentSettings.ContainsKey(SeasonIdSetting))
        {
            return componentSettings;
        }

        var match = await _matchDb.GetCurrentMatchAsync() ?? await _matchDb.GetPreviousMatchAsync();
        if (match?.SeasonId == null)
        {
            return componentSettings;
        }

        var resolved = componentSettings == null ? new Dictionary<string, string>() : new Dictionary<string, string>(componentSettings);
        resolved[SeasonIdSetting] = match.SeasonId.Value.ToString();
        return resolved;
    }

    /// <summary>Null when the game or its post-game record (full or overview) does not exist.</summary>
    public async Task<PostGameOverview?> GetGameOverview(uint gameId)
    {
        var game = await _gameDb.GetGameAsync(gameId);
        if (game == null)
        {
            return null;
        }

        var infos = await _gameDb.GetPostGameInfosForGameAsync(gameId, PostGameDataType.PostGame)
            ?? await _gameDb.GetPostGameInfosForGameAsync(gameId, PostGameDataType.Overview);
        if (infos == null)
        {
            return null;
        }

        return new PostGameOverview
        {
            GameId = game.GameId,
            MatchId = game.MatchId,
            GameNumber = game.GameNumber,
            GameTime = game.GameTime ?? 0,
            WinnerTeamId = game.GameWinnerId,
            Teams = infos.TeamInfos.Select(t => ToTeamOverview(t, game, infos)).ToList(),
        };
    }

    /// <summary>
    /// Each team of the match summed over its complete games, keyed by the team's place in the
    /// match; null when the match does not exist.
    /// </summary>
    public async Task<Dictionary<byte, PostGameTeamOverview>?> GetGameTeamOverviewAsync(uint matchId)
    {
        var match = await _matchDb.GetMatchAsync(matchId);
        if (match == null)
        {
            return null;
        }

        var result = new Dictionary<byte, PostGameTeamOverview>();
        for (int i = 0; i < match.Teams.Count; i++)
        {
            var team = match.Teams[i];
            result[(byte)i] = new PostGameTeamOverview
            {
                TeamId = team.TeamId,
                Name = team.Name,
                Tag = team.Tag,
                IconUri = team.IconUri,
                Wins = match.Games.Count(g => g.IsComplete && g.GameWinnerId == team.TeamId),
            };
        }

        foreach (var game in match.Games.Where(g => g.IsComplete).OrderBy(g => g.GameNumber))
        {
            var infos = await _gameDb.GetPostGameInfosForGameAsync(game.GameId, PostGameDataType.PostGame);
            foreach (var info in infos?.TeamInfos ?? [])
            {
                var overview = result.Values.FirstOrDefault(o => o.TeamId == info.TeamId);
                if (overview == null)
                {
                    continue;
                }
                overview.Side = info.TeamSide;
                overview.Kills += info.Kills;
                overview.Deaths += info.Deaths;
                overview.Assists += info.Assists;
                overview.Gold += info.Gold;
                overview.Towers += info.Towers;
                overview.TurretPlates += info.TurretPlates;
                overview.Grubs += info.Grubs;
                overview.RiftHeralds += info.RiftHeralds;
            }
        }

        return result;
    }

    /// <summary>Null when the game has no post-game record or no player at that index.</summary>
    public async Task<PostGamePlayerStats?> GetPlayerStatsInGameAsync(uint gameId, byte playerIndex)
    {
        var player = await GetPlayerInfoAsync(gameId, playerIndex);
        return player == null ? null : PostGamePlayerStats.From(player);
    }

    /// <summary>Null when the game has no post-game record or no player at that index.</summary>
    public async Task<PostGamePlayerRunesAndItems?> GetPlayerRunesAndItemsInGameAsync(uint gameId, byte playerIndex)
    {
        var player = await GetPlayerInfoAsync(gameId, playerIndex);
        return player == null ? null : PostGamePlayerRunesAndItems.From(player);
    }

    /// <summary>
    /// The players of the game's post-game record by team id; empty when the game has no record.
    /// </summary>
    public async Task<Dictionary<uint, List<PostGamePlayerStats>>> GetPlayersInGameByTeamAsync(uint gameId)
    {
        var infos = await _gameDb.GetPostGameInfosForGameAsync(gameId, PostGameDataType.PostGame);
        var result = new Dictionary<uint, List<PostGamePlayerStats>>();
        foreach (var team in infos?.TeamInfos ?? [])
        {
            result[team.TeamId] = infos!.PlayerInfos.Where(p => p.TeamSide == team.TeamSide)
                .Select(PostGamePlayerStats.From).OrderBy(p => p.PlayerIndex).ToList();
        }
        return result;
    }

    private async Task<PostGamePlayerInfo?> GetPlayerInfoAsync(uint gameId, byte playerIndex)
    {
        var infos = await _gameDb.GetPostGameInfosForGameAsync(gameId, PostGameDataType.PostGame);
        return infos?.PlayerInfos.FirstOrDefault(p => PostGamePlayerStatsExtensions.ToPlayerIndex(p.TeamSide, p.LaneIndex) == playerIndex);
    }

    internal static PostGameTeamOverview ToTeamOverview(PostGameTeamInfo info, GameWithTeams game, PostGameInfos infos)
    {
        TeamWithMembers? team = game.Teams.FirstOrDefault(t => t.TeamId == info.TeamId);
        return new PostGameTeamOverview
        {
            TeamId = info.TeamId,
            Name = team?.Name ?? "",
            Tag = team?.Tag ?? "",
            IconUri = team?.IconUri,
            Side = info.TeamSide,
            Wins = game.GameWinnerId == info.TeamId ? 1 : 0,
            Kills = info.Kills,
            Deaths = info.Deaths,
            Assists = info.Assists,
            Gold = info.Gold,
            Towers = info.Towers,
            TurretPlates = info.TurretPlates,
            Grubs = info.Grubs,
            RiftHeralds = info.RiftHeralds,
            Players = infos.PlayerInfos.Where(p => p.TeamSide == info.TeamSide)
                .Select(PostGamePlayerStats.From).OrderBy(p => p.PlayerIndex).ToList(),
        };
    }
}
