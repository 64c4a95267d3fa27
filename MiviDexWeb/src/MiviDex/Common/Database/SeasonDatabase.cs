using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Database.Model.PostGame;
using MiviDex.Common.Database.Model.Season;
using MiviDex.Common.Database.Model.Team;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace MiviDex.Common.Database;

/// <summary>
/// Seasons, their teams, matches and standings. One season is the current (active) one; the
/// current season and the only season cannot be deleted.
/// </summary>
public class SeasonDatabase
{
    /// <summary>
    /// The outcome of DeleteSeasonAsync; in hosted mode it is always Deleted, since a refused call
    /// throws.
    /// </summary>
    public enum SeasonDeleteResult
    {
        Deleted,
        NotFound,
        IsActive,
        IsOnlySeason,
    }

    private readonly DatabaseController _db;
    private readonly ILogger<SeasonDatabase> _logger;
    /// <summary>
    /// Null when no hosted workspace exists; every write then goes to the local database.
    /// </summary>
    private readonly IHostedManualGateway? _hosted;

    public SeasonDatabase(DatabaseController db, ILogger<SeasonDatabase> logger, IHostedManualGateway? hosted = null)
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

    /// <summary>
    /// Raised after the local write is saved, with the season reloaded from the database; hosted
    /// writes raise none of them.
    /// </summary>
    public event EventHandler<SeasonData>? SeasonAdded;
    public event EventHandler<SeasonData>? SeasonUpdated;
    public event EventHandler<SeasonData>? SeasonDeleted;
    public event EventHandler<SeasonData>? SeasonStarted;

    /// <summary>
    /// Returns the first row of the query, so the caller's ordering decides among several matches.
    /// Rows are untracked, and TeamIds is filled in ascending order only when withTeams is set.
    /// </summary>
    private static async Task<SeasonData?> LoadSeasonAsync(MainDbContext db, IQueryable<SeasonData> query, bool withTeams)
    {
        var season = await query.AsNoTracking().FirstOrDefaultAsync();
        if (season != null && withTeams)
            season.TeamIds = await db.TeamsInSeasons.Where(t => t.SeasonId == season.SeasonId).OrderBy(t => t.TeamId).Select(t => t.TeamId).ToListAsync();
        return season;
    }

    /// <summary>
    /// If more than one season is marked active, the lowest id is taken, the same one
    /// GetCurrentSeasonIdAsync gives.
    /// </summary>
    public Task<SeasonData?> GetCurrentSeasonAsync() =>
        _db.RunAsync(db => LoadSeasonAsync(db, db.Seasons.Where(s => s.IsActive).OrderBy(s => s.SeasonId), true));

    public Task<uint?> GetCurrentSeasonIdAsync() =>
        _db.RunAsync(db => db.Seasons.Where(s => s.IsActive).OrderBy(s => s.SeasonId).Select(s => (uint?)s.SeasonId).FirstOrDefaultAsync());

    public Task<SeasonData?> GetSeasonAsync(uint seasonId, bool withTeams) =>
        _db.RunAsync(db => LoadSeasonAsync(db, db.Seasons.Where(s => s.SeasonId == seasonId), withTeams));

    public Task<bool> SeasonExistsAsync(uint seasonId) => _db.RunAsync(db => db.Seasons.AnyAsync(s => s.SeasonId == seasonId));

    public Task<List<SeasonData>> GetAllSeasonsAsync(bool withTeams) => _db.RunAsync(async db =>
    {
        var seasons = await db.Seasons.AsNoTracking().OrderBy(s => s.SeasonId).ToListAsync();
        if (withTeams)
        {
            // All links are loaded in one query and grouped in memory instead of one query per
            // season.
            var links = (await db.TeamsInSeasons.ToListAsync()).ToLookup(t => t.SeasonId);
            foreach (var season in seasons)
                season.TeamIds = links[season.SeasonId].Select(t => t.TeamId).OrderBy(t => t).ToList();
        }
        return seasons;
    });

