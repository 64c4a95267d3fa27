/*
 * Replays a backup archive or loose SQLite file into a hosted workspace. The source is extracted
 * to a temporary folder and opened read-only. Every table is loaded into memory and sent as create
 * and update calls through the workspace client, with icons uploaded through the asset cache. The
 * steps run in dependency order because each one resolves source ids through maps filled by
 * earlier steps. A failure on one row becomes a warning on the returned result instead of stopping
 * the run. A live local database can first be snapshotted and packed into a temporary archive,
 * then imported the same way.
 */
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.Game;
using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Database.Model.Member;
using MiviDex.Common.Database.Model.PostGame;
using MiviDex.Common.Database.Model.Season;
using MiviDex.Common.Database.Model.Team;
using MiviDex.Rpc.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services.HostedData;

/// <summary>
/// Reads a .lbdb backup archive or a loose .sqlite database and replays it into a
/// hosted workspace through the hosted workspace RPCs.
///
/// The desktop app can also pack its current local database
/// (ImportFromCurrentLocalDatabaseAsync) and import it through the same code; the only
/// difference is the source file (a live snapshot rather than a .lbdb).
///
/// Idempotency: every command carries an idempotency key derived from the import run
/// and the source entity, so re-running the same import into the same workspace adds
/// nothing.
/// </summary>
public sealed class HostedWorkspaceImporter
{
    /// <summary>
    /// Supported icon MIME types by file extension, for the asset upload phase.
    /// </summary>
    private static readonly Dictionary<string, string> MimeByExtension =
        new(StringComparer.OrdinalIgnoreCase)
        {
            [".png"] = "image/png",
            [".jpg"] = "image/jpeg",
            [".jpeg"] = "image/jpeg",
            [".webp"] = "image/webp",
            [".gif"] = "image/gif",
        };

    /// <summary>
    /// Issues every create, update and list call against the hosted workspace; all replay steps go
    /// through this one client.
    /// </summary>
    private readonly HostedWorkspaceClient _client;
    /// <summary>
    /// Uploads icon bytes and returns numeric asset ids. It must be pointed at the target workspace
    /// before the first upload.
    /// </summary>
    private readonly HostedAssetCache _assetCache;
    private readonly ILogger<HostedWorkspaceImporter> _logger;

    /// <summary>
    /// Optional: when present, an import records the target workspace, the run id and
    /// the source file name as a pending-import marker before replaying, and clears it
    /// on success.
    /// </summary>
    private readonly MiviDex.Common.Config.HostedModeConfig? _modeConfig;

    /// <summary>
    /// Optional: when present, ImportFromCurrentLocalDatabaseAsync can snapshot this
    /// machine's live database (PackCurrentLocalDatabaseAsync) instead of refusing.
    /// </summary>
    private readonly DatabaseController? _databaseController;

    /// <summary>
    /// The last two dependencies default to null, so callers that only import archives can omit
    /// them. Without a database controller, seeding from the local database throws instead of
    /// running.
    /// </summary>
    public HostedWorkspaceImporter(
        HostedWorkspaceClient client,
        HostedAssetCache assetCache,
        ILogger<HostedWorkspaceImporter> logger,
        MiviDex.Common.Config.HostedModeConfig? modeConfig = null,
        DatabaseController? databaseController = null)
    {
        _client = client;
        _assetCache = assetCache;
        _logger = logger;
        _modeConfig = modeConfig;
        _databaseController = databaseController;
    }

