using MiviDex.Common.Data;
using MiviDex.Common.Database.Model.Game;
using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Database.Model.PostGame;
using MiviDex.Rpc.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace MiviDex.Common.Database;

/// <summary>
/// The games of the series: which one runs (at most one is active), their teams by side, their
/// results. A finished game with a winner is complete.
/// </summary>
public class GameDatabase
{
    private readonly DatabaseController _db;
    private readonly ILogger<GameDatabase> _logger;
    private readonly IHostedManualGateway? _hosted;

    public GameDatabase(DatabaseController db, ILogger<GameDatabase> logger, IHostedManualGateway? hosted = null)
    {
        _db = db;
        _logger = logger;
        _hosted = hosted;
    }

    /// <summary>
    /// While a hosted workspace is focused, writes go to it (and come back through its cache)
    /// instead of the local database.
    /// </summary>
    private bool IsHosted => _hosted?.IsHostedManualWriteActive == true;

    /// <summary>Raised with the game that became current, or null when none is.</summary>
    public event EventHandler<GameWithTeams?>? CurrentGameChanged;
    public event EventHandler<GameWithTeams>? GameAdded;
    public event EventHandler<GameWithTeams>? GameUpdated;
    public event EventHandler<GameWithTeams>? GameDeleted;
    public event EventHandler<GameWithTeams>? GameFinished;
    public event EventHandler<GameWithTeams>? TeamSidesSwapped;
    /// <summary>Raised with the game id when a record of its statistics was stored.</summary>
    public event EventHandler<uint>? PostGameStatsUpdated;

    /// <summary>Reports the games a change of their series added and removed.</summary>
    internal void RaiseGameChanges(IEnumerable<GameWithTeams> added, IEnumerable<GameWithTeams> removed)
    {
        foreach (var game in added)
            GameAdded?.Invoke(this, game);
        foreach (var game in removed)
            GameDeleted?.Invoke(this, game);
    }

    internal static async Task<GameWithTeams?> LoadGameAsync(MainDbContext db, uint gameId)
    {
        var row = await db.Games.AsNoTracking().FirstOrDefaultAsync(g => g.GameId == gameId);
        if (row == null)
            return null;
        var game = new GameWithTeams { GameId = row.GameId };
        game.CopyGameFrom(row);
        var links = await db.TeamsInGames.AsNoTracking().Where(t => t.GameId == gameId).OrderBy(t => t.Position).ToListAsync();
        var ids = links.Select(l => l.TeamId).ToList();
        var teams = (await TeamDatabase.LoadTeamsAsync(db, db.Teams.Where(t => ids.Contains(t.TeamId)))).ToDictionary(t => t.TeamId);
        game.Teams = links.Where(l => teams.ContainsKey(l.TeamId)).Select(l => teams[l.TeamId]).ToList();
        return game;
    }

    public Task<GameWithTeams?> GetGameAsync(uint gameId) => _db.RunAsync(db => LoadGameAsync(db, gameId));

    public Task<GameWithTeams?> GetCurrentGameAsync() => _db.RunAsync(async db =>
    {
        var id = await db.Games.Where(g => g.IsActive).OrderBy(g => g.GameId).Select(g => (uint?)g.GameId).FirstOrDefaultAsync();
        return id == null ? null : await LoadGameAsync(db, id.Value);
    });

    /// <summary>The last finished game: the latest-dated complete game, then the highest id.</summary>
    public Task<GameWithTeams?> GetPreviousGameAsync() => _db.RunAsync(async db =>
    {
        var id = await db.Games.Where(g => g.IsComplete && !g.IsActive)
            .OrderByDescending(g => g.GameDate).ThenByDescending(g => g.GameId).Select(g => (uint?)g.GameId).FirstOrDefaultAsync();
        return id == null ? null : await LoadGameAsync(db, id.Value);
    });

