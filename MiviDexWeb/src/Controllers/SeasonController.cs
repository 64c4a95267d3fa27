/*
 * Serves the HTTP endpoints for season data: which season is active, a season's matches, teams,
 * standings, player stats, champion availability and icon, and season create, update and delete.
 * Most actions either resolve the active season with GetCurrentSeasonAsync or confirm the given id
 * with SeasonExistsAsync, then hand the work to SeasonDatabase and wrap the result in an HTTP
 * status. Icon uploads are written by the asset manager under a season/<id>/ folder, and the
 * matching hosted URI is then stored on the season row. An optional hosted manual gateway can take
 * over the icon writes instead. TeamDatabase, ChampionAvailabilityDatabase and that gateway are
 * fetched from the request's services inside the actions that use them, not injected through the
 * constructor.
 */
using MiviDex.Common;
using MiviDex.Common.Auth.Filters;
using MiviDex.Common.Config;
using MiviDex.Common.Data;
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Database.Model.Season;
using MiviDex.Common.Database.Model.Team;
using MiviDex.GameLib.PostGame.State;
using MiviDex.Web.Services;
using NordeTecIPC.LeagueBroadcast.Commands;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

namespace MiviDex.Web.Controllers
{
    /// <summary>
    /// All routes hang off api/season/. ASP.NET Core routing prefers literal segments such as
    /// current and summary over the {seasonId} parameter, so a request for current never binds as a
    /// season id. Because of ApiController, a request whose route or body cannot be bound is
    /// answered with 400 before the action body runs.
    /// </summary>
    [ApiController, Route("api/season/")]
    [GenerateTypeScriptApi("SeasonApi", "Season management endpoints")]
    public class SeasonController : Controller
    {
        private readonly ILogger<UtilsController> _logger;
        private readonly SeasonDatabase _seasonDb;
        private readonly IAssetManager _assetManager;
        /// <summary>
        /// Supplies canned player stats for the mock endpoint, so it can answer without touching
        /// the database.
        /// </summary>
        private readonly PostGameMockController _postGameMockController;

        /// <summary>
        /// All four dependencies come from dependency injection. The other services this controller
        /// uses are resolved per request inside the actions.
        /// </summary>
        public SeasonController(
            ILogger<UtilsController> logger,
            SeasonDatabase seasonDatabase,
            IAssetManager assetManager,
            PostGameMockController postGameMockController)
        {
            _logger = logger;
            _seasonDb = seasonDatabase;
            _assetManager = assetManager;
            _postGameMockController = postGameMockController;
        }

        /// <summary>
        /// Retrieves the currently active season.
        /// </summary>
        [ProducesResponseType<SeasonData>(200)]
        [HttpGet("current")]
        public async Task<IActionResult> GetCurrentSeason()
        {
            _logger.LogTrace("Getting current season");
            var currentSeason = await _seasonDb.GetCurrentSeasonAsync();
            // A null result means no season is marked active. Every current/... endpoint answers
            // 404 in that case, not an empty body.
            if (currentSeason is null)
            {
                return NotFound();
            }
            return Ok(currentSeason);
        }

        /// <summary>
        /// Gets the next scheduled Match, the first one on the current season.
        /// </summary>
        [ProducesResponseType<MatchWithGamesAndTeams>(200)]
        [HttpGet("current/match")]
        public async Task<IActionResult> GetCurrentSeasonScheduledMatch()
        {
            _logger.LogTrace("Getting next scheduled Match");
            // The local is named currentSeason, but it holds the next scheduled match of the
            // active season. It is null when there is nothing to return, which gives 404.
            var currentSeason = await _seasonDb.GetNextScheduledMatchinCurrentSeasonAsync();
            if (currentSeason is null)
            {
                return NotFound();
            }

            return Ok(currentSeason);
        }

        /// <summary>
        /// Retrieves the id of the currently active season.
        /// </summary>
        [ProducesResponseType<uint>(200)]
        [HttpGet("current/id")]
        public async Task<IActionResult> GetCurrentSeasonId()
        {
            _logger.LogTrace("Getting current season id");
            var currentSeason = await _seasonDb.GetCurrentSeasonAsync();
            if (currentSeason is null)
            {
                return NotFound();
            }

            // Only the numeric id is returned, not the whole season object.
            return Ok(currentSeason.SeasonId);
        }

