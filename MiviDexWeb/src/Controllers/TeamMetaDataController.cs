/*
 * Exposes an HTTP API for reading and editing teams, their members, colors, icons and per-season
 * scores, with every read and write going through the injected TeamDatabase. Most editing
 * endpoints follow the same pattern: load the team with GetTeamAsync, return 404 if it is missing,
 * change the loaded object, then save it with UpdateTeamAsync. Setting a player display name is
 * gated by the PLAYER_NAMES feature, which is checked by CanSetPlayerDisplayNames;
 * ForbiddenPlayerDisplayNames builds the 403 response. The PATCH endpoint uses the nested
 * Optional* records, where a null property means "leave this value unchanged".
 */
using Microsoft.AspNetCore.Mvc;
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.Member;
using MiviDex.Common.Database.Model.Team;
using System.Drawing;
using System.Text.Json.Serialization;
using MiviDex.Common.JsonConverters;
using Farsight.Auth;
using NordeTecIPC.LeagueBroadcast.Commands;

using ColorUtils = MiviDex.Common.Utils.ColorUtils;

namespace MiviDex.Web.Controllers;

[ApiController]
[Route("api/teams/")]
[Route("api/team/")]
public class TeamMetaDataController : Controller
{
	/// <summary>
	/// The store behind every endpoint; editing endpoints change the loaded TeamWithMembers and
	/// then hand it back to UpdateTeamAsync.
	/// </summary>
	private readonly TeamDatabase _teamDb;
	private readonly ILogger<TeamMetaDataController> _logger;
	/// <summary>
	/// Asked only whether PLAYER_NAMES is enabled, which decides whether member display names may
	/// be set or changed.
	/// </summary>
	private readonly IFeatureProvider _featureProvider;

	public TeamMetaDataController(
		ILogger<TeamMetaDataController> logger,
		TeamDatabase dbContext, IFeatureProvider featureProvider)
	{
		_teamDb = dbContext;
		_logger = logger;
		_featureProvider = featureProvider;
	}

	[HttpGet]
	public async Task<List<TeamData>> GetTeams()
	{
		_logger.LogTrace("Getting teams");
		return await _teamDb.GetActiveTeamsAsync();
	}

	[HttpGet("summary")]
	public async Task<List<TeamSummaryData>> GetTeamSummaries(
		[FromQuery] bool includeInactive = false,
		[FromQuery] uint? seasonId = null,
		[FromQuery] bool onlyInSeason = false)
	{
		_logger.LogTrace("Getting team summaries (includeInactive: {includeInactive}, seasonId: {seasonId}, onlyInSeason: {onlyInSeason})", includeInactive, seasonId, onlyInSeason);
		// All three query flags are passed through unchanged, so their meaning is decided by
		// GetTeamSummariesAsync.
		return await _teamDb.GetTeamSummariesAsync(includeInactive, seasonId, onlyInSeason);
	}

	[HttpGet("{teamid}/usage")]
	public async Task<IActionResult> GetTeamUsage(uint teamid)
	{
		// Checking that the team exists first makes an unknown id return 404 instead of whatever
		// GetTeamUsageAsync returns for it.
		var team = await _teamDb.GetTeamAsync(teamid);
		if (team == null)
		{
			return NotFound();
		}
		var usage = await _teamDb.GetTeamUsageAsync(teamid);
		return Ok(usage);
	}

	[HttpGet("{id}")]
	public async Task<IActionResult> GetTeam(uint id)
	{
		_logger.LogTrace("Getting team {id}", id);
		TeamWithMembers? team = await _teamDb.GetTeamAsync(id);
		if (team == null)
		{
			return NotFound();
		}
		return Ok(team);
	}

