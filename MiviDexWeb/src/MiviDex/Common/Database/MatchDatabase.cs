using MiviDex.Common.Data;
using MiviDex.Common.Database.Model.Game;
using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Database.Model.Team;
using MiviDex.Rpc.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace MiviDex.Common.Database;

/// <summary>
/// Series (matches) with their teams and games. A series holds as many games as its best-of
/// says, created with it; at most one series is the current (active) one.
/// </summary>
public class MatchDatabase
{
    private readonly DatabaseController _db;
    private readonly ILogger<MatchDatabase> _logger;
    private readonly IHostedManualGateway? _hosted;
    private readonly GameDatabase? _games;

    public MatchDatabase(DatabaseController db, ILogger<MatchDatabase> logger, IHostedManualGateway? hosted = null, GameDatabase? games = null)
    {
        _db = db;
        _logger = logger;
        _hosted = hosted;
        _games = games;
    }

    /// <summary>The games a change of series added and removed, for the game events.</summary>
    private sealed class GameChanges
    {
        public List<uint> AddedIds { get; } = new();
        public List<GameWithTeams> Added { get; } = new();
        public List<GameWithTeams> Removed { get; } = new();

        public async Task LoadAddedAsync(MainDbContext db)
        {
            foreach (var id in AddedIds)
                Added.Add((await GameDatabase.LoadGameAsync(db, id))!);
        }
    }

    private void Raise(GameChanges changes) => _games?.RaiseGameChanges(changes.Added, changes.Removed);

    /// <summary>
    /// While a hosted workspace is focused, writes go to it (and come back through its cache)
    /// instead of the local database.
    /// </summary>
    private bool IsHosted => _hosted?.IsHostedManualWriteActive == true;

    public event EventHandler<MatchWithGamesAndTeams>? MatchAdded;
    public event EventHandler<MatchWithGamesAndTeams>? MatchUpdated;
    public event EventHandler<MatchWithGamesAndTeams>? MatchRemoved;
    public event EventHandler<MatchWithGamesAndTeams>? MatchFinished;
    public event EventHandler<MatchWithGamesAndTeams>? CurrentMatchChanged;

    public Task<bool> HasMatchAsync() => _db.RunAsync(db => db.Matches.AnyAsync());

    /// <summary>
    /// Adds the series with its teams (in stage order) and its games. With a date and a time per
    /// game, game n is dated (n - 1) times the time per game after the series. An active series
    /// becomes the current one.
    /// </summary>
    public async Task<uint> AddMatchAsync(MatchData match, IEnumerable<uint> teamIds, TimeSpan? timePerGame = null)
    {
        var teams = teamIds.ToList();
        if (IsHosted)
            return match.MatchId = await _hosted!.RouteCreateMatchAsync(match, teams);
        var changes = new GameChanges();
        var added = await _db.RunAsync(async db =>
        {
            var row = new MatchData();
            row.CopyMatchFrom(match);
            if (row.IsActive)
            {
                await ClearCurrentAsync(db);
                row.LifecycleState = MatchLifecycleState.Current;
            }
            db.Matches.Add(row);
            await db.SaveChangesAsync();
            match.MatchId = row.MatchId;
            for (var i = 0; i < teams.Count; i++)
                db.TeamsInMatches.Add(new TeamInMatch { MatchId = row.MatchId, TeamId = teams[i], StagePosition = (uint)(i + 1) });
            await SyncGamesAsync(db, row, teams, timePerGame, changes);
            await db.SaveChangesAsync();
            await changes.LoadAddedAsync(db);
            return await LoadMatchAsync(db, row.MatchId);
        });
        Raise(changes);
        _logger.LogInformation("Added match {MatchId} ({Type}) with teams {Teams}", added!.MatchId, added.Type, teams);
        MatchAdded?.Invoke(this, added);
        if (added.IsActive)
            CurrentMatchChanged?.Invoke(this, added);
        return added.MatchId;
    }