    /// <summary>
    /// Extracts the archive at <paramref name="lbdbPath"/>, reads every source table,
    /// uploads the team icons, and replays everything into
    /// <paramref name="workspaceId"/>. Every created entity also gets an idempotency
    /// key (import:&lt;runId&gt;:&lt;entity&gt;:&lt;sourceId&gt;), so a retried import adds
    /// nothing.
    /// </summary>
    public async Task<HostedImportResult> ImportAsync(
        string lbdbPath,
        string workspaceId,
        HostedImportMode mode = HostedImportMode.CreateNew,
        CancellationToken ct = default)
    {
        // Counters and warnings accumulate here across every replay step; the same instance is
        // returned even when some rows failed.
        var result = new HostedImportResult();

        // Only importing into a freshly created workspace is supported.
        if (mode != HostedImportMode.CreateNew)
        {
            // Thrown before any temporary folder is created, so a rejected mode leaves nothing on
            // disk.
            throw new NotSupportedException(
                $"Import mode {mode} is not supported yet (Phase 6 follow-up).");
        }

        // A fresh GUID folder per call keeps concurrent imports from sharing the extracted
        // database or asset files.
        string tempDir = Path.Combine(Path.GetTempPath(), "lb-import-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(tempDir);

        try
        {
            // Fixed names inside the private temp folder; ReplayAsync and the icon lookup only
            // ever see these paths, never the caller's file.
            string dbPath = Path.Combine(tempDir, "db.sqlite");
            string assetsRoot = Path.Combine(tempDir, "assets");

            // A .lbdb backup archive carries the database plus the assets; anything
            // that isn't an archive is treated as a loose DB.
            if (await DatabaseBackupArchive.IsArchiveAsync(lbdbPath, ct).ConfigureAwait(false))
            {
                await DatabaseBackupArchive
                    .ExtractDatabaseAsync(lbdbPath, dbPath, ct)
                    .ConfigureAwait(false);
                await DatabaseBackupArchive
                    .RestoreAssetsAsync(lbdbPath, assetsRoot, ct)
                    .ConfigureAwait(false);
            }
            else
            {
                // A loose database has no assets, so an empty assets folder is created; every icon
                // lookup then misses and yields a warning instead of an exception.
                File.Copy(lbdbPath, dbPath, overwrite: true);
                Directory.CreateDirectory(assetsRoot);
            }

            // Point the asset cache at the target workspace before the first upload.
            _assetCache.SetActiveWorkspace(workspaceId);

            // The import run identity: SHA-256 over workspaceId plus the extracted
            // database bytes, so replaying the same .lbdb into the same workspace
            // regenerates every idempotency key and adds nothing.
            string importRunId = await ComputeImportRunIdAsync(dbPath, workspaceId, ct)
                .ConfigureAwait(false);

            // Record the import as pending before replaying; cleared once the replay
            // succeeds.
            try
            {
                // Marker failures are only logged at debug level and never abort the import. If
                // the replay throws, the marker is left in place because the clear call is only
                // reached on success.
                _modeConfig?.SetPendingImport(
                    workspaceId, importRunId, Path.GetFileName(lbdbPath));
            }
            catch (Exception ex)
            {
                _logger.LogDebug(ex, "[HostedImport] Failed to persist the pending-import marker");
            }

            // Read-only mode keeps the extracted copy from being written to while the tables are
            // read.
            var options = new DbContextOptionsBuilder<MainDbContext>()
                .UseSqlite($"Data Source={dbPath};Mode=ReadOnly")
                .Options;
            await using var db = new MainDbContext(options);

            // All RPC traffic happens here; per-row failures come back as warnings in result,
            // while exceptions from the client propagate out and skip the marker clear.
            await ReplayAsync(db, workspaceId, importRunId, assetsRoot, result, ct).ConfigureAwait(false);

            try { _modeConfig?.ClearPendingImport(); }
            catch (Exception ex)
            {
                _logger.LogDebug(ex, "[HostedImport] Failed to clear the pending-import marker");
            }

            _logger.LogInformation(
                "[HostedImport] Imported into {Workspace}: {Teams} teams, {Members} members, {Seasons} seasons, {Scores} standings, {Matches} matches, {Games} games, {Draft} draft events, {PostGame} post-game units, {Assets} icons ({Warnings} warnings)",
                workspaceId, result.Teams, result.Members, result.Seasons, result.TeamSeasonScores,
                result.Matches, result.Games, result.DraftEvents, result.PostGameUnits,
                result.AssetsUploaded, result.Warnings.Count);

            // The finally block below still runs after this return, so the temp folder is removed
            // on success and on failure alike.
            return result;
        }
        finally
        {
            // Cleanup errors are swallowed so that a locked file cannot mask the import result or
            // the original exception.
            try { Directory.Delete(tempDir, recursive: true); }
            catch (Exception ex)
            {
                _logger.LogDebug(ex, "[HostedImport] Failed to clean up temp dir {Dir}", tempDir);
            }
        }
    }

    /// <summary>
    /// Seeds a workspace from this machine's own database: packs a snapshot of it into a
    /// temporary archive and imports that through <see cref="ImportAsync"/>.
    /// </summary>
    public async Task<HostedImportResult> ImportFromCurrentLocalDatabaseAsync(
        string workspaceId,
        HostedImportMode mode = HostedImportMode.CreateNew,
        CancellationToken ct = default)
    {
        // The archive is created outside ImportAsync's own temp folder, so this method owns it and
        // must delete it itself.
        string tempArchive = await PackCurrentLocalDatabaseAsync(ct).ConfigureAwait(false);
        try
        {
            return await ImportAsync(tempArchive, workspaceId, mode, ct).ConfigureAwait(false);
        }
        finally
        {
            // Runs whether the import succeeds or throws, so the packed snapshot never outlives
            // the call.
            TryDeleteFile(tempArchive);
        }
    }

    /// <summary>
    /// Snapshots the live database into a temporary file and packs it together with
    /// the team assets tree into a temporary .lbdb archive, returning the archive path.
    /// </summary>
    public async Task<string> PackCurrentLocalDatabaseAsync(CancellationToken ct = default)
    {
        // Checked before any temp path is created, so the failure leaves nothing behind.
        if (_databaseController == null)
        {
            throw new InvalidOperationException(
                "Seeding from the local database requires a DatabaseController.");
        }

        // Two independent random names under the temp path: the raw snapshot and the archive
        // packed from it.
        string tempDb = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".sqlite");
        string tempArchive = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".lbdb");