	[HttpPost]
	public async Task<IActionResult> AddTeam([FromBody] TeamWithMembers team)
	{
		_logger.LogTrace("Adding team {team}", team);
		if (team == null)
		{
			return BadRequest();
		}

		// Without the feature, the whole add is rejected if any member has a display name that is
		// not blank; names that are only whitespace are allowed through.
		if (!CanSetPlayerDisplayNames() && team.Members.Any(member => !string.IsNullOrWhiteSpace(member.DisplayName)))
		{
			return ForbiddenPlayerDisplayNames();
		}

		var id = await _teamDb.AddTeamAsync(team);
		return Ok(id);
	}

	[HttpPatch("{id}")]
	public async Task<IActionResult> UpdateTeam(uint id, [FromBody] OptionalTeamWithMembers team)
	{
		_logger.LogTrace("Updating team {id}", id);

		// Fields that are null in the body keep their stored values, but a non-null Members list
		// replaces the team's full membership.
		TeamWithMembers existingTeam = await _teamDb.GetTeamAsync(id);
		if (existingTeam == null)
		{
			return NotFound();
		}

		// An empty string is non-null, so it overwrites the stored value rather than being
		// skipped.
		if (team.Name != null)
			existingTeam.Name = team.Name;
		if (team.Tag != null)
			existingTeam.Tag = team.Tag;
		if (team.PrimaryColor != null)
			existingTeam.PrimaryColor = team.PrimaryColor;
		if (team.SecondaryColor != null)
			existingTeam.SecondaryColor = team.SecondaryColor;
		if (team.TertiaryColor != null)
			existingTeam.TertiaryColor = team.TertiaryColor;
		if (team.BackgroundColor != null)
			existingTeam.BackgroundColor = team.BackgroundColor;
		if (team.Description != null)
			existingTeam.Description = team.Description;

		// The icon file is written here, before any member is checked, so a later 403 or 400
		// returns after the file is saved but without the team being updated.
		if(team.IconUri != null && team.IconUri.StartsWith("data") == true)  // only update if this is base64 data, the client will send icon for video stream
		{
			string? fileName = await TeamDatabase.SaveTeamIcon(id, team.IconUri);
			if (string.IsNullOrEmpty(fileName))
			{
				return BadRequest("Could not update team icon");
			}
			team.IconUri = fileName;
			existingTeam.IconUri = fileName;
		}

		if (team.Members != null)
		{
			var canSetPlayerDisplayNames = CanSetPlayerDisplayNames();
			foreach (var member in team.Members)
			{
				// A missing or empty PUUID gets a new GUID, which is written back so the creation
				// and icon steps below use the same value.
				Guid puuid = member.PUUID ?? Guid.Empty;
				if (puuid == Guid.Empty)
				{
					puuid = Guid.NewGuid();
					member.PUUID = puuid;
				}

				// A request member whose MemberId is null matches no stored member, so it is
				// always treated as new.
				var existingMember = existingTeam.Members.FirstOrDefault(m => m.MemberId == member.MemberId);
				if (existingMember == null)
				{
					if (!canSetPlayerDisplayNames && !string.IsNullOrWhiteSpace(member.DisplayName))
					{
						return ForbiddenPlayerDisplayNames();
					}

					// Missing fields default to empty strings, IsActive true and the default
					// TeamMemberRole; the display name is kept only when the feature is enabled.
					var newMember = new TeamMember()
					{
						Alias = member.Alias ?? "",
						TeamId = id,
						PUUID = puuid,
						IsActive = member.IsActive ?? true,
						Tag = member.Tag ?? "",
						FamilyName = member.FamilyName ?? "",
						GivenName = member.GivenName ?? "",
						Role = member.Role.GetValueOrDefault(),
						DisplayName = canSetPlayerDisplayNames ? member.DisplayName : null,
						VideoStreamUrl = member.VideoStreamUrl
					};
					await _teamDb.AddTeamMemberAsync(newMember);
					// The id from AddTeamMemberAsync is copied back to the request member, and
					// existingMember points at the new member so the icon step below applies to
					// it.
					member.MemberId = newMember.MemberId;
					existingMember = newMember;
				}
				else
				{
					// A request that resends the stored display name unchanged is allowed without
					// the feature; the comparison is ordinal, so a change in letter case counts as
					// a change.
					if (!canSetPlayerDisplayNames
						&& member.DisplayName != null
						&& !string.Equals(member.DisplayName, existingMember.DisplayName, StringComparison.Ordinal))
					{
						return ForbiddenPlayerDisplayNames();
					}

					if (member.Alias != null)
					{
						existingMember.Alias = member.Alias;
					}
					// An existing PUUID is never replaced; a supplied one is used only if the
					// stored value is empty.
					if (existingMember.PUUID == Guid.Empty)
					{
						existingMember.PUUID = puuid;
					}
					if (member.Tag != null)
					{
						existingMember.Tag = member.Tag;
					}

					if (member.Role != null)
					{
						existingMember.Role = member.Role.Value;
					}

					if (member.FamilyName != null)
						existingMember.FamilyName = member.FamilyName;

					if (member.GivenName != null)
						existingMember.GivenName = member.GivenName;

					if (canSetPlayerDisplayNames && member.DisplayName != null)
						existingMember.DisplayName = member.DisplayName;

					if (member.IsActive != null)
						existingMember.IsActive = member.IsActive.Value;

					// Sending an empty string clears the stream URL to null, while leaving it out
					// keeps the current URL.
					if (member.VideoStreamUrl != null)
						existingMember.VideoStreamUrl = string.IsNullOrEmpty(member.VideoStreamUrl) ? null : member.VideoStreamUrl;
				}

				if (member.IconUri != null && member.IconUri.StartsWith("data") == true)  // only update if this is base64 data, the client will send icon for video stream
				{
					// The player icon is stored under the team id and the member's PUUID, which
					// may be the one generated above.
					string? fileName = await TeamDatabase.SavePlayerIcon(id, existingMember.PUUID, member.IconUri);
					if (string.IsNullOrEmpty(fileName))
					{
						return BadRequest("Could not update team member icon");
					}
					existingMember.IconUri = fileName;
				}
			}

			//delete any members that are not in the updated team
			foreach (var currentMember in existingTeam.Members)
			{
				// Removal only happens when Members was sent; an empty list removes every existing
				// member.
				if (team.Members.FirstOrDefault(m => m.MemberId == currentMember.MemberId) == null)
				{
					await _teamDb.RemoveTeamMemberAsync(currentMember.MemberId);
				}
			}
		}

		// One save stores both the team fields and the changes made to the loaded member objects.
		await _teamDb.UpdateTeamAsync(existingTeam);
		return Ok(existingTeam);
	}