    public Task<List<SeasonSummaryData>> GetSeasonSummariesAsync() => _db.RunAsync(async db =>
    {
        var seasons = await db.Seasons.AsNoTracking().OrderBy(s => s.SeasonId).ToListAsync();
        var result = new List<SeasonSummaryData>();
        foreach (var s in seasons)
        {
            // Three count queries per season, so the cost grows with the number of seasons.
            result.Add(new SeasonSummaryData
            {
                SeasonId = s.SeasonId,
                SeasonName = s.SeasonName,
                IsActive = s.IsActive,
                StartDate = s.StartDate,
                EndDate = s.EndDate,
                IconUri = s.IconUri,
                TeamCount = await db.TeamsInSeasons.CountAsync(t => t.SeasonId == s.SeasonId),
                MatchCount = await db.Matches.CountAsync(m => m.SeasonId == s.SeasonId),
                CompletedMatchCount = await db.Matches.CountAsync(m => m.SeasonId == s.SeasonId && m.LifecycleState == MatchLifecycleState.Completed),
            });
        }
        return result;
    });

    /// <summary>
    /// Adds the season (with TeamIds as its teams) and gives its id. An active season becomes
    /// the current one.
    /// </summary>
    public async Task<uint> AddSeasonAsync(SeasonData season)
    {
        if (IsHosted)
            return season.SeasonId = await _hosted!.RouteCreateSeasonAsync(season);
        var added = await _db.RunAsync(async db =>
        {
            // The new row takes IsActive from the input; UpdateSeasonAsync never changes it.
            var row = new SeasonData { IsActive = season.IsActive };
            row.CopySeasonFrom(season);
            if (row.IsActive)
                await db.Seasons.Where(s => s.IsActive).ExecuteUpdateAsync(s => s.SetProperty(x => x.IsActive, false));
            db.Seasons.Add(row);
            // Saved before the team links so that the database has assigned SeasonId.
            await db.SaveChangesAsync();
            season.SeasonId = row.SeasonId;
            await SetTeamsAsync(db, row.SeasonId, season.TeamIds);
            // Reloaded so the event carries the stored row with its sorted team ids; never null,
            // as the row was just inserted.
            return (await LoadSeasonAsync(db, db.Seasons.Where(s => s.SeasonId == row.SeasonId), true))!;
        });
        SeasonAdded?.Invoke(this, added);
        if (added.IsActive)
            SeasonStarted?.Invoke(this, added);
        return added.SeasonId;
    }

    /// <summary>
    /// Null keeps the current links; an empty list removes them all. Otherwise the whole set is
    /// replaced.
    /// </summary>
    private static async Task SetTeamsAsync(MainDbContext db, uint seasonId, List<uint>? teamIds)
    {
        if (teamIds == null)
            return;
        await db.TeamsInSeasons.Where(t => t.SeasonId == seasonId).ExecuteDeleteAsync();
        // Distinct because the (SeasonId, TeamId) key would reject a duplicate pair in one save.
        foreach (var teamId in teamIds.Distinct())
            db.TeamsInSeasons.Add(new TeamInSeason { SeasonId = seasonId, TeamId = teamId });
        await db.SaveChangesAsync();
    }

    /// <summary>
    /// Writes name, dates and icon, and the teams when TeamIds is given; false for an unknown
    /// season. Which season is current changes only through SetSeasonActive.
    /// </summary>
    public async Task<bool> UpdateSeasonAsync(SeasonData season)
    {
        if (IsHosted)
        {
            // Reports true without checking that the season exists; a refused update throws.
            await _hosted!.RouteUpdateSeasonAsync(season);
            return true;
        }
        var updated = await _db.RunAsync(async db =>
        {
            // FindAsync tracks the row, so SaveChanges writes only the fields CopySeasonFrom
            // changed.
            var row = await db.Seasons.FindAsync(season.SeasonId);
            if (row == null)
                return null;
            row.CopySeasonFrom(season);
            await db.SaveChangesAsync();
            await SetTeamsAsync(db, row.SeasonId, season.TeamIds);
            return await LoadSeasonAsync(db, db.Seasons.Where(s => s.SeasonId == row.SeasonId), true);
        });
        if (updated == null)
            return false;
        SeasonUpdated?.Invoke(this, updated);
        return true;
    }