        try
        {
            // Copies the live database to a separate file first, so the archive packer reads a
            // snapshot rather than the live file.
            await _databaseController.SnapshotLocalDatabaseFileAsync(tempDb).ConfigureAwait(false);
            await DatabaseBackupArchive
                .PackAsync(tempDb, DatabaseBackupArchive.DefaultTeamAssetsRoot, tempArchive, ct)
                .ConfigureAwait(false);
            // On success the caller owns the returned archive and must delete it;
            // ImportFromCurrentLocalDatabaseAsync does so in its finally block.
            return tempArchive;
        }
        catch
        {
            // A partly written archive is removed on failure before the exception is rethrown
            // unchanged.
            TryDeleteFile(tempArchive);
            throw;
        }
        finally
        {
            // The intermediate snapshot is always deleted, since its contents now live inside the
            // archive or the pack failed.
            TryDeleteFile(tempDb);
        }
    }

    /// <summary>
    /// Best-effort delete: a missing file is a no-op and any error is only logged, so it is safe to
    /// call from finally blocks.
    /// </summary>
    private void TryDeleteFile(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "[HostedImport] Failed to delete temp file {Path}", path);
        }
    }

    /// <summary>
    /// Team ids 100 and 200 are side sentinels that are passed through unchanged
    /// instead of being mapped.
    /// </summary>
    internal static bool IsSideTeamId(uint sourceTeamId) =>
        sourceTeamId == 100u || sourceTeamId == 200u;

    /// <summary>Reads the source tables and replays them in dependency order. See ImportAsync.</summary>
    private async Task ReplayAsync(
        MainDbContext db,
        string workspaceId,
        string importRunId,
        string assetsRoot,
        HostedImportResult result,
        CancellationToken ct)
    {
        // Source ids resolve to hosted ids through the maps below; an unmapped id
        // resolves to 0 (except the side sentinel team ids).
        string RunKey(string entity, object sourceId) => $"import:{importRunId}:{entity}:{sourceId}";

        // Every source table is read fully into memory before any RPC is sent, so the read-only
        // context is only used for these queries.
        var teams = await db.Teams.ToListAsync(ct).ConfigureAwait(false);
        var members = await db.TeamMembers.ToListAsync(ct).ConfigureAwait(false);
        var seasons = await db.Seasons.ToListAsync(ct).ConfigureAwait(false);
        var seasonTeams = await db.TeamsInSeasons.ToListAsync(ct).ConfigureAwait(false);
        var standings = await db.TeamSeasonScores.ToListAsync(ct).ConfigureAwait(false);
        var matches = await db.Matches.ToListAsync(ct).ConfigureAwait(false);
        var matchTeams = await db.TeamsInMatches.ToListAsync(ct).ConfigureAwait(false);
        var games = await db.Games.ToListAsync(ct).ConfigureAwait(false);
        var gameTeams = await db.TeamsInGames.ToListAsync(ct).ConfigureAwait(false);
        var preGameEvents = await db.PreGameEvents.ToListAsync(ct).ConfigureAwait(false);
        var playerInfos = await db.PostGamePlayerInfos.ToListAsync(ct).ConfigureAwait(false);
        var teamInfos = await db.PostGameTeamInfos.ToListAsync(ct).ConfigureAwait(false);
        var playerDeaths = await db.PlayerDeaths.ToListAsync(ct).ConfigureAwait(false);
        var picks = await db.PicksInGames.ToListAsync(ct).ConfigureAwait(false);

        // Lookups return an empty sequence for a missing key, so a team, season, match or game
        // with no child rows simply iterates nothing below.
        var membersByTeam = members.ToLookup(m => m.TeamId);
        var seasonTeamsBySeason = seasonTeams.ToLookup(x => x.SeasonId);
        var teamsInMatchByMatch = matchTeams.ToLookup(x => x.MatchId);
        var gamesByMatch = games.ToLookup(g => g.MatchId);
        var teamsInGamesByGame = gameTeams.ToLookup(x => x.GameId);

        // Source id → hosted id maps, persisted across batches within the run.
        var teamMap = new Dictionary<uint, long>();
        var seasonMap = new Dictionary<uint, long>();
        var matchMap = new Dictionary<uint, long>();
        var gameMap = new Dictionary<uint, long>();

        // 1. Teams, their members and icons.
        foreach (var team in teams)
        {
            // Runs before the team is created so the asset id can go into the create command. An
            // empty string means no icon.
            string? teamIcon = await TryUploadIconAsync(
                    assetsRoot, team.TeamId, team.IconUri, $"Team '{team.Name}'", result, ct)
                .ConfigureAwait(false);

            // Nullable colours become 0 and a missing description becomes empty; the hosted
            // command has no way to express null for these fields.
            var createTeam = await _client.CreateTeamAsync(new HostedTeamCommandDto
            {
                WorkspaceId = workspaceId,
                IdempotencyKey = RunKey("team", team.TeamId),
                Name = team.Name,
                Tag = team.Tag,
                Description = team.Description ?? "",
                IconAssetId = teamIcon,
                IsActive = team.IsActive,
                PrimaryColor = team.PrimaryColor ?? 0,
                SecondaryColor = team.SecondaryColor ?? 0,
                TertiaryColor = team.TertiaryColor ?? 0,
                BackgroundColor = team.BackgroundColor ?? 0,
            }, ct).ConfigureAwait(false);

            // When a team fails, its members are never attempted and get no warnings of their own,
            // because the loop moves straight to the next team.
            if (!createTeam.Success)
            {
                result.Warnings.Add(
                    $"Team '{team.Name}' (source {team.TeamId}) create failed: {createTeam.ConflictCode}");
                continue;
            }
            long hostedTeamId = createTeam.EntityId;
            teamMap[team.TeamId] = hostedTeamId;
            result.Teams++;

            // Members are created under the hosted id just returned, which is why this loop sits
            // inside the team loop rather than after it.
            foreach (var member in membersByTeam[team.TeamId])
            {
                // Member icons are looked up in the owning team's asset folder, since
                // TryUploadIconAsync builds the path from the team id.
                string? memberIcon = await TryUploadIconAsync(
                        assetsRoot, team.TeamId, member.IconUri, $"Member '{member.Alias}'",
                        result, ct)
                    .ConfigureAwait(false);

                var createMember = await _client.CreateMemberAsync(new HostedMemberCommandDto
                {
                    WorkspaceId = workspaceId,
                    IdempotencyKey = RunKey("member", member.MemberId),
                    TeamId = hostedTeamId,
                    Alias = member.Alias,
                    Puuid = member.PUUID.ToString(),
                    IsActive = member.IsActive,
                    Tag = member.Tag,
                    IconAssetId = memberIcon,
                    Role = (HostedTeamMemberRole)member.Role,
                    FamilyName = member.FamilyName,
                    GivenName = member.GivenName,
                    DisplayName = member.DisplayName ?? "",
                    VideoStreamUrl = member.VideoStreamUrl ?? "",
                }, ct).ConfigureAwait(false);

                if (createMember.Success)
                {
                    result.Members++;
                }
                else
                {
                    result.Warnings.Add(
                        $"Member '{member.Alias}' (source {member.MemberId}) create failed: {createMember.ConflictCode}");
                }
            }
        }

        // 2. Seasons and their team memberships; an active season is activated right
        //    after it is created.
        foreach (var season in seasons)
        {
            var hostedTeamIds = new List<long>();
            // ResolveTeam passes the side sentinels 100 and 200 through, so they can appear here
            // as hosted team ids even though no team was created for them.
            foreach (var pair in seasonTeamsBySeason[season.SeasonId])
            {
                long hostedTeamId = ResolveTeam(pair.TeamId);
                if (hostedTeamId == 0)
                {
                    result.Warnings.Add(
                        $"Season '{season.SeasonName}' (source {season.SeasonId}) references un-imported team {pair.TeamId}; membership skipped");
                    continue;
                }
                // Two source rows resolving to the same hosted id would otherwise list that team
                // twice in the season's TeamIds.
                if (!hostedTeamIds.Contains(hostedTeamId))
                {
                    hostedTeamIds.Add(hostedTeamId);
                }
            }

            // A null start or end date is sent as 0 ticks.
            var createSeason = await _client.CreateSeasonAsync(new HostedSeasonCommandDto
            {
                WorkspaceId = workspaceId,
                IdempotencyKey = RunKey("season", season.SeasonId),
                Name = season.SeasonName,
                StartDateTicks = season.StartDate?.Ticks ?? 0,
                EndDateTicks = season.EndDate?.Ticks ?? 0,
                IconAssetId = "", // source seasons carry no icon
                TeamIds = hostedTeamIds,
            }, ct).ConfigureAwait(false);

            if (!createSeason.Success)
            {
                result.Warnings.Add(
                    $"Season '{season.SeasonName}' (source {season.SeasonId}) create failed: {createSeason.ConflictCode}");
                continue;
            }
            // The season is recorded only after a successful create, so a failed season also drops
            // its standings and the season links of its matches.
            seasonMap[season.SeasonId] = createSeason.EntityId;
            result.Seasons++;

            if (season.IsActive)
            {
                // The result of the activation call is not checked, and seasons are not counted
                // differently for it.
                await _client.SetSeasonActiveAsync(new HostedSeasonActivateDto
                {
                    WorkspaceId = workspaceId,
                    IdempotencyKey = RunKey("season-active", season.SeasonId),
                    SeasonId = createSeason.EntityId,
                }, ct).ConfigureAwait(false);
            }
        }

        // 3. Team-season standings.
        foreach (var score in standings)
        {
            // Standings use teamMap directly instead of ResolveTeam, so rows for the side sentinel
            // ids are skipped here, unlike in seasons, matches and draft events.
            if (!seasonMap.TryGetValue(score.SeasonId, out long hostedSeasonId)
                || !teamMap.TryGetValue(score.TeamId, out long hostedScoreTeamId))
            {
                result.Warnings.Add(
                    $"Team-season score (season {score.SeasonId}, team {score.TeamId}) references an un-imported season or team; skipped");
                continue;
            }

            var saveScore = await _client.SetTeamSeasonScoreAsync(new HostedTeamSeasonScoreCommandDto
            {
                WorkspaceId = workspaceId,
                IdempotencyKey = RunKey("tss", $"{score.SeasonId}:{score.TeamId}"),
                SeasonId = hostedSeasonId,
                TeamId = hostedScoreTeamId,
                Wins = score.Wins,
                Losses = score.Losses,
            }, ct).ConfigureAwait(false);

            if (saveScore.Success)
                result.TeamSeasonScores++;
            else
                result.Warnings.Add(
                    $"Team-season score (season {score.SeasonId}, team {score.TeamId}) failed: {saveScore.ConflictCode}");
        }

        // 4. Matches, created without links, then their games.
        foreach (var match in matches)
        {
            // Links are sent as 0 on this first pass because the next, winner and loser targets
            // may not have hosted ids yet, and 0 is passed as the match id for a create.
            var createMatch = await _client.CreateMatchAsync(BuildMatchCommand(
                match, RunKey("match", match.MatchId), 0, withLinks: false), ct).ConfigureAwait(false);
            if (!createMatch.Success)
            {
                result.Warnings.Add(
                    $"Match '{match.Name}' (source {match.MatchId}) create failed: {createMatch.ConflictCode}");
                continue;
            }
            matchMap[match.MatchId] = createMatch.EntityId;
            result.Matches++;

            // Games are mapped right after their match is created, so gameMap is complete before
            // the draft event and post-game steps read it.
            await ImportGamesAsync(match, createMatch.EntityId).ConfigureAwait(false);
        }

        // 4b. Links (and the active flag) once every match has a hosted id.
        foreach (var match in matches)
        {
            // Matches whose create failed have no hosted id and are skipped silently; their
            // warning was added on the first pass.
            if (!matchMap.TryGetValue(match.MatchId, out long hostedMatchId))
            {
                continue;
            }

            // The update is only sent when at least one link is set. A link whose target failed to
            // import resolves to 0 in the update, so it is dropped without a warning.
            bool hasLinks = match.NextMatchId is > 0
                || match.WinnerNextMatchId is > 0
                || match.LoserNextMatchId is > 0;
            if (hasLinks)
            {
                // A separate "match-links" key is used so this update is not treated as a repeat
                // of the create, which used the "match" key.
                var updateMatch = await _client.UpdateMatchAsync(BuildMatchCommand(
                    match, RunKey("match-links", match.MatchId), hostedMatchId, withLinks: true),
                    ct).ConfigureAwait(false);
                if (!updateMatch.Success)
                {
                    result.Warnings.Add(
                        $"Match '{match.Name}' (source {match.MatchId}) link update failed: {updateMatch.ConflictCode}");
                }
            }

            if (match.IsActive)
            {
                // Activation runs after the link update, once every match exists, and its result
                // is not checked.
                await _client.SetMatchActiveAsync(new HostedMatchActivateDto
                {
                    WorkspaceId = workspaceId,
                    IdempotencyKey = RunKey("match-active", match.MatchId),
                    MatchId = hostedMatchId,
                }, ct).ConfigureAwait(false);
            }
        }

        // 5. Draft events, in source order.
        foreach (var preGameEvent in preGameEvents.OrderBy(e => e.PreGameEventId))
        {
            // Ordering by source event id replays picks and bans in their original sequence, which
            // a hosted draft may depend on.
            if (!gameMap.TryGetValue(preGameEvent.GameId, out long hostedGameId))
            {
                result.Warnings.Add(
                    $"Draft event {preGameEvent.PreGameEventId} references un-imported game {preGameEvent.GameId}; skipped");
                continue;
            }
            // ResolveTeam lets the side sentinels through, so an event with team 100 or 200 is
            // recorded with that raw id.
            long hostedTeamId = ResolveTeam(preGameEvent.TeamId);
            if (hostedTeamId == 0)
            {
                result.Warnings.Add(
                    $"Draft event {preGameEvent.PreGameEventId} references un-imported team {preGameEvent.TeamId}; skipped");
                continue;
            }

            var record = await _client.RecordDraftEventAsync(new HostedRecordDraftEventDto
            {
                WorkspaceId = workspaceId,
                IdempotencyKey = RunKey("draft", preGameEvent.PreGameEventId),
                GameId = hostedGameId,
                ActorPuuid = preGameEvent.ActorPUUID.ToString(),
                TargetActorId = preGameEvent.TargetActorId?.ToString() ?? "",
                EventType = preGameEvent.EventType,
                HeroIdentifier = preGameEvent.HeroIdentifier ?? "",
                HeroId = preGameEvent.HeroId,
                EventTimeTicks = preGameEvent.EventTime.Ticks,
                TeamId = hostedTeamId,
            }, ct).ConfigureAwait(false);

            if (record.Success)
                result.DraftEvents++;
            else
                result.Warnings.Add(
                    $"Draft event {preGameEvent.PreGameEventId} failed: {record.ConflictCode}");
        }

        // 6. Post-game history: one store call per data type present in an imported
        //    game's player and team rows.
        var playerInfosByGame = playerInfos.ToLookup(p => p.GameId);
        var teamInfosByGame = teamInfos.ToLookup(t => t.GameId);
        var deathsByGame = playerDeaths.ToLookup(d => d.GameId);
        var picksByGame = picks.ToLookup(k => k.GameId);

        // Iterates only games that were mapped, so post-game rows of skipped games are dropped
        // without warnings.
        foreach (var pair in gameMap)
        {
            uint sourceGameId = pair.Key;
            long hostedGameId = pair.Value;

            var playersOfGame = playerInfosByGame[sourceGameId].ToList();
            var teamsOfGame = teamInfosByGame[sourceGameId].ToList();
            var deathsOfGame = deathsByGame[sourceGameId].ToList();
            var picksOfGame = picksByGame[sourceGameId].ToList();

            // Unresolvable team rows produce a warning and null; the caller filters the nulls out,
            // so one bad team row does not block the unit.
            HostedPostGameTeamDto? ResolveTeamDto(PostGameTeamInfo t)
            {
                long hostedTeamId = ResolveTeam(t.TeamId);
                if (hostedTeamId == 0)
                {
                    result.Warnings.Add(
                        $"Post-game team for game {sourceGameId}/{t.DataType} references un-imported team {t.TeamId}; row skipped");
                    return null;
                }
                return HostedPostGameMapping.ToTeamDto(t, hostedTeamId);
            }

            // A game with no post-game rows of any kind sends no store call at all.
            if (playersOfGame.Count == 0 && teamsOfGame.Count == 0 &&
                deathsOfGame.Count == 0 && picksOfGame.Count == 0)
            {
                continue;
            }

            // Deaths and picks ride with the Official unit, or with the lowest data
            // type present when there is no Official row.
            var present = playersOfGame.Select(p => p.DataType)
                .Concat(teamsOfGame.Select(t => t.DataType))
                .Distinct()
                .ToList();
            // The list is only empty when deaths or picks exist without any player or team rows.
            // Adding Official ensures one unit is still stored to carry them.
            if (present.Count == 0)
            {
                present.Add(PostGameDataType.Official);
            }
            // For example, if only two non-Official types are present, the one with the smaller
            // integer value gets the deaths and picks, and the other unit gets empty lists, so
            // each appears exactly once.
            PostGameDataType dataType = present.Contains(PostGameDataType.Official)
                ? PostGameDataType.Official
                : present.OrderBy(d => (int)d).First();

            foreach (var type in present)
            {
                // One call per data type, keyed by game and type, for example "postgame" with
                // "41:2" for game 41 and type value 2.
                var storePostGame = await _client.StorePostGameAsync(new HostedStorePostGameDto
                {
                    WorkspaceId = workspaceId,
                    IdempotencyKey = RunKey("postgame", $"{sourceGameId}:{(int)type}"),
                    GameId = hostedGameId,
                    DataType = (HostedPostGameDataType)type,
                    Players = playersOfGame
                        .Where(p => p.DataType == type)
                        .Select(HostedPostGameMapping.ToPlayerDto).ToList(),
                    Teams = teamsOfGame
                        .Where(t => t.DataType == type)
                        .Select(t => ResolveTeamDto(t))
                        .Where(t => t != null)
                        .Select(t => t!)
                        .ToList(),
                    Deaths = type == dataType
                        ? deathsOfGame.Select(HostedPostGameMapping.ToDeathDto).ToList()
                        : new List<HostedPlayerDeathDto>(),
                    Picks = type == dataType
                        ? picksOfGame.Select(HostedPostGameMapping.ToPickDto).ToList()
                        : new List<HostedPickInGameDto>(),
                }, ct).ConfigureAwait(false);

                if (storePostGame.Success)
                    result.PostGameUnits++;
                else
                    result.Warnings.Add(
                        $"Post-game store for game {sourceGameId}/{type} failed: {storePostGame.ConflictCode}");
            }
        }

        // ------------------------------------------------------------------
        // Local helpers (captured state kept inside ReplayAsync).
        // ------------------------------------------------------------------

        long ResolveTeam(uint sourceTeamId) =>
            teamMap.TryGetValue(sourceTeamId, out long hostedId)
                ? hostedId
                : IsSideTeamId(sourceTeamId) ? sourceTeamId : 0;

        // A source id of 0 (also used when the match has no season) and a season that failed to
        // import both resolve to 0.
        long ResolveSeason(uint sourceSeasonId) =>
            sourceSeasonId != 0 && seasonMap.TryGetValue(sourceSeasonId, out long hostedId)
                ? hostedId
                : 0;

        // A null or zero link and a link to a match that failed to import both resolve to 0.
        long ResolveMatch(uint? sourceMatchId) =>
            sourceMatchId is > 0 && matchMap.TryGetValue(sourceMatchId.Value, out long hostedId)
                ? hostedId
                : 0;

        // Used for both the create and the link update, so both passes send the same team slots,
        // name, date, season and best-of values.
        HostedMatchCommandDto BuildMatchCommand(
            MatchData match, string key, long matchId, bool withLinks)
        {
            var teamDtos = new List<HostedMatchTeamDto>();
            foreach (var row in teamsInMatchByMatch[match.MatchId])
            {
                long hostedId = ResolveTeam(row.TeamId);
                if (hostedId == 0)
                {
                    // The create pass reports an unresolved slot; the link pass skips the same
                    // slot silently so the warning is not added twice.
                    if (!withLinks)
                    {
                        result.Warnings.Add(
                            $"Match '{match.Name}' (source {match.MatchId}) references un-imported team {row.TeamId}; slot skipped");
                    }
                    continue;
                }
                teamDtos.Add(new HostedMatchTeamDto
                {
                    TeamId = hostedId,
                    StagePosition = (int)row.StagePosition,
                });
            }

            return new HostedMatchCommandDto
            {
                WorkspaceId = workspaceId,
                IdempotencyKey = key,
                MatchId = matchId,
                Name = match.Name ?? "",
                DateTicks = match.Date?.Ticks ?? 0,
                SeasonId = ResolveSeason(match.SeasonId ?? 0),
                RuleSet = (HostedRuleSet)match.RuleSet,
                BestOf = (int)match.Type,
                OnStage = match.OnStage,
                NextMatchId = withLinks ? ResolveMatch(match.NextMatchId) : 0,
                WinnerNextMatchId = withLinks ? ResolveMatch(match.WinnerNextMatchId) : 0,
                LoserNextMatchId = withLinks ? ResolveMatch(match.LoserNextMatchId) : 0,
                Teams = teamDtos,
            };
        }

        // Captures workspaceId, ct, result and the maps from ReplayAsync. It fills gameMap, which
        // later steps read.
        async Task ImportGamesAsync(MatchData match, long hostedMatchId)
        {
            // Sorting by game number makes sides, metadata and winners go out in game order.
            var sourceGames = gamesByMatch[match.MatchId].OrderBy(g => g.GameNumber).ToList();
            if (sourceGames.Count == 0)
            {
                return;
            }

            // The hosted games of the match already exist after match creation; map the
            // source games onto them by game number.
            var listed = await _client.ListGamesAsync(workspaceId, ct).ConfigureAwait(false);
            var hostedByNumber = listed.Games
                .Where(g => g.MatchId == hostedMatchId)
                .GroupBy(g => g.GameNumber)
                .ToDictionary(g => g.Key, g => g.First());

            foreach (var game in sourceGames)
            {
                // A source game whose number has no hosted counterpart is skipped; the warning
                // includes the best-of value to show how many games the match allows.
                if (!hostedByNumber.TryGetValue(game.GameNumber, out var hostedGame))
                {
                    result.Warnings.Add(
                        $"Match '{match.Name}' game #{game.GameNumber} has no pre-created hosted game (BestOf={(int)match.Type}); skipped");
                    continue;
                }
                gameMap[game.GameId] = hostedGame.GameId;
                result.Games++;

                // Sides first, ordered by source position; the source set replaces the
                // hosted game's sides.
                var sourceSides = teamsInGamesByGame[game.GameId].OrderBy(x => x.Position).ToList();
                if (sourceSides.Count > 0)
                {
                    var sides = new List<HostedGameTeamDto>();
                    bool sideOk = true;
                    foreach (var side in sourceSides)
                    {
                        long hostedId = ResolveTeam(side.TeamId);
                        if (hostedId == 0)
                        {
                            sideOk = false;
                            // A single unresolved side skips the whole side set rather than
                            // sending a partial one.
                            break;
                        }
                        sides.Add(new HostedGameTeamDto { TeamId = hostedId, Position = (int)side.Position });
                    }

                    if (!sideOk)
                    {
                        result.Warnings.Add(
                            $"Game #{game.GameNumber} references an un-imported team in its sides; side set skipped");
                    }
                    else
                    {
                        // Sent only when every side resolved, so the hosted game's sides are
                        // replaced with the full source set or left unchanged.
                        var swap = await _client.SwapGameSidesAsync(new HostedGameSidesDto
                        {
                            WorkspaceId = workspaceId,
                            IdempotencyKey = RunKey("game-sides", game.GameId),
                            GameId = hostedGame.GameId,
                            Teams = sides,
                        }, ct).ConfigureAwait(false);
                        if (!swap.Success)
                        {
                            result.Warnings.Add(
                                $"Game #{game.GameNumber} side set failed: {swap.ConflictCode}");
                        }
                    }
                }

                // Metadata second.
                await _client.UpdateGameAsync(new HostedGameUpdateDto
                {
                    WorkspaceId = workspaceId,
                    IdempotencyKey = RunKey("game-update", game.GameId),
                    GameId = hostedGame.GameId,
                    Patch = game.Patch ?? "",
                    GameTimeSeconds = game.GameTime ?? 0,
                    IsComplete = game.IsComplete,
                    GameDateTicks = game.GameDate?.Ticks ?? 0,
                }, ct).ConfigureAwait(false);
            }

            // Winners last, once every game of the match has its sides and metadata.
            foreach (var game in sourceGames.Where(g =>
                         g.GameWinnerId.HasValue && g.GameWinnerId != 0))
            {
                // Games that got no hosted counterpart above are skipped silently; their warning
                // was already added.
                if (!gameMap.TryGetValue(game.GameId, out long mappedGameId))
                {
                    continue;
                }
                long hostedWinner = ResolveTeam(game.GameWinnerId!.Value);
                if (hostedWinner == 0)
                {
                    result.Warnings.Add(
                        $"Game #{game.GameNumber} winner references un-imported team {game.GameWinnerId.Value}; winner not set");
                    continue;
                }
                var winner = await _client.SetGameWinnerAsync(new HostedGameWinnerDto
                {
                    WorkspaceId = workspaceId,
                    IdempotencyKey = RunKey("game-winner", game.GameId),
                    GameId = mappedGameId,
                    WinnerTeamId = hostedWinner,
                }, ct).ConfigureAwait(false);
                if (!winner.Success)
                {
                    result.Warnings.Add(
                        $"Game #{game.GameNumber} winner set failed: {winner.ConflictCode}");
                }
            }
        }
    }

    /// <summary>
    /// The import run identity: SHA-256 over workspaceId plus the extracted database
    /// bytes, first 16 hex chars.
    /// </summary>
    public static async Task<string> ComputeRunIdAsync(
        string lbdbPath, string workspaceId, CancellationToken ct = default)
    {
        // Same extraction rule as ImportAsync without restoring assets, so the returned id matches
        // the one an import of the same file into the same workspace would use.
        string workDir = Path.Combine(Path.GetTempPath(), "lb-runid-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(workDir);
        try
        {
            string dbPath = Path.Combine(workDir, "db.sqlite");
            if (await DatabaseBackupArchive.IsArchiveAsync(lbdbPath, ct).ConfigureAwait(false))
            {
                await DatabaseBackupArchive.ExtractDatabaseAsync(lbdbPath, dbPath, ct)
                    .ConfigureAwait(false);
            }
            else
            {
                File.Copy(lbdbPath, dbPath, overwrite: true);
            }
            return await ComputeImportRunIdAsync(dbPath, workspaceId, ct).ConfigureAwait(false);
        }
        finally
        {
            // Cleanup errors are ignored so that they cannot replace the computed id or the
            // original exception.
            try { Directory.Delete(workDir, recursive: true); } catch { }
        }
    }

    /// <summary>
    /// Streams the database file through SHA-256, then hashes "&lt;workspaceId&gt;:&lt;lowercase
    /// hex of that hash&gt;" again and keeps the first 16 hex characters (64 bits). The same file
    /// imported into two workspaces therefore gets two different run ids and key sets.
    /// </summary>
    private static async Task<string> ComputeImportRunIdAsync(
        string dbPath, string workspaceId, CancellationToken ct)
    {
        await using var fs = File.OpenRead(dbPath);
        byte[] dbHash = await System.Security.Cryptography.SHA256.HashDataAsync(fs, ct)
            .ConfigureAwait(false);
        string dbHex = Convert.ToHexStringLower(dbHash);
        byte[] runHash = System.Security.Cryptography.SHA256.HashData(
            System.Text.Encoding.UTF8.GetBytes($"{workspaceId}:{dbHex}"));
        return Convert.ToHexStringLower(runHash)[..16];
    }

    /// <summary>
    /// Uploads a team/member icon through the asset cache when the file is present in
    /// the backup and has a supported raster extension. Returns the numeric asset ref
    /// for the icon field, or empty otherwise (with a warning when an icon was set but
    /// could not be imported).
    /// </summary>
    private async Task<string?> TryUploadIconAsync(
        string assetsRoot,
        uint teamId,
        string? iconUri,
        string label,
        HostedImportResult result,
        CancellationToken ct)
    {
        if (string.IsNullOrWhiteSpace(iconUri))
        {
            // No icon set is not an error: an empty asset reference is returned without a warning.
            return "";
        }

        // Backslashes are turned into forward slashes so a Windows-style stored path still yields
        // its last segment. Any directory part of the stored path is ignored.
        string fileName = Path.GetFileName(iconUri.Replace('\\', '/'));
        if (string.IsNullOrEmpty(fileName))
        {
            return "";
        }

        // For example, icon "icons\logo.PNG" on team 12 is looked for at <assetsRoot>/12/logo.PNG,
        // and the case-insensitive map resolves ".PNG" to image/png.
        string filePath = Path.Combine(assetsRoot, teamId.ToString(System.Globalization.CultureInfo.InvariantCulture), fileName);
        if (!File.Exists(filePath))
        {
            result.Warnings.Add($"{label}: icon '{iconUri}' not present in the archive; imported without it");
            return "";
        }

        // Extensions outside the map, such as vector formats, are reported and skipped rather than
        // uploaded.
        if (!MimeByExtension.TryGetValue(Path.GetExtension(filePath), out string? mime))
        {
            result.Warnings.Add(
                $"{label}: icon type '{Path.GetExtension(filePath)}' is not a supported raster format; imported without it");
            return "";
        }

        try
        {
            byte[] bytes = await File.ReadAllBytesAsync(filePath, ct).ConfigureAwait(false);
            // The upload counter only increases after a successful upload. Any read or upload
            // exception is turned into a warning so one icon cannot abort the team or member
            // import.
            long assetId = await _assetCache.UploadAsync(bytes, mime, ct).ConfigureAwait(false);
            result.AssetsUploaded++;
            // Formatted with the invariant culture so the numeric asset id reaches the command
            // without culture-specific formatting.
            return assetId.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (Exception ex)
        {
            result.Warnings.Add($"{label}: icon upload failed ({ex.Message}); imported without it");
            return "";
        }
    }
}
