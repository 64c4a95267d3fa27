/*
 * Keeps a per-workspace SQLite file that mirrors hosted league data and points DatabaseController
 * reads at it while hosting is active. BeginAsync deletes any earlier cache file, creates a fresh
 * schema in WAL mode, records the write options under the gate and then redirects reads. EndAsync
 * clears that state first, restores local reads, then releases pooled connections and deletes the
 * file. In between, RebuildFromSnapshot replaces everything, and the Upsert, Remove and post-game
 * methods replay single mutations by deleting matching rows and re-adding them from the DTO. Every
 * write goes through Write, which does nothing while inactive; errors are logged as warnings
 * rather than thrown.
 */
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.PostGame;
using MiviDex.Rpc.Contracts;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services.HostedData;

/// <summary>
/// Web-host-side read copy for hosted league data. Owns the per-workspace SQLite cache file and exposes
/// base-entity upserts; while hosting is active the <see cref="DatabaseController"/> reads are redirected to this file.
/// One cache file per workspace — never mixed with the viewer's local database.
/// </summary>
public sealed class HostedCacheDatabase {
    private readonly DatabaseController _controller;
    private readonly ILogger<HostedCacheDatabase> _logger;
    /// <summary>
    /// Every cache file lives in a "hosted-cache" subfolder, under either the override root or the
    /// configured hosted data path.
    /// </summary>
    private readonly string _cacheRoot;

    // Options for an independent context over the cache file; each write opens and disposes its own connection.
    private Microsoft.EntityFrameworkCore.DbContextOptions<MainDbContext>? _writeOptions;
    /// <summary>
    /// Set together with _writeOptions in BeginAsync and cleared together in EndAsync, always under
    /// _gate.
    /// </summary>
    private string? _cachePath;
    /// <summary>
    /// Guards _writeOptions and _cachePath and serializes all writes; it is never held across an
    /// await.
    /// </summary>
    private readonly object _gate = new();

    /// <summary>
    /// The optional override only changes the root folder; a null value falls back to the
    /// configured hosted data path.
    /// </summary>
    public HostedCacheDatabase(DatabaseController controller, ILogger<HostedCacheDatabase> logger, string? hostedDataRootOverride = null) {
        _controller = controller;
        _logger = logger;
        _cacheRoot = Path.Combine(hostedDataRootOverride ?? MiviDex.Common.Config.ConfigUtils.HostedDataPath, "hosted-cache");
    }

    /// <summary>
    /// True from a successful BeginAsync until EndAsync starts, because only those two methods
    /// change _writeOptions.
    /// </summary>
    public bool IsActive { get { lock (_gate) return _writeOptions != null; } }
    public string? CachePath { get { lock (_gate) return _cachePath; } }

    /// <summary>Create/reset this workspace's cache file and start serving reads from it. Call on connect.</summary>
    public async Task BeginAsync(string workspaceId) {
        // The workspace id becomes a file name, e.g. "a/b" gives "a_b.sqlite", since Sanitize
        // swaps invalid file name characters for '_'.
        var newPath = Path.Combine(_cacheRoot, Sanitize(workspaceId) + ".sqlite");
        string? old;
        // The old path is copied under the lock and used after it is released, because the awaits
        // below cannot run inside a lock.
        lock (_gate) old = _cachePath;

        try {
            Directory.CreateDirectory(_cacheRoot);

            // Fresh file every (re)activation. Close all pooled connections before deleting.
            SqliteConnection.ClearAllPools();
            // When switching workspaces, the previous workspace's file is removed; the same path
            // is handled by the next line.
            if (old != null && !PathEquals(old, newPath)) DeleteDbFile(old);
            // Deleting even the current workspace's file means no rows from an earlier session
            // survive a reactivation.
            DeleteDbFile(newPath);

            var options = BuildOptions(newPath);
            await using (var db = new MainDbContext(options)) {
                await db.Database.EnsureCreatedAsync().ConfigureAwait(false);
                // WAL so readers and this writer can share the file.
                await db.Database.ExecuteSqlRawAsync("PRAGMA journal_mode=WAL;").ConfigureAwait(false);
                // Context disposed here closes its connection before reads are pointed at the file.
            }

            // State is published only after the schema exists, so Write can never open a context
            // over an empty file.
            lock (_gate) {
                _writeOptions = options;
                _cachePath = newPath;
            }

            // Reads move to the cache last, once the file has its schema and the setup context has
            // closed its connection.
            await _controller.RedirectReadsToHostedCacheAsync(newPath).ConfigureAwait(false);
            _logger.LogInformation("[HostedCache] Activated read-side cache for workspace {Ws} at {Path}", workspaceId, newPath);
        }
        catch (Exception ex) {
            // Activation failure is only logged; callers cannot tell from the returned task and
            // can check IsActive instead.
            _logger.LogWarning(ex, "[HostedCache] Failed to activate read-side cache for workspace {Ws}", workspaceId);
        }
    }