    /// <summary>
    /// Makes the season the current one and gives its id; 0 when it does not exist or already
    /// is the current one.
    /// </summary>
    public async Task<uint> SetSeasonActive(uint seasonId)
    {
        if (IsHosted)
        {
            // Returns the id as given, even where the local path would give 0 for a season that is
            // already current.
            await _hosted!.RouteSetSeasonActiveAsync(seasonId);
            return seasonId;
        }
        var started = await _db.RunAsync(async db =>
        {
            var row = await db.Seasons.FindAsync(seasonId);
            // An already current season gives 0 and raises no second SeasonStarted.
            if (row == null || row.IsActive)
                return null;
            // Every other active season is cleared in the same save that sets this one.
            foreach (var other in await db.Seasons.Where(s => s.IsActive).ToListAsync())
                other.IsActive = false;
            row.IsActive = true;
            await db.SaveChangesAsync();
            return await LoadSeasonAsync(db, db.Seasons.Where(s => s.SeasonId == seasonId), true);
        });
        if (started == null)
            return 0;
        SeasonStarted?.Invoke(this, started);
        return started.SeasonId;
    }

    /// <summary>
    /// Deletes a season that is neither current nor the only one, with its team links and
    /// scores; its matches stay, without a season.
    /// </summary>
    public async Task<SeasonDeleteResult> DeleteSeasonAsync(uint seasonId)
    {
        if (IsHosted)
        {
            await _hosted!.RouteDeleteSeasonAsync(seasonId);
            return SeasonDeleteResult.Deleted;
        }
        SeasonData? deleted = null;
        var result = await _db.RunAsync(async db =>
        {
            var row = await db.Seasons.FindAsync(seasonId);
            if (row == null)
                return SeasonDeleteResult.NotFound;
            // Tested before the active check, so a lone season reports IsOnlySeason even when it
            // is current.
            if (await db.Seasons.CountAsync() == 1)
                return SeasonDeleteResult.IsOnlySeason;
            if (row.IsActive)
                return SeasonDeleteResult.IsActive;
            // Loaded before the delete so SeasonDeleted carries the season's teams.
            deleted = await LoadSeasonAsync(db, db.Seasons.Where(s => s.SeasonId == seasonId), true);
            // These deletes run at once, before SaveChanges removes the season row.
            await db.TeamsInSeasons.Where(t => t.SeasonId == seasonId).ExecuteDeleteAsync();
            await db.TeamSeasonScores.Where(t => t.SeasonId == seasonId).ExecuteDeleteAsync();
            // Matches are kept and only lose their season.
            foreach (var match in await db.Matches.Where(m => m.SeasonId == seasonId).ToListAsync())
                match.SeasonId = null;
            db.Seasons.Remove(row);
            await db.SaveChangesAsync();
            return SeasonDeleteResult.Deleted;
        });
        // Set only on the Deleted path, so the event never fires for a refused delete.
        if (deleted != null)
            SeasonDeleted?.Invoke(this, deleted);
        return result;
    }

    public Task<List<TeamData>> GetAllTeamsInSeasonAsync(uint seasonId) => _db.RunAsync(async db =>
    {
        var ids = await db.TeamsInSeasons.Where(t => t.SeasonId == seasonId).Select(t => t.TeamId).ToListAsync();
        // Soft-deleted teams are left out, though their season links remain.
        return await db.Teams.AsNoTracking().Where(t => ids.Contains(t.TeamId) && !t.IsDeleted).OrderBy(t => t.TeamId).ToListAsync();
    });

    public Task<List<TeamWithMembers>> GetAllTeamsWithMembersInSeasonAsync(uint seasonId) => _db.RunAsync(async db =>
    {
        var ids = await db.TeamsInSeasons.Where(t => t.SeasonId == seasonId).Select(t => t.TeamId).ToListAsync();
        return await TeamDatabase.LoadTeamsAsync(db, db.Teams.Where(t => ids.Contains(t.TeamId) && !t.IsDeleted));
    });

    private static async Task<List<MatchWithGamesAndTeams>> LoadMatchesAsync(MainDbContext db, IQueryable<MatchData> query)
    {
        var result = new List<MatchWithGamesAndTeams>();
        // Ordered by date, then id; each match is loaded with its own LoadMatchAsync call.
        foreach (var id in await query.OrderBy(m => m.Date).ThenBy(m => m.MatchId).Select(m => m.MatchId).ToListAsync())
            result.Add((await MatchDatabase.LoadMatchAsync(db, id))!);
        return result;
    }