        /// <summary>
        /// Sets the currently active season.
        /// </summary>
        [HttpPost("current")]
        public async Task<IActionResult> SetCurrentSeason([FromBody] int newCurrentSeasonId)
        {
            _logger.LogTrace("Setting current season");

            // SetSeasonActive reports its outcome through the returned id, and 0 is read as
            // "nothing changed". A 0 can mean the id was not found, or that the season was already
            // active.
            var seasonId = await _seasonDb.SetSeasonActive((uint)newCurrentSeasonId);

            // check if the request failed silently
            // silent means that the season was not found
            var failedSilently = seasonId == 0;
            if (failedSilently)
            {
                // The current id is re-read to tell those two cases apart. For example, if season
                // 5 is active and 5 is requested, SetSeasonActive gives 0 and the current id is
                // still 5, so the answer is 200. If 9 is requested but does not exist, the current
                // id stays 5, which differs from 9, so the answer is 404.
                var maybeUnchangedCurrentSeasonId = await _seasonDb.GetCurrentSeasonIdAsync();
                if (maybeUnchangedCurrentSeasonId == newCurrentSeasonId)
                {
                    failedSilently = false; // the season was found and set, but we return the same id as current
                }
            }
            if (failedSilently)
            {
                return NotFound();
            }

            return Ok();
        }

        /// <summary>
        /// Only Retrieves team data for all teams associated with the currently active season.
        /// </summary>
        [ProducesResponseType<IEnumerable<TeamData>>(200)]
        [HttpGet("current/teams")]
        public async Task<IActionResult> GetCurrentSeasonTeams()
        {
            _logger.LogTrace("Getting current season teams");
            var currentSeason = await _seasonDb.GetCurrentSeasonAsync();
            if (currentSeason is null)
            {
                return NotFound();
            }

            // The teams are returned as given, with no null check. An active season with no teams
            // therefore yields whatever collection the database returns, not a 404.
            var teams = await _seasonDb.GetAllTeamsInSeasonAsync(currentSeason.SeasonId);
            return Ok(teams);
        }

        /// <summary>
        /// Retrieves team data for all teams associated with the currently active season.
        /// </summary>
        [ProducesResponseType<IEnumerable<TeamWithMembers>>(200)]
        [HttpGet("current/teamswithmembers")]
        public async Task<IActionResult> GetCurrentSeasonTeamsWithMembers()
        {
            _logger.LogTrace("Getting current season teams");
            var currentSeason = await _seasonDb.GetCurrentSeasonAsync();
            if (currentSeason is null)
            {
                return NotFound();
            }

            // Same flow as the plain team list, but each team carries its members.
            var teams = await _seasonDb.GetAllTeamsWithMembersInSeasonAsync(currentSeason.SeasonId);
            return Ok(teams);
        }

        /// <summary>
        /// Retrieves the main icon URL of the currently active season.
        /// </summary>
        [ProducesResponseType<string>(200)]
        [HttpGet("current/icon")]
        public async Task<IActionResult> GetCurrentSeasonIcon()
        {
            _logger.LogTrace("Getting current season icon");
            var currentSeason = await _seasonDb.GetCurrentSeasonAsync();
            if (currentSeason is null)
            {
                return NotFound();
            }

            // IconUri is returned as stored. For seasons without an icon this can be null.
            return Ok(currentSeason.IconUri);
        }

