/*
 * Exports a hosted workspace snapshot as a packed archive. It fetches the snapshot, creates a new
 * SQLite database in a unique temp directory, adds every non-deleted entity, and writes team and
 * member icons under per-team asset folders. It then saves once, releases the database file and
 * packs the database and assets to the destination. HostedExportResult counters build up during
 * the pass, are logged, and are returned. The temp directory is removed whether the export
 * succeeds or fails.
 */
using System.Globalization;
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.Game;
using MiviDex.Common.Database.Model.PostGame;
using MiviDex.Common.Database.Model.Season;
using MiviDex.Common.Database.Model.Team;
using MiviDex.Rpc.Contracts;
using MiviDex.Web.Services.HostedData;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services.HostedData;

/// <summary>
/// Counters go up once per top-level entity added, not per child row. For example, PostGameUnits
/// counts each non-deleted post-game record, however many players, teams, deaths or picks it holds.
/// </summary>
public sealed class HostedExportResult
{
    public int Teams { get; set; }

    public int Members { get; set; }

    public int Seasons { get; set; }

    public int TeamSeasonScores { get; set; }

    public int Matches { get; set; }

    public int Games { get; set; }

    public int DraftEvents { get; set; }

    public int PostGameUnits { get; set; }

    /// <summary>
    /// Counts only icons actually written to disk; skipped or failed icons add nothing here.
    /// </summary>
    public int AssetsDownloaded { get; set; }

    public List<string> Warnings { get; } = [];
}

public sealed class HostedWorkspaceExporter
{
    private readonly HostedWorkspaceClient client;
    private readonly HostedAssetCache assetCache;
    private readonly Microsoft.Extensions.Logging.ILogger<HostedWorkspaceExporter> logger;

    public HostedWorkspaceExporter(HostedWorkspaceClient client, HostedAssetCache assetCache, Microsoft.Extensions.Logging.ILogger<HostedWorkspaceExporter> logger)
    {
        this.client = client;
        this.assetCache = assetCache;
        this.logger = logger;
    }