    /// <summary>Restore local reads, close/delete the file. Call on disconnect.</summary>
    public async Task EndAsync() {
        string? path;
        // Clearing state before any await turns concurrent writes into no-ops; taking the lock
        // also waits for any write already running.
        lock (_gate) {
            path = _cachePath;
            _writeOptions = null;
            _cachePath = null;
        }
        // Returns at once if no cache was active, e.g. EndAsync called twice.
        if (path == null) return;

        try {
            // Point the read context back at the viewer's own database BEFORE releasing the cache connection,
            // so the read context never ends up holding a closed connection over a missing file.
            await _controller.RestoreLocalReadsAsync().ConfigureAwait(false);
            // Pooled handles must be released before the file can be deleted; DeleteDbFile ignores
            // a delete that still fails.
            SqliteConnection.ClearAllPools();
            DeleteDbFile(path);
            _logger.LogInformation("[HostedCache] Deactivated read-side cache; deleted {Path}", path);
        }
        catch (Exception ex) {
            _logger.LogWarning(ex, "[HostedCache] Failed to tear down read-side cache {Path}", path);
        }
    }

    /// <summary>
    /// Replace the whole cache with the rows of the given snapshot: every covered table is emptied, then the
    /// snapshot's non-deleted rows are inserted.
    /// </summary>
    public void RebuildFromSnapshot(HostedSnapshotDto snapshot) {
        // ExecuteDelete statements run immediately, while the Adds wait for SaveChanges. If
        // SaveChanges throws, the tables stay empty and Write logs the warning.
        Write(db => {
            // Delete every table this snapshot covers (derived data first where FKs would otherwise block the delete).
            db.PreGameEvents.ExecuteDelete();
            db.PostGamePlayerInfos.ExecuteDelete();
            db.PostGameTeamInfos.ExecuteDelete();
            db.PlayerDeaths.ExecuteDelete();
            db.PicksInGames.ExecuteDelete();
            db.TeamsInGames.ExecuteDelete();
            db.Games.ExecuteDelete();
            db.TeamsInMatches.ExecuteDelete();
            db.Matches.ExecuteDelete();
            db.TeamSeasonScores.ExecuteDelete();
            db.TeamsInSeasons.ExecuteDelete();
            db.Seasons.ExecuteDelete();
            db.TeamMembers.ExecuteDelete();
            db.Teams.ExecuteDelete();

            // Soft-deleted rows in the snapshot are skipped, so the cache holds only live rows.
            foreach (var team in snapshot.Teams) if (!team.IsDeleted) db.Teams.Add(HostedEntityHydration.ToTeamData(team, null));
            foreach (var member in snapshot.Members) if (!member.IsDeleted) db.TeamMembers.Add(HostedEntityHydration.ToTeamMember(member, null));
            foreach (var season in snapshot.Seasons)
                if (!season.IsDeleted) { db.Seasons.Add(HostedEntityHydration.ToSeasonData(season)); db.TeamsInSeasons.AddRange(HostedEntityHydration.ToTeamsInSeason(season)); }
            foreach (var match in snapshot.Matches)
                if (!match.IsDeleted) { db.Matches.Add(HostedEntityHydration.ToMatchData(match)); db.TeamsInMatches.AddRange(HostedEntityHydration.ToTeamsInMatch(match)); }
            foreach (var game in snapshot.Games)
                if (!game.IsDeleted) { db.Games.Add(HostedEntityHydration.ToGameData(game)); db.TeamsInGames.AddRange(HostedEntityHydration.ToTeamsInGames(game)); }
            // Team season scores have no IsDeleted check here and are all inserted.
            foreach (var score in snapshot.TeamSeasonScores) db.TeamSeasonScores.Add(HostedEntityHydration.ToTeamSeasonScore(score));
            foreach (var ev in snapshot.DraftEvents) if (!ev.IsDeleted) db.PreGameEvents.Add(HostedEntityHydration.ToPreGameEvent(ev));
            // Post-game units use the same helper as ReplacePostGame, so both paths produce
            // identical rows.
            foreach (var unit in snapshot.PostGames)
                if (!unit.IsDeleted) AddPostGameUnit(db, unit);

            db.SaveChanges();
        });
    }