    /// <summary>
    /// Makes sure a game runs: true when one already does, or when the first unfinished game of
    /// the current series was started; false when there is none to start.
    /// </summary>
    public async Task<bool> StartNextGameAsync()
    {
        var started = await _db.RunAsync<(bool Started, GameWithTeams? Game)>(async db =>
        {
            if (await db.Games.AnyAsync(g => g.IsActive))
                return (true, null);
            var matchId = await db.Matches.Where(m => m.IsActive).Select(m => (uint?)m.MatchId).FirstOrDefaultAsync();
            if (matchId == null)
                return (false, null);
            var next = await db.Games.Where(g => g.MatchId == matchId && !g.IsComplete).OrderBy(g => g.GameNumber).FirstOrDefaultAsync();
            if (next == null)
                return (false, null);
            Start(next);
            await db.SaveChangesAsync();
            return (true, await LoadGameAsync(db, next.GameId));
        });
        if (started.Game != null)
            CurrentGameChanged?.Invoke(this, started.Game);
        return started.Started;
    }

    private static void Start(GameData row)
    {
        row.IsActive = true;
        row.IsComplete = false;
        row.GameDate ??= DateTime.UtcNow;
    }

    /// <summary>Makes the game the running one.</summary>
    public async Task<bool> StartGameAsync(GameData game)
    {
        var started = await _db.RunAsync(async db =>
        {
            var row = await db.Games.FindAsync(game.GameId);
            if (row == null)
                return null;
            foreach (var other in await db.Games.Where(g => g.IsActive && g.GameId != game.GameId).ToListAsync())
                other.IsActive = false;
            Start(row);
            await db.SaveChangesAsync();
            return await LoadGameAsync(db, row.GameId);
        });
        if (started == null)
            return false;
        CurrentGameChanged?.Invoke(this, started);
        return true;
    }

    /// <summary>
    /// Ends the running game; it is complete when it has a winner. False when none runs.
    /// </summary>
    public async Task<bool> FinishCurrentGameAsync()
    {
        var finished = await _db.RunAsync(async db =>
        {
            var row = await db.Games.FirstOrDefaultAsync(g => g.IsActive);
            if (row == null)
                return null;
            row.IsActive = false;
            row.IsComplete = row.GameWinnerId != null;
            await db.SaveChangesAsync();
            return await LoadGameAsync(db, row.GameId);
        });
        if (finished == null)
            return false;
        _logger.LogInformation("Finished game {GameId}, winner {WinnerId}", finished.GameId, finished.GameWinnerId);
        GameFinished?.Invoke(this, finished);
        CurrentGameChanged?.Invoke(this, null);
        return true;
    }

    /// <summary>Sets (or with null clears) the winner and, when given, the game length in seconds.</summary>
    public Task<bool> SetGameWinner(GameData game, uint? teamId, float? gameTime = null) => Update(game, row =>
    {
        row.GameWinnerId = teamId;
        if (gameTime != null)
            row.GameTime = gameTime;
    });

    public async Task<bool> SetGameComplete(GameData game, bool isComplete)
    {
        if (!IsHosted)
            return await Update(game, row => row.IsComplete = isComplete);
        await _hosted!.RouteSetGameCompleteAsync(game.GameId, isComplete);
        return true;
    }

    public async Task<bool> SetGameDate(GameData game, DateTime date)
    {
        if (!IsHosted)
            return await Update(game, row => row.GameDate = date);
        await _hosted!.RouteSetGameDateAsync(game.GameId, date);
        return true;
    }

    public Task<bool> SetGameRuleSet(GameData game, MatchRuleSet ruleSet) => Update(game, row => row.RuleSet = ruleSet);

    public Task<bool> SetGamePatch(GameData game, string patch) => Update(game, row => row.Patch = patch);

    private async Task<bool> Update(GameData game, Action<GameData> change)
    {
        var updated = await _db.RunAsync(async db =>
        {
            var row = await db.Games.FindAsync(game.GameId);
            if (row == null)
                return null;
            change(row);
            change(game);
            await db.SaveChangesAsync();
            return await LoadGameAsync(db, row.GameId);
        });
        if (updated == null)
            return false;
        GameUpdated?.Invoke(this, updated);
        return true;
    }