    public Task<List<MatchWithGamesAndTeams>> GetAllMatchesInSeasonAsync(uint seasonId) =>
        _db.RunAsync(db => LoadMatchesAsync(db, db.Matches.Where(m => m.SeasonId == seasonId)));

    /// <summary>The season's matches dated on the given day (by date, whatever the time).</summary>
    public Task<List<MatchWithGamesAndTeams>> GetAllMatchesInSeasonOnDayAsync(uint seasonId, DateTime day)
    {
        // Drops the time of day: a day given at 14:30 yields the range from that day's 00:00 up
        // to, not including, the next day's 00:00.
        var start = day.Date;
        var end = start.AddDays(1);
        return _db.RunAsync(db => LoadMatchesAsync(db, db.Matches.Where(m => m.SeasonId == seasonId && m.Date >= start && m.Date < end)));
    }

    public Task<int> GetMatchCountInSeasonAsync(uint seasonId) => _db.RunAsync(db => db.Matches.CountAsync(m => m.SeasonId == seasonId));

    /// <summary>The earliest scheduled (neither current nor decided) match of the current season.</summary>
    public Task<MatchWithGamesAndTeams?> GetNextScheduledMatchinCurrentSeasonAsync() => _db.RunAsync(async db =>
    {
        var seasonId = await db.Seasons.Where(s => s.IsActive).Select(s => (uint?)s.SeasonId).FirstOrDefaultAsync();
        // Null when no season is active.
        if (seasonId == null)
            return null;
        // Only scheduled matches not yet running; the first is the earliest by date, then id.
        var matches = await LoadMatchesAsync(db, db.Matches.Where(m => m.SeasonId == seasonId && m.LifecycleState == MatchLifecycleState.Scheduled && !m.IsActive));
        return matches.FirstOrDefault();
    });

    public Task<SeasonUsage> GetSeasonUsageAsync(uint seasonId) => _db.RunAsync(async db =>
    {
        var matchIds = await db.Matches.Where(m => m.SeasonId == seasonId).Select(m => m.MatchId).ToListAsync();
        return new SeasonUsage
        {
            SeasonId = seasonId,
            TeamCount = await db.TeamsInSeasons.CountAsync(t => t.SeasonId == seasonId),
            MatchCount = matchIds.Count,
            GameCount = await db.Games.CountAsync(g => matchIds.Contains(g.MatchId)),
            CompletedGameCount = await db.Games.CountAsync(g => matchIds.Contains(g.MatchId) && g.IsComplete),
        };
    });