    // ---------------------------------------------------------------------
    // Incremental upserts — replay base-entity mutations
    // ---------------------------------------------------------------------

    public void UpsertTeam(HostedTeamDto dto) => Write(db => {
        // The DTO's long id is narrowed to the entity's uint key before filtering.
        var id = (uint)dto.TeamId;
        // Delete-then-add gives upsert behaviour: an absent id simply becomes an insert.
        // ExecuteDelete bypasses the change tracker, so the new entity never clashes with a
        // tracked old one.
        db.Teams.Where(t => t.TeamId == id).ExecuteDelete();
        db.Teams.Add(HostedEntityHydration.ToTeamData(dto, null));
        db.SaveChanges();
    });

    public void RemoveTeam(long teamId) => Write(db => {
        var id = (uint)teamId;
        // No SaveChanges is needed, because ExecuteDelete has already run against the file.
        db.Teams.Where(t => t.TeamId == id).ExecuteDelete();
    });

    public void UpsertMember(HostedMemberDto dto) => Write(db => {
        var id = (uint)dto.MemberId;
        db.TeamMembers.Where(m => m.MemberId == id).ExecuteDelete();
        db.TeamMembers.Add(HostedEntityHydration.ToTeamMember(dto, null));
        db.SaveChanges();
    });

    public void RemoveMember(long memberId) => Write(db => {
        var id = (uint)memberId;
        db.TeamMembers.Where(m => m.MemberId == id).ExecuteDelete();
    });

    public void UpsertSeason(HostedSeasonDto dto) => Write(db => {
        var id = (uint)dto.SeasonId;
        // Links are deleted before the season and re-added from the DTO, so the season's team list
        // exactly matches the latest DTO.
        db.TeamsInSeasons.Where(t => t.SeasonId == id).ExecuteDelete();
        db.Seasons.Where(s => s.SeasonId == id).ExecuteDelete();
        db.Seasons.Add(HostedEntityHydration.ToSeasonData(dto));
        db.TeamsInSeasons.AddRange(HostedEntityHydration.ToTeamsInSeason(dto));
        db.SaveChanges();
    });

    public void RemoveSeason(long seasonId) => Write(db => {
        var id = (uint)seasonId;
        db.TeamsInSeasons.Where(t => t.SeasonId == id).ExecuteDelete();
        db.Seasons.Where(s => s.SeasonId == id).ExecuteDelete();
    });