    /// <summary>
    /// Sets the game's teams in side order (the first plays side 1); false for an unknown game
    /// or team.
    /// </summary>
    public async Task<bool> ReorderTeamsInGame(GameData game, List<uint> teamIds)
    {
        var reordered = await _db.RunAsync(async db =>
        {
            if (await db.Games.FindAsync(game.GameId) == null)
                return null;
            if (await db.Teams.CountAsync(t => teamIds.Contains(t.TeamId)) != teamIds.Distinct().Count())
                return null;
            await db.TeamsInGames.Where(t => t.GameId == game.GameId).ExecuteDeleteAsync();
            for (var i = 0; i < teamIds.Count; i++)
                db.TeamsInGames.Add(new TeamInGame { GameId = game.GameId, TeamId = teamIds[i], Position = (uint)(i + 1) });
            await db.SaveChangesAsync();
            return await LoadGameAsync(db, game.GameId);
        });
        if (reordered == null)
            return false;
        TeamSidesSwapped?.Invoke(this, reordered);
        return true;
    }

    /// <summary>
    /// Stores one record (DataType) of a game's statistics, replacing the earlier one; deaths and
    /// picks belong to the post-game record and are replaced with it.
    /// </summary>
    public async Task SavePostGameInfosAsync(uint gameId, PostGameDataType dataType, PostGameInfos infos,
        IEnumerable<PlayerDeath>? deaths = null, IEnumerable<PickInGame>? picks = null)
    {
        await _db.RunAsync(async db =>
        {
            await db.PostGamePlayerInfos.Where(p => p.GameId == gameId && p.DataType == dataType).ExecuteDeleteAsync();
            await db.PostGameTeamInfos.Where(t => t.GameId == gameId && t.DataType == dataType).ExecuteDeleteAsync();
            foreach (var player in infos.PlayerInfos)
            {
                player.GameId = gameId;
                player.DataType = dataType;
                db.PostGamePlayerInfos.Add(player);
            }
            foreach (var team in infos.TeamInfos)
            {
                team.GameId = gameId;
                team.DataType = dataType;
                db.PostGameTeamInfos.Add(team);
            }
            if (dataType == PostGameDataType.PostGame)
            {
                await db.PlayerDeaths.Where(d => d.GameId == gameId).ExecuteDeleteAsync();
                await db.PicksInGames.Where(k => k.GameId == gameId).ExecuteDeleteAsync();
                foreach (var death in deaths ?? [])
                {
                    death.GameId = gameId;
                    db.PlayerDeaths.Add(death);
                }
                foreach (var pick in picks ?? [])
                {
                    pick.GameId = gameId;
                    db.PicksInGames.Add(pick);
                }
            }
            await db.SaveChangesAsync();
        });
        PostGameStatsUpdated?.Invoke(this, gameId);
    }

    /// <summary>The player and team rows of one record of the game; null when none is stored.</summary>
    public Task<PostGameInfos?> GetPostGameInfosForGameAsync(uint gameId, PostGameDataType dataType) => _db.RunAsync(async db =>
    {
        var infos = new PostGameInfos
        {
            PlayerInfos = await db.PostGamePlayerInfos.AsNoTracking().Where(p => p.GameId == gameId && p.DataType == dataType).OrderBy(p => p.TeamSide).ThenBy(p => p.LaneIndex).ToListAsync(),
            TeamInfos = await db.PostGameTeamInfos.AsNoTracking().Where(t => t.GameId == gameId && t.DataType == dataType).OrderBy(t => t.TeamSide).ToListAsync(),
        };
        return infos.PlayerInfos.Count == 0 && infos.TeamInfos.Count == 0 ? null : infos;
    });

    /// <summary>Deletes every stored game statistic (all records, deaths and picks) of every game.</summary>
    public Task ClearAllPostGameDataAsync() => _db.RunAsync(async db =>
    {
        await db.PostGamePlayerInfos.ExecuteDeleteAsync();
        await db.PostGameTeamInfos.ExecuteDeleteAsync();
        await db.PlayerDeaths.ExecuteDeleteAsync();
        await db.PicksInGames.ExecuteDeleteAsync();
        _logger.LogInformation("Cleared all post-game data");
    });

    // ---------- draft: bans and picks, kept as champion select events ----------

    internal static SimpleChampionData ToChampion(PreGameEvent e) =>
        new() { Id = e.HeroId, Alias = e.HeroIdentifier ?? "", Name = e.HeroIdentifier ?? "" };