    /// <summary>
    /// Makes the series' game list match its best-of: missing games are added (teams in stage
    /// order, dated when a time per game is given), surplus games that never started are removed.
    /// </summary>
    private static async Task SyncGamesAsync(MainDbContext db, MatchData match, List<uint>? teams, TimeSpan? timePerGame, GameChanges changes)
    {
        var games = await db.Games.Where(g => g.MatchId == match.MatchId).OrderBy(g => g.GameNumber).ToListAsync();
        teams ??= await db.TeamsInMatches.Where(t => t.MatchId == match.MatchId).OrderBy(t => t.StagePosition).Select(t => t.TeamId).ToListAsync();
        var count = (int)match.Type;
        foreach (var game in games.Where(g => g.GameNumber > count && !g.IsActive && !g.IsComplete))
        {
            changes.Removed.Add((await GameDatabase.LoadGameAsync(db, game.GameId))!);
            await db.TeamsInGames.Where(t => t.GameId == game.GameId).ExecuteDeleteAsync();
            db.Games.Remove(game);
        }
        for (var number = games.Count(g => g.GameNumber <= count) + 1; number <= count; number++)
        {
            var game = new GameData
            {
                MatchId = match.MatchId,
                GameNumber = number,
                RuleSet = match.RuleSet,
                GameDate = match.Date != null && timePerGame != null ? match.Date + timePerGame * (number - 1) : match.Date,
            };
            db.Games.Add(game);
            await db.SaveChangesAsync();
            changes.AddedIds.Add(game.GameId);
            for (var i = 0; i < teams.Count; i++)
                db.TeamsInGames.Add(new TeamInGame { GameId = game.GameId, TeamId = teams[i], Position = (uint)(i + 1) });
        }
    }

    private static async Task ClearCurrentAsync(MainDbContext db)
    {
        foreach (var current in await db.Matches.Where(m => m.IsActive).ToListAsync())
        {
            current.IsActive = false;
            if (current.LifecycleState == MatchLifecycleState.Current)
                current.LifecycleState = MatchLifecycleState.Scheduled;
        }
    }

    internal static async Task<MatchWithGamesAndTeams?> LoadMatchAsync(MainDbContext db, uint matchId, bool loadTeams = true)
    {
        var row = await db.Matches.AsNoTracking().FirstOrDefaultAsync(m => m.MatchId == matchId);
        if (row == null)
            return null;
        var match = new MatchWithGamesAndTeams { MatchId = row.MatchId };
        match.CopyMatchFrom(row);
        if (!loadTeams)
            return match;
        var links = await db.TeamsInMatches.AsNoTracking().Where(t => t.MatchId == matchId).OrderBy(t => t.StagePosition).ToListAsync();
        var ids = links.Select(l => l.TeamId).ToList();
        var teams = (await TeamDatabase.LoadTeamsAsync(db, db.Teams.Where(t => ids.Contains(t.TeamId)))).ToDictionary(t => t.TeamId);
        match.Teams = links.Where(l => teams.ContainsKey(l.TeamId)).Select(l => teams[l.TeamId]).ToList();
        var gameIds = await db.Games.Where(g => g.MatchId == matchId).OrderBy(g => g.GameNumber).Select(g => g.GameId).ToListAsync();
        foreach (var gameId in gameIds)
            match.Games.Add((await GameDatabase.LoadGameAsync(db, gameId))!);
        return match;
    }

    public Task<MatchWithGamesAndTeams?> GetMatchAsync(uint matchId) => _db.RunAsync(db => LoadMatchAsync(db, matchId));

    public Task<MatchWithGamesAndTeams?> GetMatchByGameIdAsync(uint gameId) => _db.RunAsync(async db =>
    {
        var game = await db.Games.AsNoTracking().FirstOrDefaultAsync(g => g.GameId == gameId);
        return game == null ? null : await LoadMatchAsync(db, game.MatchId);
    });

    public Task<MatchWithGamesAndTeams?> GetCurrentMatchAsync() => _db.RunAsync(async db =>
    {
        var id = await db.Matches.Where(m => m.IsActive).OrderBy(m => m.MatchId).Select(m => (uint?)m.MatchId).FirstOrDefaultAsync();
        return id == null ? null : await LoadMatchAsync(db, id.Value);
    });

    /// <summary>
    /// The last finished series: the completed series with the latest date, then the highest id.
    /// </summary>
    public Task<MatchWithGamesAndTeams?> GetPreviousMatchAsync() => _db.RunAsync(async db =>
    {
        var id = await db.Matches.Where(m => !m.IsActive && m.LifecycleState == MatchLifecycleState.Completed)
            .OrderByDescending(m => m.Date).ThenByDescending(m => m.MatchId).Select(m => (uint?)m.MatchId).FirstOrDefaultAsync();
        return id == null ? null : await LoadMatchAsync(db, id.Value);
    });