    public void UpsertTeamSeasonScore(HostedTeamSeasonScoreDto dto) => Write(db => {
        var seasonId = (uint)dto.SeasonId;
        var teamId = (uint)dto.TeamId;
        // A score is keyed by the season and team pair, so only that one row is replaced.
        db.TeamSeasonScores.Where(s => s.SeasonId == seasonId && s.TeamId == teamId).ExecuteDelete();
        db.TeamSeasonScores.Add(HostedEntityHydration.ToTeamSeasonScore(dto));
        db.SaveChanges();
    });

    public void RemoveTeamSeasonScore(long seasonId, long teamId) => Write(db => {
        var s = (uint)seasonId; var t = (uint)teamId;
        db.TeamSeasonScores.Where(x => x.SeasonId == s && x.TeamId == t).ExecuteDelete();
    });

    public void UpsertMatch(HostedMatchDto dto) => Write(db => {
        var id = (uint)dto.MatchId;
        db.TeamsInMatches.Where(t => t.MatchId == id).ExecuteDelete();
        db.Matches.Where(m => m.MatchId == id).ExecuteDelete();
        db.Matches.Add(HostedEntityHydration.ToMatchData(dto));
        db.TeamsInMatches.AddRange(HostedEntityHydration.ToTeamsInMatch(dto));
        db.SaveChanges();
    });

    public void RemoveMatch(long matchId) => Write(db => {
        var id = (uint)matchId;
        db.TeamsInMatches.Where(t => t.MatchId == id).ExecuteDelete();
        db.Matches.Where(m => m.MatchId == id).ExecuteDelete();
    });

    public void UpsertGame(HostedGameDto dto) => Write(db => {
        var id = (uint)dto.GameId;
        db.TeamsInGames.Where(t => t.GameId == id).ExecuteDelete();
        db.Games.Where(g => g.GameId == id).ExecuteDelete();
        db.Games.Add(HostedEntityHydration.ToGameData(dto));
        db.TeamsInGames.AddRange(HostedEntityHydration.ToTeamsInGames(dto));
        db.SaveChanges();
    });

    public void RemoveGame(long gameId) => Write(db => {
        var id = (uint)gameId;
        db.TeamsInGames.Where(t => t.GameId == id).ExecuteDelete();
        db.Games.Where(g => g.GameId == id).ExecuteDelete();
    });

    public void UpsertDraftEvent(HostedDraftEventDto dto) => Write(db => {
        // Draft events use a ulong key, unlike the uint keys of the other entities.
        var id = (ulong)dto.EventId;
        db.PreGameEvents.Where(e => e.PreGameEventId == id).ExecuteDelete();
        db.PreGameEvents.Add(HostedEntityHydration.ToPreGameEvent(dto));
        db.SaveChanges();
    });

    public void RemoveDraftEvent(long eventId) => Write(db => {
        var id = (ulong)eventId;
        db.PreGameEvents.Where(e => e.PreGameEventId == id).ExecuteDelete();
    });

    /// <summary>Replace one (<c>GameId</c>, <c>DataType</c>) post-game unit, or only clear it when <c>IsDeleted</c>.</summary>
    public void ReplacePostGame(HostedPostGameDto unit) => Write(db => {
        // Clearing first and re-adding only live units means a unit flagged IsDeleted acts as a
        // removal.
        ClearPostGameRows(db, (uint)unit.GameId, (PostGameDataType)(byte)unit.DataType);
        if (!unit.IsDeleted) AddPostGameUnit(db, unit);
        db.SaveChanges();
    });

    /// <summary>Remove one (<c>GameId</c>, <c>DataType</c>) unit only; other DataTypes for the same game are untouched.</summary>
    public void RemovePostGame(long gameId, int dataType) => Write(db => ClearPostGameRows(db, (uint)gameId, (PostGameDataType)dataType));