        /// <summary>
        /// Sets the main icon of the current season.
        /// </summary>
        [ProducesResponseType<string>(200)]
        [HttpPut("current/icon")]
        public async Task<IActionResult> SetCurrentSeasonIcon()
        {
            _logger.LogTrace("Setting season icon for current season");

            // EnableBuffering makes the body seekable, so its position can be set back to 0. The
            // rewind lets the body be read from its start even if something earlier in the
            // pipeline already read it.
            if (!Request.Body.CanSeek)
            {
                Request.EnableBuffering();
            }
            Request.Body.Position = 0;

            // The whole body is read as one string. That string is the icon payload handed
            // unchanged to the gateway or the asset manager. It is the same kind of value that
            // CreateOrUpdateSeason passes for data-URL icons.
            var rawRequestBody = await new StreamReader(Request.Body).ReadToEndAsync();

            var season = await _seasonDb.GetCurrentSeasonAsync();
            if (season is null)
            {
                return BadRequest("cannot set season icon: Season not found!");
            }

            // GetService returns null when no gateway is registered, and then the local save path
            // runs. When a gateway is registered and IsHostedManualWriteActive is true, the icon
            // goes only to the gateway. Its returned URI is sent back, and the season row is not
            // updated here.
            var writeGateway = HttpContext.RequestServices.GetService<IHostedManualGateway>();
            if (writeGateway != null && writeGateway.IsHostedManualWriteActive)
            {
                var collectorIconUri = await writeGateway.RouteSetSeasonIconAsync(season.SeasonId, rawRequestBody);
                return Ok(collectorIconUri);
            }

            // The asset manager stores the asset under the name mainIcon in the season/<id>/
            // folder. It returns whether the payload was accepted, and the file extension it used,
            // which the URI below needs.
            var (saved, iconExtension) = await _assetManager.SaveNamedAssetAsync(rawRequestBody, "mainIcon", $"season/{season.SeasonId}/");
            if (!saved)
            {
                return BadRequest("cannot set season icon: Invalid image format");
            }

            // The URI is built from the same id and the returned extension. For example, season 7
            // with extension png becomes RelativeHostedData + /style/season/7/mainIcon.png.
            // SaveSeasonIconAsync builds the same format, so both paths point at the same file
            // name.
            var relativeUri = $"{ConfigUtils.RelativeHostedData}/style/season/{season.SeasonId}/mainIcon.{iconExtension}";
            season.IconUri = relativeUri;

            // When the row update fails, the icon file written above is not removed. The client
            // gets a 500 with no URI.
            var updated = await _seasonDb.UpdateSeasonAsync(season);
            if (!updated)
            {
                return StatusCode(500, "cannot set season icon: Failed to update season in database");
            }
            
            return Ok(relativeUri);
        }

        /// <summary>
        /// Retrieves all seasons.
        /// </summary>
        [ProducesResponseType<IEnumerable<SeasonData>>(200)]
        [HttpGet]
        public async Task<IActionResult> GetAllSeasons()
        {
            _logger.LogTrace("Getting all seasons");
            // withTeams: false keeps the list view light. GetSeasonById asks for the teams.
            var seasons = await _seasonDb.GetAllSeasonsAsync(withTeams: false);
            if (seasons is null)
            {
                return NotFound();
            }

            return Ok(seasons);
        }

        /// <summary>
        /// Retrieves a lightweight summary of all seasons.
        /// </summary>
        [ProducesResponseType<List<SeasonSummaryData>>(200)]
        [HttpGet("summary")]
        public async Task<List<SeasonSummaryData>> GetSeasonSummaries()
        {
            _logger.LogTrace("Getting season summaries");
            // The list is returned directly with no null or empty check, so this endpoint never
            // answers 404.
            var summaries = await _seasonDb.GetSeasonSummariesAsync();
            return summaries;
        }

        /// <summary>
        /// Gets a season by id
        /// </summary>
        [ProducesResponseType<SeasonData>(200)]
        [HttpGet("{seasonId}")]
        public async Task<IActionResult> GetSeasonById(uint seasonId)
        {
            _logger.LogTrace("Getting season by id: {seasonId}", seasonId);
            // Loaded with its teams, so one call gives the client the season and its team list.
            var season = await _seasonDb.GetSeasonAsync(seasonId, withTeams: true);
            if (season is null)
            {
                return NotFound();
            }

            return Ok(season);
        }