	[HttpPut("{id}/{memberId}")] //must keep memberId as guid string due to legacy issue
	public async Task<IActionResult> UpdateTeamMember(uint id, string memberId, [FromBody] TeamMember member)
	{
		var team = await _teamDb.GetTeamAsync(id);
		if (team == null)
		{
			return NotFound();
		}
		// Guid.ToString gives the lowercase hyphenated form, so an uppercase or braced memberId
		// does not match and returns 404.
		var existingMember = team.Members.FirstOrDefault(m => m.PUUID.ToString() == memberId);
		if (existingMember == null)
		{
			return NotFound();
		}

		// Unlike PATCH, a null DisplayName in the body still differs from a stored name, so
		// without the feature it returns 403.
		if (!CanSetPlayerDisplayNames()
			&& !string.Equals(member.DisplayName, existingMember.DisplayName, StringComparison.Ordinal))
		{
			return ForbiddenPlayerDisplayNames();
		}

		// The body's values are copied onto the stored member, and then the whole team is saved.
		existingMember.CopyFrom(member);
		await _teamDb.UpdateTeamAsync(team);
		return Ok(existingMember);
	}

	[HttpPut("{teamid}/active/{isactive}")]
	public async Task<IActionResult> SetTeamActive(uint teamid, bool isactive)
	{
		var team = await _teamDb.GetTeamAsync(teamid);
		if (team == null)
		{
			return NotFound();
		}
		team.IsActive = isactive;
		await _teamDb.UpdateTeamAsync(team);
		return Ok(team);
	}