    /// <summary>All series in id order; without teams and games unless loadTeams.</summary>
    public Task<List<MatchWithGamesAndTeams>> GetAllMatchesAsync(bool loadTeams) => _db.RunAsync(async db =>
    {
        var result = new List<MatchWithGamesAndTeams>();
        foreach (var id in await db.Matches.OrderBy(m => m.MatchId).Select(m => m.MatchId).ToListAsync())
            result.Add((await LoadMatchAsync(db, id, loadTeams))!);
        return result;
    });

    /// <summary>
    /// The series (in id order) that match every given filter: dated within the dates (both
    /// included), holding a game whose id is within the ids, with the team, in the season.
    /// A date range needs both ends, as does an id range.
    /// </summary>
    public Task<List<MatchWithGamesAndTeams>> GetMatchesByFilterAsync(DateTime? startDate, DateTime? endDate,
        uint? startGameId, uint? endGameId, uint? teamId, uint? seasonId) => _db.RunAsync(async db =>
    {
        var query = db.Matches.AsQueryable();
        if (startDate != null && endDate != null)
            query = query.Where(m => m.Date != null && m.Date >= startDate && m.Date <= endDate);
        if (startGameId != null && endGameId != null)
            query = query.Where(m => db.Games.Any(g => g.MatchId == m.MatchId && g.GameId >= startGameId && g.GameId <= endGameId));
        if (teamId != null)
            query = query.Where(m => db.TeamsInMatches.Any(t => t.MatchId == m.MatchId && t.TeamId == teamId));
        if (seasonId != null)
            query = query.Where(m => m.SeasonId == seasonId);
        var result = new List<MatchWithGamesAndTeams>();
        foreach (var id in await query.OrderBy(m => m.MatchId).Select(m => m.MatchId).ToListAsync())
            result.Add((await LoadMatchAsync(db, id))!);
        return result;
    });

    public Task<List<MatchData>> GetAllMatchDataInSeason(uint seasonId) =>
        _db.RunAsync(db => db.Matches.AsNoTracking().Where(m => m.SeasonId == seasonId).OrderBy(m => m.Date).ThenBy(m => m.MatchId).ToListAsync());

    /// <summary>
    /// Makes the series the current one (and no other); false when there is no such series.
    /// </summary>
    public async Task<bool> SetCurrentMatchAsync(uint matchId)
    {
        var match = await _db.RunAsync(async db =>
        {
            var row = await db.Matches.FindAsync(matchId);
            if (row == null)
                return null;
            await ClearCurrentAsync(db);
            row.IsActive = true;
            row.LifecycleState = MatchLifecycleState.Current;
            await db.SaveChangesAsync();
            return await LoadMatchAsync(db, matchId);
        });
        if (match == null)
            return false;
        CurrentMatchChanged?.Invoke(this, match);
        return true;
    }

    /// <summary>
    /// Ends the current series: it is no longer current, it is completed, and the team with the
    /// most won games (if one leads) is its winner. False when there is no current series.
    /// </summary>
    public async Task<bool> FinishCurrentMatchAsync()
    {
        var match = await _db.RunAsync(async db =>
        {
            var row = await db.Matches.FirstOrDefaultAsync(m => m.IsActive);
            if (row == null)
                return null;
            row.IsActive = false;
            row.LifecycleState = MatchLifecycleState.Completed;
            row.WinnerId ??= await LeadingTeamAsync(db, row.MatchId);
            await db.SaveChangesAsync();
            return await LoadMatchAsync(db, row.MatchId);
        });
        if (match == null)
            return false;
        _logger.LogInformation("Finished match {MatchId}, winner {WinnerId}", match.MatchId, match.WinnerId);
        MatchFinished?.Invoke(this, match);
        return true;
    }

    /// <summary>The team with strictly the most game wins in the series, or null.</summary>
    internal static async Task<uint?> LeadingTeamAsync(MainDbContext db, uint matchId)
    {
        var wins = await db.Games.Where(g => g.MatchId == matchId && g.IsComplete && g.GameWinnerId != null)
            .GroupBy(g => g.GameWinnerId!.Value).Select(g => new { TeamId = g.Key, Wins = g.Count() })
            .OrderByDescending(w => w.Wins).ToListAsync();
        if (wins.Count == 0 || (wins.Count > 1 && wins[1].Wins == wins[0].Wins))
            return null;
        return wins[0].TeamId;
    }

