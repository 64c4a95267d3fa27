using MiviDex.Common.Database.Model.Game;
using MiviDex.Common.Database.Model.Match;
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
}