        /// <summary>
        /// Gets all Matches in the given season.
        /// </summary>
        [ProducesResponseType<IEnumerable<MatchWithGamesAndTeams>>(200)]
        [HttpGet("{seasonId}/matches")]
        public async Task<IActionResult> GetMatchesInSeason(uint seasonId)
        {
            _logger.LogTrace("Getting matches in season: {seasonId}", seasonId);
            // The existence check runs first. That way an unknown season gives 404 before the
            // match query runs.
            var seasonExists = await _seasonDb.SeasonExistsAsync(seasonId);
            if (!seasonExists)
            {
                return NotFound();
            }

            var matches = await _seasonDb.GetAllMatchesInSeasonAsync(seasonId);
            // A null from the match query is also mapped to 404. An empty result is returned as
            // 200.
            if (matches is null)
            {
                return NotFound();
            }
            return Ok(matches);
        }

        /// <summary>
        /// Gets the number of Matches in the given season.
        /// </summary>
        [ProducesResponseType<uint>(200)]
        [HttpGet("{seasonId}/matches/count")]
        public async Task<IActionResult> GetMatchesInSeasonCount(uint seasonId)
        {
            _logger.LogTrace("Getting matches count in season: {seasonId}", seasonId);
            var seasonExists = await _seasonDb.SeasonExistsAsync(seasonId);
            if (!seasonExists)
            {
                return NotFound();
            }

            // The count is returned even when it is zero. Only a missing season gives 404.
            var matchesCount = await _seasonDb.GetMatchCountInSeasonAsync(seasonId);
            return Ok(matchesCount);
        }

        /// <summary>
        /// Gets all Matches in the given season on the given day.
        /// </summary>
        [ProducesResponseType<IEnumerable<MatchWithGamesAndTeams>>(200)]
        [HttpGet("{seasonId}/matches/day/{day}")]
        public async Task<IActionResult> GetMatchesInSeasonOnDay(uint seasonId, DateTime day)
        {
            _logger.LogTrace("Getting matches in season: {seasonId} on day: {day}", seasonId, day);
            // Unlike the whole-season match list, this does not check that the season exists
            // first. Only a null result from the database gives 404.
            var matches = await _seasonDb.GetAllMatchesInSeasonOnDayAsync(seasonId, day);
            if (matches is null)
            {
                return NotFound();
            }
            return Ok(matches);
        }

        /// <summary>
        /// Gets all teams in the given season.
        /// </summary>
        [ProducesResponseType<IEnumerable<TeamData>>(200)]
        [HttpGet("{seasonId}/teams")]
        public async Task<IActionResult> GetTeamsInSeason(uint seasonId)
        {
            _logger.LogTrace("Getting teams in season: {seasonId}", seasonId);
            // No existence check here either. A null from the database is the only source of 404,
            // and an empty collection still returns 200.
            var teams = await _seasonDb.GetAllTeamsInSeasonAsync(seasonId);
            if (teams is null)
            {
                return NotFound();
            }
            return Ok(teams);
        }

        /// <summary>
        /// Gets all teams with members in the given season.
        /// </summary>
        [ProducesResponseType<IEnumerable<TeamWithMembers>>(200)]
        [HttpGet("{seasonId}/teamswithmembers")]
        public async Task<IActionResult> GetTeamsWithMembersInSeason(uint seasonId)
        {
            _logger.LogTrace("Getting teams with members in season: {seasonId}", seasonId);
            // Same pattern as GetTeamsInSeason, but each team carries its members.
            var teams = await _seasonDb.GetAllTeamsWithMembersInSeasonAsync(seasonId);
            if (teams is null)
            {
                return NotFound();
            }
            return Ok(teams);
        }

        /// <summary>
        /// Gets the current usage counts for a season.
        /// </summary>
        [ProducesResponseType<SeasonUsage>(200)]
        [HttpGet("{seasonId}/usage")]
        public async Task<IActionResult> GetSeasonUsage(uint seasonId)
        {
            // This action writes no trace log. It follows the same existence check, then query,
            // then 200 order as the others.
            var seasonExists = await _seasonDb.SeasonExistsAsync(seasonId);
            if (!seasonExists)
            {
                return NotFound();
            }

            var usage = await _seasonDb.GetSeasonUsageAsync(seasonId);
            return Ok(usage);
        }