    /// <summary>
    /// The season's table: every team of the season or of its matches, with its decided series
    /// (or its stored score) and its won and lost finished games; ranked by series wins, then
    /// fewer losses, then game difference.
    /// </summary>
    public Task<List<SeasonStandingRow>> GetSeasonStandingsAsync(uint seasonId) => _db.RunAsync(async db =>
    {
        var matches = await db.Matches.AsNoTracking().Where(m => m.SeasonId == seasonId).ToListAsync();
        var matchIds = matches.Select(m => m.MatchId).ToList();
        var matchTeams = await db.TeamsInMatches.AsNoTracking().Where(t => matchIds.Contains(t.MatchId)).ToListAsync();
        // Only games that are over and have a winner count towards game wins and losses.
        var games = await db.Games.AsNoTracking().Where(g => matchIds.Contains(g.MatchId) && !g.IsActive && g.GameWinnerId != null).ToListAsync();
        var gameIds = games.Select(g => g.GameId).ToList();
        var gameTeams = (await db.TeamsInGames.AsNoTracking().Where(t => gameIds.Contains(t.GameId)).ToListAsync()).ToLookup(t => t.GameId);
        // Teams linked to the season plus any team that played in its matches, each once.
        var teamIds = (await db.TeamsInSeasons.Where(t => t.SeasonId == seasonId).Select(t => t.TeamId).ToListAsync())
            .Concat(matchTeams.Select(t => t.TeamId)).ToHashSet();
        var teams = await db.Teams.AsNoTracking().Where(t => teamIds.Contains(t.TeamId)).ToListAsync();
        var scores = await db.TeamSeasonScores.AsNoTracking().Where(s => s.SeasonId == seasonId).ToDictionaryAsync(s => s.TeamId);

        var rows = teams.Select(t => new SeasonStandingRow { TeamId = t.TeamId, Name = t.Name, Tag = t.Tag, IconUri = t.IconUri }).ToDictionary(r => r.TeamId);
        // Only decided series count; every linked team other than the winner takes a loss.
        foreach (var match in matches.Where(m => m.WinnerId != null))
        {
            foreach (var link in matchTeams.Where(t => t.MatchId == match.MatchId && rows.ContainsKey(t.TeamId)))
            {
                if (link.TeamId == match.WinnerId)
                    rows[link.TeamId].Wins++;
                else
                    rows[link.TeamId].Losses++;
            }
        }
        foreach (var game in games)
        {
            foreach (var link in gameTeams[game.GameId].Where(t => rows.ContainsKey(t.TeamId)))
            {
                if (link.TeamId == game.GameWinnerId)
                    rows[link.TeamId].GameWins++;
                else
                    rows[link.TeamId].GameLosses++;
            }
        }
        // A stored score replaces the counted series wins and losses, but game wins and losses
        // stay counted.
        foreach (var (teamId, score) in scores)
        {
            if (rows.TryGetValue(teamId, out var row))
            {
                row.Wins = score.Wins;
                row.Losses = score.Losses;
            }
        }
        // Example: two teams at 3 wins and 1 loss, one with games 7-5 and one with 8-4; the second
        // ranks higher, with a difference of 4 against 2. The long cast keeps the difference
        // signed; a full tie falls to the lower team id.
        var ranked = rows.Values
            .OrderByDescending(r => r.Wins).ThenBy(r => r.Losses)
            .ThenByDescending(r => (long)r.GameWins - r.GameLosses).ThenBy(r => r.TeamId)
            .ToList();
        // Ranks run from 1 with no shared places, even for ties.
        for (var i = 0; i < ranked.Count; i++)
            ranked[i].Rank = i + 1;
        return ranked;
    });

    /// <summary>
    /// Player totals over the season's finished games (only those of one match when matchId is
    /// given), from their post-game records, most games first.
    /// </summary>
    public Task<List<PlayerSeasonStatsRow>> GetPlayerStatsInSeasonAsync(uint seasonId, uint? matchId = null) => _db.RunAsync(async db =>
    {
        // A null matchId takes all the season's matches; a match from another season gives an
        // empty result.
        var matchIds = await db.Matches.Where(m => m.SeasonId == seasonId && (matchId == null || m.MatchId == matchId)).Select(m => m.MatchId).ToListAsync();
        // Counts games marked complete, unlike standings, which count games that are over and have
        // a winner.
        var games = await db.Games.AsNoTracking().Where(g => matchIds.Contains(g.MatchId) && g.IsComplete).ToDictionaryAsync(g => g.GameId);
        var gameIds = games.Keys.ToList();
        var sides = (await db.TeamsInGames.AsNoTracking().Where(t => gameIds.Contains(t.GameId)).ToListAsync())
            .ToDictionary(t => (t.GameId, t.Position), t => t.TeamId);
        var players = await db.PostGamePlayerInfos.AsNoTracking()
            .Where(p => gameIds.Contains(p.GameId) && p.DataType == PostGameDataType.PostGame).ToListAsync();
        var puuids = players.Select(p => p.PUUID).Distinct().ToList();
        // When a PUUID belongs to several members, the first row found supplies alias, tag and
        // team.
        var members = (await db.TeamMembers.AsNoTracking().Where(m => puuids.Contains(m.PUUID)).ToListAsync())
            .GroupBy(m => m.PUUID).ToDictionary(g => g.Key, g => g.First());

        return players.GroupBy(p => p.PUUID).Select(rows =>
        {
            var list = rows.ToList();
            members.TryGetValue(rows.Key, out var member);
            // A game counts as a win when the team at the player's side position is the game's
            // winner; without a side link it is not a win.
            var wins = list.Count(p => sides.TryGetValue((p.GameId, (uint)p.TeamSide), out var teamId) && games[p.GameId].GameWinnerId == teamId);
            var kills = list.Sum(p => p.Kills);
            var deaths = list.Sum(p => p.Deaths);
            var assists = list.Sum(p => p.Assists);
            return new PlayerSeasonStatsRow
            {
                PUUID = rows.Key,
                Alias = member?.Alias ?? "",
                Tag = member?.Tag ?? "",
                TeamId = member?.TeamId,
                GamesPlayed = list.Count,
                Wins = wins,
                Kills = kills,
                Deaths = deaths,
                Assists = assists,
                Kda = (kills + assists) / (float)Math.Max(deaths, 1),
                AverageCreepScore = list.Average(p => p.CreepScore),
                AverageGold = list.Average(p => p.Gold),
                AverageDamageDealt = list.Average(p => p.DamageDealt),
                AverageVisionScore = list.Average(p => p.VisionScore),
                Champions = list.Where(p => !string.IsNullOrEmpty(p.ChampionIdentifier)).GroupBy(p => p.ChampionIdentifier!)
                    .OrderByDescending(g => g.Count()).Select(g => g.Key).ToList(),
            };
        }).OrderByDescending(r => r.GamesPlayed).ThenBy(r => r.Alias).ToList();
    });