    /// <summary>
    /// Returns the counters only on success; failures in the snapshot fetch, the database build or
    /// packing reach the caller after the temp directory is cleaned up.
    /// </summary>
    public async Task<HostedExportResult> ExportAsync(string workspaceId, string destLbdbPath, System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
    {
        var result = new HostedExportResult();

        // The "N" GUID format gives 32 hex digits with no hyphens, so concurrent exports never
        // share a directory.
        string workspaceDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lb-export-" + System.Guid.NewGuid().ToString("N"));
        System.IO.Directory.CreateDirectory(workspaceDir);
        try
        {
            string sqlitePath = System.IO.Path.Combine(workspaceDir, "db.sqlite");
            string assetsRoot = System.IO.Path.Combine(workspaceDir, "assets");
            // Created up front so the assets folder exists even when no icon is downloaded.
            System.IO.Directory.CreateDirectory(assetsRoot);

            var snapshot = await client.GetSnapshotAsync(workspaceId, ct).ConfigureAwait(false);

            var builder = new DbContextOptionsBuilder<MainDbContext>();
            builder.UseSqlite("Data Source=" + sqlitePath);
            var options = builder.Options;
            MainDbContext db = new MainDbContext(options);
            try
            {
                // The database file is new, so EnsureCreated builds the full schema from the
                // model.
                await db.Database.EnsureCreatedAsync(ct).ConfigureAwait(false);
                await BuildDatabaseAsync(db, workspaceId, snapshot, assetsRoot, result, ct).ConfigureAwait(false);
                // Nothing reaches the database until this single save, so entity order within
                // BuildDatabaseAsync needs no foreign-key sequencing.
                await db.SaveChangesAsync(ct).ConfigureAwait(false);
            }
            finally
            {
                if (db != null)
                {
                    await db.DisposeAsync();
                }
            }
            // Pooled SQLite connections can keep the file open after disposal; clearing them lets
            // packing read the file and cleanup delete it.
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();

            await DatabaseBackupArchive.PackAsync(sqlitePath, assetsRoot, destLbdbPath, ct).ConfigureAwait(false);

            logger.LogInformation("[HostedExport] Exported {Workspace} -> {Dest}: {Teams} teams, {Members} members, {Seasons} seasons, {Scores} standings, {Matches} matches, {Games} games, {Draft} draft events, {PostGame} post-game units, {Assets} icons ({Warnings} warnings)", workspaceId, destLbdbPath, result.Teams, result.Members, result.Seasons, result.TeamSeasonScores, result.Matches, result.Games, result.DraftEvents, result.PostGameUnits, result.AssetsDownloaded, result.Warnings.Count);
            return result;
        }
        finally
        {
            // Cleanup errors are logged at debug level and swallowed, so they neither replace the
            // returned result nor hide an earlier exception.
            try
            {
                System.IO.Directory.Delete(workspaceDir, recursive: true);
            }
            catch (System.Exception ex)
            {
                logger.LogDebug(ex, "[HostedExport] Failed to clean up temp dir {Dir}", workspaceDir);
            }
        }
    }

    /// <summary>
    /// Only queues entities on the context in a fixed order; icons are downloaded one at a time as
    /// each team and member is reached. Standings are copied with no deleted-flag check.
    /// </summary>
    private async Task BuildDatabaseAsync(MainDbContext db, string workspaceId, HostedSnapshotDto snapshot, string assetsRoot, HostedExportResult result, System.Threading.CancellationToken ct)
    {
        foreach (var team in snapshot.Teams)
        {
            if (team.IsDeleted)
            {
                continue;
            }
            uint teamId = (uint)team.TeamId;
            // Team icons use the base name "icon", so team 7 with a PNG ends up at
            // assets/7/icon.png; null means the team is stored without an icon.
            string localIconName = await TryDownloadIconAsync(assetsRoot, workspaceId, teamId, team.IconAssetId, "icon", "Team '" + team.Name + "'", result, ct).ConfigureAwait(false);
            db.Teams.Add(HostedEntityHydration.ToTeamData(team, localIconName));
            result.Teams++;
        }

        foreach (var member in snapshot.Members)
        {
            if (member.IsDeleted)
            {
                continue;
            }
            uint teamId2 = (uint)member.TeamId;
            // The parsed id goes into the file name player_<guid>, so members of one team get
            // separate files in that team's folder.
            Guid playerId = HostedEntityHydration.ParseGuid(member.Puuid);
            string localIconName2 = await TryDownloadIconAsync(assetsRoot, workspaceId, teamId2, member.IconAssetId, $"player_{playerId}", "Member '" + member.Alias + "'", result, ct).ConfigureAwait(false);
            db.TeamMembers.Add(HostedEntityHydration.ToTeamMember(member, localIconName2));
            result.Members++;
        }

        foreach (var season in snapshot.Seasons)
        {
            if (!season.IsDeleted)
            {
                db.Seasons.Add(HostedEntityHydration.ToSeasonData(season));
                result.Seasons++;
                // Team links for a season are added only with a non-deleted season, so skipped
                // seasons leave no link rows.
                db.TeamsInSeasons.AddRange(HostedEntityHydration.ToTeamsInSeason(season));
            }
        }

        foreach (var score in snapshot.TeamSeasonScores)
        {
            db.TeamSeasonScores.Add(new TeamSeasonScore
            {
                SeasonId = (uint)score.SeasonId,
                TeamId = (uint)score.TeamId,
                Wins = (uint)score.Wins,
                Losses = (uint)score.Losses,
            });
            result.TeamSeasonScores++;
        }

        foreach (var match in snapshot.Matches)
        {
            if (!match.IsDeleted)
            {
                db.Matches.Add(HostedEntityHydration.ToMatchData(match));
                result.Matches++;
                db.TeamsInMatches.AddRange(HostedEntityHydration.ToTeamsInMatch(match));
            }
        }

        foreach (var game in snapshot.Games)
        {
            if (!game.IsDeleted)
            {
                db.Games.Add(HostedEntityHydration.ToGameData(game));
                result.Games++;
                db.TeamsInGames.AddRange(HostedEntityHydration.ToTeamsInGames(game));
            }
        }

        foreach (var draftEvent in snapshot.DraftEvents)
        {
            if (!draftEvent.IsDeleted)
            {
                db.PreGameEvents.Add(HostedEntityHydration.ToPreGameEvent(draftEvent));
                result.DraftEvents++;
            }
        }

        foreach (var postGame in snapshot.PostGames)
        {
            if (postGame.IsDeleted)
            {
                continue;
            }
            uint gameId = (uint)postGame.GameId;
            // The (byte) cast keeps the low 8 bits in the default unchecked context before
            // converting to the local enum.
            MiviDex.Common.Database.Model.PostGame.PostGameDataType dataType = (PostGameDataType)(byte)postGame.DataType;
            // Each post-game unit fans out into four tables keyed by its GameId; only player and
            // team info also carry the data type.
            foreach (var player in postGame.Players)
            {
                db.PostGamePlayerInfos.Add(HostedEntityHydration.ToPlayerInfo(player, gameId, dataType));
            }
            foreach (var team2 in postGame.Teams)
            {
                db.PostGameTeamInfos.Add(HostedEntityHydration.ToTeamInfo(team2, gameId, dataType));
            }
            foreach (var death in postGame.Deaths)
            {
                db.PlayerDeaths.Add(HostedEntityHydration.ToPlayerDeath(death, gameId));
            }
            foreach (var pick in postGame.Picks)
            {
                db.PicksInGames.Add(HostedEntityHydration.ToPickInGame(pick, gameId));
            }
            result.PostGameUnits++;
        }
    }

    /// <summary>
    /// Returns the archive-relative icon path, or null when there is no usable icon. Any exception
    /// from the download or the file write becomes a warning plus null, so one bad asset does not
    /// stop the export.
    /// </summary>
    private async Task<string> TryDownloadIconAsync(string assetsRoot, string workspaceId, uint teamId, string? assetIdText, string baseName, string label, HostedExportResult result, System.Threading.CancellationToken ct)
    {
        // A missing or blank asset id means no icon and records no warning.
        if (string.IsNullOrWhiteSpace(assetIdText))
        {
            return null;
        }
        // Non-numeric, zero or negative ids, such as "abc" or "0", are skipped silently as well.
        if (!long.TryParse(assetIdText, NumberStyles.Integer, CultureInfo.InvariantCulture, out long assetId) || assetId <= 0)
        {
            return null;
        }
        try
        {
            (byte[] Bytes, string MimeType)? download = await assetCache.DownloadBytesAsync(assetId, workspaceId, ct).ConfigureAwait(false);
            if (!download.HasValue)
            {
                result.Warnings.Add(label + ": asset " + assetId + " produced no download; exported without an icon");
                return null;
            }
            string ext = ExtForMime(download.Value.MimeType);
            // Icons are grouped by team id, so a team and its members share one folder.
            string teamDir = System.IO.Path.Combine(assetsRoot, teamId.ToString(CultureInfo.InvariantCulture));
            System.IO.Directory.CreateDirectory(teamDir);
            string fileName = baseName + "." + ext;
            await System.IO.File.WriteAllBytesAsync(System.IO.Path.Combine(teamDir, fileName), download.Value.Bytes, ct).ConfigureAwait(false);
            result.AssetsDownloaded++;
            // The stored path is not the temp location: team 7 with image/jpeg under base name
            // "icon" yields cache/teams/7/icon.jpg, matching the folder layout inside assetsRoot.
            return "cache/teams/" + teamId.ToString(CultureInfo.InvariantCulture) + "/" + fileName;
        }
        catch (System.Exception ex)
        {
            result.Warnings.Add(label + ": asset " + assetId + " download failed (" + ex.Message + "); exported without an icon");
            return null;
        }
    }

    /// <summary>
    /// Case-insensitive lookup, so "IMAGE/PNG" still maps to png.
    /// </summary>
    private static readonly Dictionary<string, string> ExtByMime = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { ["image/png"] = "png", ["image/jpeg"] = "jpg", ["image/webp"] = "webp", ["image/gif"] = "gif" };

    /// <summary>
    /// Resolves an extension in three steps: the known-type table, then the MIME subtype, then
    /// "png".
    /// </summary>
    private static string ExtForMime(string mime)
    {
        if (ExtByMime.TryGetValue(mime ?? "", out string ext))
        {
            return ext;
        }
        // For an unlisted type, the last non-empty segment after '/' is used: "image/svg+xml"
        // gives "svg+xml", and "bmp" with no slash gives "bmp".
        string tail = mime?.Split('/', StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
        if (!string.IsNullOrEmpty(tail))
        {
            return tail;
        }
        // Reached for null, empty or "/" input, where splitting leaves no segment.
        return "png";
    }
}