        /// <summary>
        /// Gets season standings.
        /// </summary>
        [ProducesResponseType<List<SeasonStandingRow>>(200)]
        [HttpGet("{seasonId}/standings")]
        public async Task<IActionResult> GetSeasonStandings(uint seasonId)
        {
            _logger.LogTrace("Getting standings in season: {seasonId}", seasonId);
            var seasonExists = await _seasonDb.SeasonExistsAsync(seasonId);
            if (!seasonExists)
            {
                return NotFound();
            }

            // The standings rows are returned as the database builds them. This controller does no
            // sorting or shaping.
            var standings = await _seasonDb.GetSeasonStandingsAsync(seasonId);
            return Ok(standings);
        }

        /// <summary>
        /// Gets player statistics for the given season, optionally narrowed to a single match.
        /// </summary>
        [ProducesResponseType<IEnumerable<PlayerSeasonStatsRow>>(200)]
        [HttpGet("{seasonId}/playerstats")]
        [RequiresFeature(Feature.POST_GAME_API)]
        public async Task<IActionResult> GetPlayerStatsInSeason(uint seasonId, [FromQuery] uint? matchId = null)
        {
            // matchId comes from the query string and is optional. When it is absent it is passed
            // on as null to GetPlayerStatsInSeasonAsync, which receives both ids.
            _logger.LogTrace("Getting player stats in season: {seasonId} match: {matchId}", seasonId, matchId);
            var seasonExists = await _seasonDb.SeasonExistsAsync(seasonId);
            if (!seasonExists)
            {
                return NotFound();
            }

            var stats = await _seasonDb.GetPlayerStatsInSeasonAsync(seasonId, matchId);
            return Ok(stats);
        }

        /// <summary>
        /// Bypasses the DB and returns mocked player stats.
        /// </summary>
        [ProducesResponseType<IEnumerable<PlayerSeasonStatsRow>>(200)]
        [HttpGet("{seasonId}/playerstats/mock")]
        [RequiresFeature(Feature.POST_GAME_API)]
        public IActionResult GetMockPlayerStatsInSeason(uint seasonId)
        {
            _logger.LogTrace("Getting mock player stats in season: {seasonId}", seasonId);
            // seasonId is only written to the log. The mock data is the same whichever season is
            // asked for, and no existence check is made.
            return Ok(_postGameMockController.GetPlayerSeasonStats());
        }