    /// <summary>
    /// One cached snapshot per season with the database version it was built from; every access
    /// locks the dictionary.
    /// </summary>
    private readonly Dictionary<uint, (long Version, SeasonDraftSnapshot Snapshot)> _draftSnapshots = new();

    /// <summary>Drops the season's cached draft snapshot, so the next request builds it anew.</summary>
    public void InvalidateDraftSnapshot(uint seasonId)
    {
        lock (_draftSnapshots)
            _draftSnapshots.Remove(seasonId);
    }

    /// <summary>
    /// The drafts of the season's finished games with the champions' availability: the windows
    /// set by hand, or else, for a champion first seen after the season's oldest patch, a window
    /// from its first-seen patch on. Kept until the database changes or it is invalidated.
    /// </summary>
    public async Task<SeasonDraftSnapshot> GetDraftSnapshotAsync(uint seasonId)
    {
        lock (_draftSnapshots)
        {
            // A hit requires an unchanged version; any database change since the build forces a
            // rebuild.
            if (_draftSnapshots.TryGetValue(seasonId, out var cached) && cached.Version == _db.Version)
                return cached.Snapshot;
        }
        var (version, snapshot) = await _db.RunAsync(async db =>
        {
            // Read before querying, so a change during the build leaves the stored version stale
            // and the next call rebuilds.
            var version = _db.Version;
            var matchIds = await db.Matches.Where(m => m.SeasonId == seasonId).Select(m => m.MatchId).ToListAsync();
            var games = await db.Games.AsNoTracking().Where(g => matchIds.Contains(g.MatchId) && g.IsComplete).OrderBy(g => g.GameId).ToListAsync();
            var gameIds = games.Select(g => g.GameId).ToList();
            var events = await db.PreGameEvents.AsNoTracking().Where(e => gameIds.Contains(e.GameId)).ToListAsync();
            var windows = await ChampionAvailabilityDatabase.GetWindowsAsync(db, seasonId);
            // The oldest parsable patch among the finished games; null when none parses, and then
            // no ledger windows are added.
            var oldest = games.Select(g => ChampionAvailabilityDatabase.TryParsePatch(g.Patch, out var v) ? v : null).OfType<Version>().Min();
            if (oldest != null)
            {
                foreach (var entry in await db.ChampionPatchLedger.AsNoTracking().ToListAsync())
                {
                    // Windows set by hand take precedence. With the oldest game on patch 1.2, a
                    // champion first seen on 1.5 gets a window from 1.5; one seen on 1.2 or
                    // earlier gets none.
                    if (!windows.ContainsKey(entry.ChampionId)
                        && ChampionAvailabilityDatabase.TryParsePatch(entry.FirstSeenPatch, out var firstSeen) && firstSeen > oldest)
                    {
                        windows[entry.ChampionId] = [new ChampionAvailabilityWindow
                        {
                            SeasonId = seasonId,
                            ChampionId = entry.ChampionId,
                            FromPatch = entry.FirstSeenPatch,
                            Source = AvailabilitySource.ledger,
                        }];
                    }
                }
            }
            return (version, new SeasonDraftSnapshot(games, events, new SeasonAvailability(windows)));
        });
        // Stored after the build, which holds no lock; two concurrent builds both run and the last
        // one stored stays.
        lock (_draftSnapshots)
            _draftSnapshots[seasonId] = (version, snapshot);
        return snapshot;
    }
}