	[HttpPut("{id}/name")]
	public async Task<IActionResult> UpdateTeamName(uint id, [FromBody] string name)
	{
		var team = await _teamDb.GetTeamAsync(id);
		if (team == null)
		{
			return NotFound();
		}
		team.Name = name;
		await _teamDb.UpdateTeamAsync(team);
		return Ok(team);
	}

	[HttpPut("{id}/tag")]
	public async Task<IActionResult> UpdateTeamTag(uint id, [FromBody] string tag)
	{
		var team = await _teamDb.GetTeamAsync(id);
		if (team == null)
		{
			return NotFound();
		}
		team.Tag = tag;
		await _teamDb.UpdateTeamAsync(team);
		return Ok(team);
	}

	[HttpPut("{id}/colors")]
	public async Task<IActionResult> UpdateTeamColors(uint id, [FromBody] List<Color> colors)
	{
		var team = await _teamDb.GetTeamAsync(id);
		if (team == null)
		{
			return NotFound();
		}

		// This check runs after the lookup, so an unknown team returns 404 even with bad colors;
		// entries after the fourth are ignored.
		if (colors == null || colors.Count < 4)
		{
			return BadRequest();
		}
		// The order is fixed: primary, secondary, tertiary, background.
		team.PrimaryColor = ColorUtils.ToRGBA(colors[0]);
		team.SecondaryColor = ColorUtils.ToRGBA(colors[1]);
		team.TertiaryColor = ColorUtils.ToRGBA(colors[2]);
		team.BackgroundColor = ColorUtils.ToRGBA(colors[3]);
		await _teamDb.UpdateTeamAsync(team);
		return Ok(team);
	}

	[HttpPut("{teamid}/icon")]
	public async Task<IActionResult> UpdateTeamIcon(uint teamid)
	{
		var team = await _teamDb.GetTeamAsync(teamid);
		if (team == null)
		{
			return NotFound();
		}

		// Buffering lets the body be rewound to position 0 and read from the start, even if it was
		// read before.
		if (Request.Body.CanSeek == false)
		{
			Request.EnableBuffering();
		}
		Request.Body.Position = 0;
		var stream = new StreamReader(Request.Body);
		// The raw body text is passed on as it is; it is not parsed here.
		var json = await stream.ReadToEndAsync();

		// The gateway is optional; when it is registered and its write mode is active, the icon is
		// routed there and UpdateTeamAsync is not called.
		var hosted = HttpContext.RequestServices.GetService(typeof(IHostedManualGateway)) as IHostedManualGateway;
		if (hosted != null && hosted.IsHostedManualWriteActive)
		{
			team.IconUri = (await hosted.RouteSetTeamIconAsync(teamid, json))!;
		}
		else
		{
			string? fileName = await TeamDatabase.SaveTeamIcon(teamid, json);
			if (string.IsNullOrEmpty(fileName))
			{
				return BadRequest("Could not update team icon");
			}
			team.IconUri = fileName;
			await _teamDb.UpdateTeamAsync(team);
		}

		return Ok(team);
	}

	/// <summary>
	/// The per-member PATCH payload; a null property leaves the matching stored value unchanged.
	/// </summary>
	public record OptionalTeamMember
	{
		public uint? MemberId { get; set; } = null;
		public string? Alias { get; set; } = null;

		/// <summary>
		/// Read from the "puuid" JSON key with GuidJsonConverter.
		/// </summary>
		[JsonConverter(typeof(GuidJsonConverter))]
		[JsonPropertyName("puuid")]
		public Guid? PUUID { get; set; } = null;

		public bool? IsActive { get; set; } = null;

		public string? Tag { get; set; } = null;

		public string? IconUri { get; set; } = null;

		[JsonConverter(typeof(TeamMemberRoleJsonConverter))]
		public TeamMemberRole? Role { get; set; } = null;

		public string? FamilyName { get; set; } = null;