        /// <summary>
        /// Gets the champion availability of a season together with the
        /// pick and ban rates of its completed games.
        /// </summary>
        [ProducesResponseType<SeasonAvailabilityView>(200)]
        [HttpGet("{seasonId}/availability")]
        public async Task<IActionResult> GetSeasonAvailability(uint seasonId)
        {
            _logger.LogTrace("Getting draft player statistics for season: {seasonId}", seasonId);
            var seasonExists = await _seasonDb.SeasonExistsAsync(seasonId);
            if (!seasonExists)
            {
                return NotFound();
            }

            // GetRequiredService throws if ChampionAvailabilityDatabase is not registered. Unlike
            // the optional gateway, the availability endpoints cannot run without it.
            var availabilityDb = HttpContext.RequestServices.GetRequiredService<ChampionAvailabilityDatabase>();
            // Two sources feed the response. The snapshot holds the season's availability windows,
            // patches and completed-game pick/ban data. The ledger is keyed by champion id, and
            // each entry carries an alias and a first-seen patch.
            var snapshot = await _seasonDb.GetDraftSnapshotAsync(seasonId);
            var ledger = await availabilityDb.GetLedgerAsync();

            // Every champion that appears anywhere in the snapshot, as a restriction window
            // or in a completed game, is included.
            var championIds = new HashSet<int>();
            // The HashSet removes duplicates. For example, restricted ids {1, 2} and seen ids {2,
            // 3} give the champion set {1, 2, 3}, so champion 2 gets a single entry.
            foreach (var restricted in snapshot.Availability.RestrictedChampionIds)
            {
                championIds.Add(restricted);
            }
            foreach (var seen in snapshot.ChampionIds)
            {
                championIds.Add(seen);
            }

            var championEntries = new List<ChampionAvailabilityEntry>();
            foreach (var championId in championIds)
            {
                // Windows, rates and conflict counts are all looked up per champion from the same
                // snapshot, so every field of an entry comes from one consistent read.
                var windows = snapshot.Availability.WindowsFor(championId);
                var rates = snapshot.RatesFor(championId);
                // The champion cache may return null for an id it does not know. In that case the
                // ledger entry and then the raw id are used for the names below.
                var champion = ChampionDataCache.GetChampionById(championId);
                // TryGetValue leaves ledgerEntry null when the ledger has no row for this id. The
                // ?. accesses below rely on that.
                ledger.TryGetValue(championId, out var ledgerEntry);
                // Fallback example: for id 42 with no cache hit and no ledger row, Alias and Name
                // are both "42" and SquareImg is null. Source comes from the first window, and is
                // unknown when there are no windows.
                championEntries.Add(new ChampionAvailabilityEntry
                {
                    ChampionId = championId,
                    Alias = champion?.Alias ?? ledgerEntry?.Alias ?? championId.ToString(),
                    Name = champion?.Name ?? ledgerEntry?.Alias ?? championId.ToString(),
                    SquareImg = champion?.SquareImg,
                    Source = windows.Count == 0 ? AvailabilitySource.unknown : windows[0].Source,
                    Windows = windows.ToList(),
                    LedgerFirstSeenPatch = ledgerEntry?.FirstSeenPatch,
                    EligibleGames = rates.EligibleGames,
                    PickCount = rates.PickCount,
                    BanCount = rates.BanCount,
                    ConflictGames = snapshot.ConflictingGameIds(championId).Count,
                });
            }

            // Champions are ordered by Name with an ordinal, case-insensitive comparison, so the
            // order does not depend on culture. CompletedGames is the count of the snapshot's
            // completed games, cast to uint. OldestObservedPatch is null when the ledger gives no
            // oldest patch.
            return Ok(new SeasonAvailabilityView
            {
                SeasonId = seasonId,
                SeasonPatches = snapshot.Patches.ToList(),
                OldestObservedPatch = ChampionAvailabilityDatabase
                    .GetOldestObservedPatch(ledger.Values)?.ToString(2),
                CompletedGames = (uint)snapshot.CompletedGames.Count,
                Champions = championEntries
                    .OrderBy(e => e.Name, StringComparer.OrdinalIgnoreCase)
                    .ToList(),
            });
        }

        /// <summary>
        /// Replaces the availability windows for one champion in a season.
        /// </summary>
        [ProducesResponseType<List<ChampionAvailabilityWindow>>(200)]
        [HttpPut("{seasonId}/availability/{championId}")]
        public async Task<IActionResult> SetChampionAvailability(
            uint seasonId, int championId, [FromBody] List<ChampionAvailabilityWindow> windows)
        {
            // Returns 404 for an unknown season before any window is written.
            var seasonExists = await _seasonDb.SeasonExistsAsync(seasonId);
            if (!seasonExists)
            {
                return NotFound();
            }

            var availabilityDb = HttpContext.RequestServices.GetRequiredService<ChampionAvailabilityDatabase>();
            // A null body becomes an empty list. SetWindowsAsync then replaces the champion's
            // windows with none, and the windows it returns are the response body.
            var result = await availabilityDb.SetWindowsAsync(
                seasonId, championId, windows ?? new List<ChampionAvailabilityWindow>());
            // The draft snapshot for this season is invalidated after the write finishes, not
            // before it. GetSeasonAvailability reads availability through that snapshot.
            this._seasonDb.InvalidateDraftSnapshot(seasonId);

            return Ok(result);
        }

        /// <summary>
        /// Removes every availability window a champion has in a season.
        /// </summary>
        [HttpDelete("{seasonId}/availability/{championId}")]
        public async Task<IActionResult> ClearChampionAvailability(uint seasonId, int championId)
        {
            var seasonExists = await _seasonDb.SeasonExistsAsync(seasonId);
            if (!seasonExists)
            {
                return NotFound();
            }

            var availabilityDb = HttpContext.RequestServices.GetRequiredService<ChampionAvailabilityDatabase>();
            // Clears the champion's windows and, like the replace endpoint, invalidates the
            // season's draft snapshot afterwards.
            await availabilityDb.ClearWindowsAsync(seasonId, championId);
            this._seasonDb.InvalidateDraftSnapshot(seasonId);

            return Ok();
        }