    /// <summary>
    /// Player and team info are filtered by both game and data type. Deaths and picks have no data
    /// type, so they are cleared only for PostGame; clearing another type for game 7 leaves game
    /// 7's deaths and picks in place.
    /// </summary>
    private static void ClearPostGameRows(MainDbContext db,
        uint gameId, PostGameDataType dataType) {
        db.PostGamePlayerInfos.Where(p => p.GameId == gameId && p.DataType == dataType).ExecuteDelete();
        db.PostGameTeamInfos.Where(t => t.GameId == gameId && t.DataType == dataType).ExecuteDelete();
        if (dataType == PostGameDataType.PostGame) {
            db.PlayerDeaths.Where(d => d.GameId == gameId).ExecuteDelete();
            db.PicksInGames.Where(k => k.GameId == gameId).ExecuteDelete();
        }
    }

    /// <summary>
    /// Mirrors ClearPostGameRows: deaths and picks are added only for the PostGame type. It only
    /// stages entities, and the caller must call SaveChanges.
    /// </summary>
    private static void AddPostGameUnit(MainDbContext db,
        HostedPostGameDto unit) {
        var gameId = (uint)unit.GameId;
        var dataType = (PostGameDataType)unit.DataType;
        foreach (var p in unit.Players) db.PostGamePlayerInfos.Add(HostedEntityHydration.ToPlayerInfo(p, gameId,
            dataType));
        foreach (var t in unit.Teams) db.PostGameTeamInfos.Add(HostedEntityHydration.ToTeamInfo(t, gameId,
            dataType));
        if (dataType == PostGameDataType.PostGame) {
            foreach (var d in unit.Deaths) db.PlayerDeaths.Add(HostedEntityHydration.ToPlayerDeath(d,
                gameId));
            foreach (var k in unit.Picks) db.PicksInGames.Add(HostedEntityHydration.ToPickInGame(k,
                gameId));
        }
    }

    /// <summary>
    /// Serialized write under the gate; does nothing while inactive. Each write opens its own short-lived context over the file.
    /// </summary>
    private void Write(Action<MainDbContext> action) {
        // The lock is held for the whole database operation, so writes run one at a time and never
        // overlap BeginAsync's state change or EndAsync's teardown.
        lock (_gate) {
            // Writes that arrive before BeginAsync succeeds or after EndAsync starts are silently
            // dropped.
            if (_writeOptions == null) return; // not active
            try {
                using var db = new MainDbContext(_writeOptions);
                action(db);
            }
            catch (Exception ex) {
                // The exception is swallowed, so the affected rows stay out of date until a later
                // upsert or rebuild touches them.
                _logger.LogWarning(ex, "[HostedCache] Cache write failed; aggregate readers may be briefly stale");
            }
        }
    }

    /// <summary>
    /// No connection is shared: each context built from these options opens its own connection to
    /// the file.
    /// </summary>
    private static Microsoft.EntityFrameworkCore.DbContextOptions<MainDbContext> BuildOptions(string path) =>
        new Microsoft.EntityFrameworkCore.DbContextOptionsBuilder<MainDbContext>()
            .UseSqlite("Data Source=" + path)
            .Options;

    private static void DeleteDbFile(string path) {
        // WAL mode keeps "-wal" and "-shm" side files next to the database, so all three are
        // removed.
        foreach (var f in new[] { path, path + "-wal", path + "-shm" }) {
            // Errors such as a file still in use are ignored, and the remaining files are still
            // attempted.
            try { if (File.Exists(f)) File.Delete(f); } catch { /* best-effort */ }
        }
    }

    /// <summary>
    /// Compares full paths case-insensitively, so "Cache/A.sqlite" and "cache/a.sqlite" count as
    /// the same file.
    /// </summary>
    private static bool PathEquals(string a, string b) =>
        string.Equals(Path.GetFullPath(a), Path.GetFullPath(b), StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Only characters the platform rejects in file names are replaced; the rest of the id is kept
    /// as is.
    /// </summary>
    private static string Sanitize(string s) => string.Concat(s.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
}