		public string? GivenName { get; set; } = null;

		public string? DisplayName { get; set; } = null;

		public string? VideoStreamUrl { get; set; } = null;
	}

	public record OptionalTeamWithMembers
	{
		public string? Name { get; set; } = null;

		public string? Tag { get; set; } = null;

		public string? IconUri { get; set; } = null;

		public bool? IsActive { get; set; } = null;

		public string? Description { get; set; } = null;

		public string? DisplayName { get; set; } = null;

		/// <summary>
		/// The color is converted by RGBAColorToColorStringJsonConverter into the int RGBA form
		/// used by the stored team.
		/// </summary>
		[JsonConverter(typeof(RGBAColorToColorStringJsonConverter))]
		public int? PrimaryColor { get; set; } = null;

		[JsonConverter(typeof(RGBAColorToColorStringJsonConverter))]
		public int? SecondaryColor { get; set; } = null;

		[JsonConverter(typeof(RGBAColorToColorStringJsonConverter))]
		public int? TertiaryColor { get; set; } = null;

		[JsonConverter(typeof(RGBAColorToColorStringJsonConverter))]
		public int? BackgroundColor { get; set; } = null;

		public IEnumerable<OptionalTeamMember>? Members { get; set; } = null;
	}

	[HttpPut("{teamid}/scores/{seasonid}")]
	public async Task<IActionResult> SetTeamScoresBySeason(uint teamid, uint seasonid, [FromBody] TeamScore scoreData)
	{
		// There is no existence check on the team or season; a 200 is returned once the update
		// call finishes.
		await _teamDb.UpdateTeamSeasonScore(seasonid, teamid, scoreData);
		return Ok();
	}

	[HttpGet("{teamid}/scores")]
	public async Task<IActionResult> GetTeamScores(uint teamid)
	{
		var scoreData = await _teamDb.GetTeamSeasonScoresAsync(teamid);
		// An empty result is reported as "Team not found", so a real team with no season scores
		// also gets 404.
		if (scoreData.Count == 0)
		{
			return NotFound("Team not found");
		}

		return Ok(scoreData);
	}

	[HttpGet("{teamid}/scores/total")]
	public async Task<IActionResult> GetTotalTeamScores(uint teamid)
	{
		var scoreData = await _teamDb.GetTeamSeasonScoresAsync(teamid);
		// With no seasons, this returns 200 with 0 wins and 0 losses, unlike the /scores endpoint.
		// For example, seasons of 3–1 and 2–2 give 5 wins and 3 losses.
		uint totalWins = 0;
		uint totalLosses = 0;
		foreach (var (season, score) in scoreData)
		{
			totalWins += score.Wins;
			totalLosses += score.Losses;
		}

		return Ok(new TeamScore { Wins = totalWins, Losses = totalLosses });
	}

	[HttpGet("{teamid}/scores/{seasonid}")]
	public async Task<IActionResult> GetTeamScoresBySeason(uint teamid, uint seasonid)
	{
		var scoreData = await _teamDb.GetTeamSeasonScore(teamid, seasonid);
		return Ok(scoreData);
	}

	[HttpDelete("{teamid}")]
	public async Task<IActionResult> DeleteTeam(uint teamid)
	{
		// A false result from RemoveTeamAsync is returned as 400 rather than 404.
		var soft_delete_result = await _teamDb.RemoveTeamAsync(teamid);
		if (!soft_delete_result)
		{
			return BadRequest("Could not remove team");
		}
		return Ok();
	}

	private bool CanSetPlayerDisplayNames()
	{
		// This is evaluated on every call; UpdateTeam reads it once and reuses the value for all
		// members.
		return _featureProvider.HasFeature(Feature.PLAYER_NAMES);
	}

	private ObjectResult ForbiddenPlayerDisplayNames()
	{
		// Every display-name rejection in this controller returns this same 403 message.
		return StatusCode(StatusCodes.Status403Forbidden, "Player display names require Basic tier or higher.");
	}
}