        /// <summary>
        /// Sets the score of a team in a season.
        /// </summary>
        [HttpPut("{seasonId}/standings/{teamId}")]
        public async Task<IActionResult> SetSeasonStanding(
            uint seasonId,
            uint teamId,
            [FromBody] TeamScore score)
        {
            // Both the season check and the team check answer a plain 404, so a client cannot tell
            // which id was missing.
            var seasonExists = await _seasonDb.SeasonExistsAsync(seasonId);
            if (!seasonExists)
            {
                return NotFound();
            }

            var teamDb = HttpContext.RequestServices.GetRequiredService<TeamDatabase>();
            // This only checks that the team exists at all, not that it belongs to this season,
            // before UpdateTeamSeasonScore gets the pair.
            var teamExists = await teamDb.GetTeamAsync(teamId) != null;
            if (!teamExists)
            {
                return NotFound();
            }

            await teamDb.UpdateTeamSeasonScore(seasonId, teamId, score);
            return Ok();
        }

        /// <summary>
        /// Updates or creates a season with the provided details.
        /// </summary>
        [ProducesResponseType<uint>(200)]
        [HttpPost]
        public async Task<IActionResult> CreateOrUpdateSeason(
            [FromBody] SeasonData seasonData)
        {
            // One endpoint serves both insert and update. SeasonId 0 means insert, and any other
            // value means update of that id.
            _logger.LogTrace("Add or update season {seasonId}", seasonData.SeasonId);

            // A name that is missing, empty or only whitespace is rejected before anything is
            // written.
            if (string.IsNullOrWhiteSpace(seasonData.SeasonName))
            {
                return BadRequest("cannot save season: Name is required");
            }

            // A base64 data-URL icon is saved by the asset manager and replaced with
            // its hosted URL before the row is stored.
            var pendingIcon = seasonData.IconUri != null && seasonData.IconUri.StartsWith("data:image/")
                ? seasonData.IconUri
                : null;

            // No id yet: insert first (AddSeasonAsync) so the season gets its id, then the
            // icon goes to season/<id>/ and is stored via an update.
            if (seasonData.SeasonId == 0)
            {
                // The data URL is cleared before the insert, so the base64 text is never stored as
                // the icon. The real URI can only be built once the new id exists.
                seasonData.IconUri = null;
                var importedSeasonId = await _seasonDb.AddSeasonAsync(seasonData);

                if (pendingIcon != null)
                {
                    // If the payload is rejected, the season inserted above stays in the database
                    // without an icon, and the client gets 400 instead of the new id.
                    var savedUri = await SaveSeasonIconAsync(importedSeasonId, pendingIcon);
                    if (savedUri == null)
                    {
                        return BadRequest("cannot create season: Invalid image format");
                    }

                    seasonData.IconUri = savedUri;
                    // SeasonId is set from importedSeasonId on seasonData, so this update
                    // targets the new season row.
                    seasonData.SeasonId = importedSeasonId;
                    await _seasonDb.UpdateSeasonAsync(seasonData);
                }

                // The new id is returned whether or not an icon was sent.
                return Ok(importedSeasonId);
            }

            // On update, the icon is saved before the row is written. A rejected payload returns
            // 400 and leaves the stored season untouched.
            if (pendingIcon != null)
            {
                var savedUri = await SaveSeasonIconAsync(seasonData.SeasonId, pendingIcon);
                if (savedUri == null)
                {
                    return BadRequest("cannot update season: Invalid image format");
                }

                seasonData.IconUri = savedUri;
            }

            // An IconUri that is not a data URL, such as an already hosted path, is passed to
            // UpdateSeasonAsync unchanged.
            await _seasonDb.UpdateSeasonAsync(seasonData);
            return Ok(seasonData.SeasonId);
        }