    /// <summary>
    /// Writes the series' fields. With updateGroup the series' games follow: their count follows
    /// the best-of and the games not yet finished take the rule set.
    /// </summary>
    public async Task<bool> UpdateMatchAsync(MatchData match, bool updateGroup = false)
    {
        if (IsHosted && match is MatchWithGamesAndTeams hostedMatch)
        {
            await _hosted!.RouteUpdateMatchAsync(hostedMatch);
            return true;
        }
        var changes = new GameChanges();
        var updated = await _db.RunAsync(async db =>
        {
            var row = await db.Matches.FindAsync(match.MatchId);
            if (row == null)
                return null;
            if (match.IsActive && !row.IsActive)
                await ClearCurrentAsync(db);
            row.CopyMatchFrom(match);
            if (updateGroup)
            {
                await SyncGamesAsync(db, row, null, null, changes);
                foreach (var game in await db.Games.Where(g => g.MatchId == row.MatchId && !g.IsComplete).ToListAsync())
                    game.RuleSet = row.RuleSet;
            }
            await db.SaveChangesAsync();
            await changes.LoadAddedAsync(db);
            return await LoadMatchAsync(db, row.MatchId);
        });
        if (updated == null)
            return false;
        Raise(changes);
        MatchUpdated?.Invoke(this, updated);
        return true;
    }

    /// <summary>
    /// Sets the best-of and adds or removes games to fit; added games are dated one time per
    /// game apart from the series date.
    /// </summary>
    public async Task<bool> UpdateMatchBestOfType(MatchData match, BestOfType type, TimeSpan? timePerGame)
    {
        if (IsHosted && match is MatchWithGamesAndTeams hostedMatch)
        {
            await _hosted!.RouteUpdateMatchFormatAsync(hostedMatch, (int)type);
            return true;
        }
        var changes = new GameChanges();
        var updated = await _db.RunAsync(async db =>
        {
            var row = await db.Matches.FindAsync(match.MatchId);
            if (row == null)
                return null;
            row.Type = type;
            match.Type = type;
            await SyncGamesAsync(db, row, null, timePerGame, changes);
            await db.SaveChangesAsync();
            await changes.LoadAddedAsync(db);
            return await LoadMatchAsync(db, row.MatchId);
        });
        if (updated == null)
            return false;
        Raise(changes);
        MatchUpdated?.Invoke(this, updated);
        return true;
    }

    /// <summary>
    /// Replaces the series' teams (stage order as given) and the teams of its games that have
    /// not started.
    /// </summary>
    public async Task<bool> UpdateTeamsInMatchAsync(uint matchId, List<uint> teamIds)
    {
        if (IsHosted)
        {
            await _hosted!.RouteUpdateMatchTeamsAsync(matchId, teamIds);
            return true;
        }
        var updated = await _db.RunAsync(async db =>
        {
            if (await db.Matches.FindAsync(matchId) == null)
                return null;
            var known = await db.Teams.Where(t => teamIds.Contains(t.TeamId)).CountAsync();
            if (known != teamIds.Distinct().Count())
                return null;
            await db.TeamsInMatches.Where(t => t.MatchId == matchId).ExecuteDeleteAsync();
            for (var i = 0; i < teamIds.Count; i++)
                db.TeamsInMatches.Add(new TeamInMatch { MatchId = matchId, TeamId = teamIds[i], StagePosition = (uint)(i + 1) });
            foreach (var gameId in await db.Games.Where(g => g.MatchId == matchId && !g.IsActive && !g.IsComplete).Select(g => g.GameId).ToListAsync())
            {
                await db.TeamsInGames.Where(t => t.GameId == gameId).ExecuteDeleteAsync();
                for (var i = 0; i < teamIds.Count; i++)
                    db.TeamsInGames.Add(new TeamInGame { GameId = gameId, TeamId = teamIds[i], Position = (uint)(i + 1) });
            }
            await db.SaveChangesAsync();
            return await LoadMatchAsync(db, matchId);
        });
        if (updated == null)
            return false;
        MatchUpdated?.Invoke(this, updated);
        return true;
    }