    /// <summary>
    /// Replaces the team's events of one kind in the game with the given champions, in order
    /// (their event times follow the list).
    /// </summary>
    private static async Task ReplaceDraftAsync(MainDbContext db, uint gameId, uint teamId, HostedPickBanAction kind, IEnumerable<string> champions)
    {
        await db.PreGameEvents.Where(e => e.GameId == gameId && e.TeamId == teamId && e.EventType == kind).ExecuteDeleteAsync();
        var time = DateTime.UtcNow;
        foreach (var champion in champions)
        {
            db.PreGameEvents.Add(new PreGameEvent { GameId = gameId, TeamId = teamId, EventType = kind, HeroIdentifier = champion, EventTime = time });
            time = time.AddTicks(1);
        }
        await db.SaveChangesAsync();
        db.ChangeTracker.Clear();
    }

    private static async Task<List<SimpleChampionData>> DraftAsync(MainDbContext db, uint gameId, uint? teamId, HostedPickBanAction kind) =>
        (await db.PreGameEvents.AsNoTracking()
            .Where(e => e.GameId == gameId && e.EventType == kind && (teamId == null || e.TeamId == teamId))
            .ToListAsync()).OrderBy(e => e.EventTime).ThenBy(e => e.PreGameEventId)
        .Select(ToChampion).ToList();

    /// <summary>Every ban of the game, in ban order.</summary>
    public Task<List<SimpleChampionData>> GetBansInGameAsync(GameData game) =>
        _db.RunAsync(db => DraftAsync(db, game.GameId, null, HostedPickBanAction.Ban));

    public Task<List<SimpleChampionData>> GetBansForTeamInGameAsync(GameData game, uint teamId) =>
        _db.RunAsync(db => DraftAsync(db, game.GameId, teamId, HostedPickBanAction.Ban));

    /// <summary>Sets the bans of each team (by team id) to the given champions.</summary>
    public Task SetBansInGameAsync(uint gameId, Dictionary<uint, List<string>> bans) => _db.RunAsync(async db =>
    {
        foreach (var (teamId, champions) in bans)
            await ReplaceDraftAsync(db, gameId, teamId, HostedPickBanAction.Ban, champions);
    });

    public Task SetBansForTeamInGameAsync(GameData game, uint teamId, List<string> bans) =>
        _db.RunAsync(db => ReplaceDraftAsync(db, game.GameId, teamId, HostedPickBanAction.Ban, bans));

    /// <summary>
    /// The locked-in champions of each of the game's teams, by team id, in lane order (the order
    /// they were set in).
    /// </summary>
    public Task<Dictionary<uint, List<SimpleChampionData?>>> GetPicksInLaneOrderInGameAsync(GameData game) => _db.RunAsync(async db =>
    {
        var result = new Dictionary<uint, List<SimpleChampionData?>>();
        var teamIds = await db.TeamsInGames.Where(t => t.GameId == game.GameId).OrderBy(t => t.Position).Select(t => t.TeamId).ToListAsync();
        foreach (var teamId in teamIds)
            result[teamId] = (await DraftAsync(db, game.GameId, teamId, HostedPickBanAction.LockIn)).Cast<SimpleChampionData?>().ToList();
        return result;
    });

    public Task<List<SimpleChampionData>> GetPicksInLaneOrderForTeamInGameAsync(GameData game, uint teamId) =>
        _db.RunAsync(db => DraftAsync(db, game.GameId, teamId, HostedPickBanAction.LockIn));

    /// <summary>Sets the picks of each team (by team id), given in lane order.</summary>
    public Task SetPicksInLaneOrderInGameAsync(uint gameId, Dictionary<uint, IEnumerable<string>> picks) => _db.RunAsync(async db =>
    {
        foreach (var (teamId, champions) in picks)
            await ReplaceDraftAsync(db, gameId, teamId, HostedPickBanAction.LockIn, champions);
    });

    public Task SetPicksForTeamInLaneOrderInGameAsync(GameData game, uint teamId, List<string> picks) =>
        _db.RunAsync(db => ReplaceDraftAsync(db, game.GameId, teamId, HostedPickBanAction.LockIn, picks));
}