        /// <summary>
        /// Saves a data-URL icon for the given season and returns the hosted URI in the same format
        /// as the icon endpoints, or null if the asset manager rejects it. For example, id 3 with
        /// extension png gives RelativeHostedData + /style/season/3/mainIcon.png.
        /// </summary>
        private async Task<string?> SaveSeasonIconAsync(uint seasonId, string base64Icon)
        {
            var (saved, iconExtension) = await _assetManager
                .SaveNamedAssetAsync(base64Icon, "mainIcon", $"season/{seasonId}/");

            return saved ? $"{ConfigUtils.RelativeHostedData}/style/season/{seasonId}/mainIcon.{iconExtension}" : null;
        }

        /// <summary>
        /// Gets the season icon of a season.
        /// </summary>
        [ProducesResponseType<string>(200)]
        [HttpGet("{seasonId}/icon")]
        public async Task<IActionResult> GetSeasonIcon(uint seasonId)
        {
            _logger.LogTrace("Getting season icon for season: {seasonId}", seasonId);
            // Returns the stored IconUri, which may be null. An unknown season gives 404.
            var season = await _seasonDb.GetSeasonAsync(seasonId, withTeams: true);
            if (season is null)
            {
                return NotFound();
            }
            return Ok(season.IconUri);
        }

        /// <summary>
        /// Sets the main icon of a season.
        /// </summary>
        [ProducesResponseType<string>(200)]
        [HttpPut("{seasonId}/icon")]
        public async Task<IActionResult> SetSeasonIcon(
            uint seasonId)
        {
            // Same flow as SetCurrentSeasonIcon, but for a season chosen by id. An unknown id
            // gives 400, not 404.
            _logger.LogTrace("Setting season icon for season: {seasonId}", seasonId);

            if (!Request.Body.CanSeek)
            {
                Request.EnableBuffering();
            }
            // The body is rewound for the same reason as in SetCurrentSeasonIcon, so the full
            // payload is read from its start.
            Request.Body.Position = 0;

            var rawRequestBody = await new StreamReader(Request.Body).ReadToEndAsync();
            
            var season = await _seasonDb.GetSeasonAsync(seasonId, withTeams: true);
            if (season is null)
            {
                return BadRequest("cannot set season icon: Season not found!");
            }

            var writeGateway = HttpContext.RequestServices.GetService<IHostedManualGateway>();
            // With an active gateway, the upload is handed over and its URI returned. No local
            // file is written and the row is not updated.
            if (writeGateway != null && writeGateway.IsHostedManualWriteActive)
            {
                var collectorIconUri = await writeGateway.RouteSetSeasonIconAsync(season.SeasonId, rawRequestBody);
                return Ok(collectorIconUri);
            }

            var (saved, iconExtension) = await _assetManager.SaveNamedAssetAsync(rawRequestBody, "mainIcon", $"season/{season.SeasonId}/");
            if (!saved)
            {
                return BadRequest("cannot set season icon: Invalid image format");
            }

            // The URI format matches SaveSeasonIconAsync and SetCurrentSeasonIcon.
            var relativeUri = $"{ConfigUtils.RelativeHostedData}/style/season/{season.SeasonId}/mainIcon.{iconExtension}";
            season.IconUri = relativeUri;

            var updated = await _seasonDb.UpdateSeasonAsync(season);
            if (!updated)
            {
                return StatusCode(500, "cannot set season icon: Failed to update season in database");
            }
            
            return Ok(relativeUri);
        }

        /// <summary>
        /// Deletes a season by id.
        /// </summary>
        [HttpDelete("{seasonId}")]
        public async Task<IActionResult> DeleteSeason(uint seasonId)
        {
            _logger.LogTrace("Deleting season: {seasonId}", seasonId);
            // The outcome of DeleteSeasonAsync decides the status. The active season and the last
            // remaining season are refused with 409. Any result value not listed here becomes a
            // bare 500.
            return await _seasonDb.DeleteSeasonAsync(seasonId) switch
            {
                SeasonDatabase.SeasonDeleteResult.Deleted => Ok(),
                SeasonDatabase.SeasonDeleteResult.NotFound => NotFound(),
                SeasonDatabase.SeasonDeleteResult.IsActive => Conflict("cannot delete the season currently being broadcast"),
                SeasonDatabase.SeasonDeleteResult.IsOnlySeason => Conflict("cannot delete the only season"),
                _ => StatusCode(500),
            };
        }
    }
}