    /// <summary>Removes the series with its games and team links.</summary>
    public async Task<bool> DeleteMatch(MatchWithGamesAndTeams match)
    {
        if (IsHosted)
        {
            await _hosted!.RouteDeleteMatchAsync(match.MatchId);
            return true;
        }
        var changes = new GameChanges();
        var deleted = await _db.RunAsync(async db =>
        {
            var row = await db.Matches.FindAsync(match.MatchId);
            if (row == null)
                return false;
            var gameIds = await db.Games.Where(g => g.MatchId == match.MatchId).Select(g => g.GameId).ToListAsync();
            foreach (var gameId in gameIds)
                changes.Removed.Add((await GameDatabase.LoadGameAsync(db, gameId))!);
            await db.TeamsInGames.Where(t => gameIds.Contains(t.GameId)).ExecuteDeleteAsync();
            await db.TeamsInMatches.Where(t => t.MatchId == match.MatchId).ExecuteDeleteAsync();
            foreach (var game in await db.Games.Where(g => g.MatchId == match.MatchId).ToListAsync())
                db.Games.Remove(game);
            db.Matches.Remove(row);
            await db.SaveChangesAsync();
            return true;
        });
        if (deleted)
        {
            Raise(changes);
            MatchRemoved?.Invoke(this, match);
        }
        return deleted;
    }

    /// <summary>The series' team at the stage position (1 or 2), or null.</summary>
    public Task<TeamWithMembers?> GetTeamAtStagePosition(uint matchId, uint stagePosition) => _db.RunAsync(async db =>
    {
        var link = await db.TeamsInMatches.AsNoTracking().FirstOrDefaultAsync(t => t.MatchId == matchId && t.StagePosition == stagePosition);
        return link == null ? null : (await TeamDatabase.LoadTeamsAsync(db, db.Teams.Where(t => t.TeamId == link.TeamId))).FirstOrDefault();
    });

    /// <summary>
    /// Under the fearless rule sets, the champions each team locked in during the series'
    /// finished games, by game number and then team id; empty for other rule sets, null when
    /// there is no such series.
    /// </summary>
    public Task<Dictionary<uint, Dictionary<uint, List<SimpleChampionData>>>?> GetFearlessBansInMatch(uint matchId) =>
        _db.RunAsync(db => FearlessBansAsync(db, matchId));

    public Task<Dictionary<uint, Dictionary<uint, List<SimpleChampionData>>>?> GetFearlessBansInCurrentMatch() => _db.RunAsync(async db =>
    {
        var id = await db.Matches.Where(m => m.IsActive).OrderBy(m => m.MatchId).Select(m => (uint?)m.MatchId).FirstOrDefaultAsync();
        return id == null ? null : await FearlessBansAsync(db, id.Value);
    });

    private static async Task<Dictionary<uint, Dictionary<uint, List<SimpleChampionData>>>?> FearlessBansAsync(MainDbContext db, uint matchId)
    {
        var match = await db.Matches.AsNoTracking().FirstOrDefaultAsync(m => m.MatchId == matchId);
        if (match == null)
            return null;
        var result = new Dictionary<uint, Dictionary<uint, List<SimpleChampionData>>>();
        if (match.RuleSet is not (MatchRuleSet.Fearless or MatchRuleSet.PartialFearless))
            return result;
        var games = await db.Games.AsNoTracking().Where(g => g.MatchId == matchId && g.IsComplete).OrderBy(g => g.GameNumber).ToListAsync();
        foreach (var game in games)
        {
            var teamIds = await db.TeamsInGames.Where(t => t.GameId == game.GameId).OrderBy(t => t.Position).Select(t => t.TeamId).ToListAsync();
            var locked = (await db.PreGameEvents.AsNoTracking()
                    .Where(e => e.GameId == game.GameId && e.EventType == HostedPickBanAction.LockIn)
                    .ToListAsync()).OrderBy(e => e.EventTime).ThenBy(e => e.PreGameEventId)
                .ToLookup(e => e.TeamId);
            result[(uint)game.GameNumber] = teamIds.ToDictionary(
                teamId => teamId,
                teamId => locked[teamId].Select(GameDatabase.ToChampion).ToList());
        }
        return result;
    }
}
