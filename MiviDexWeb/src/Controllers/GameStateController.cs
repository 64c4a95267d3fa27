/*
 * Serves live in-game state over HTTP: game time, per-team dragon lists, active team indices,
 * per-player tab data and the hero display order. The controller follows the ingame controller's
 * GameStarted and GameEnded events to fetch or drop its state data source, and each endpoint
 * answers 404 while that source is null. The participant endpoints read the current game-info
 * snapshot and match heroes to database team members by alias. They resolve champion, ability and
 * perk assets through several caches, then sort players by the source's hero-name order. That
 * order can be read and replaced through the order endpoints, which pass the new list to
 * SetHeroOrder.
 */
using System.Reactive.Linq;
using MiviDex.Common;
using MiviDex.Common.CommunityDragon.V2;
using MiviDex.Common.Data;
using MiviDex.Common.Database;
using MiviDex.Common.Utils.Collection;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.State;
using MiviDex.GameLib.Ingame.State.Data;
using MiviDex.GameLib.Ingame.State.Transition;
using MiviDex.GameLib.Ingame.Utility;
using MiviDex.Web.Utils;
using NordeTecIPC.LeagueBroadcast.Snapshot;
using Farsight.Extensions;
using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Web.Controllers;

[ApiController]
[Route("api/game/state")]
[ControllerName("GameState")]
[GenerateTypeScriptApi("GameStateApi", description: "Live game state endpoints (requires active game)")]
public class GameStateController : Controller
{
	/// <summary>
	/// Null whenever no game is running. The constructor fills it if a game is already active,
	/// OnGameStarted refreshes it, and OnGameEnded clears it.
	/// </summary>
	private IStateDataSource? _stateDataSource = null;
	IngameController _ingameController;
	TeamDatabase _teamDb;
	GameDatabase _gameDb;
	UniqueChampionData _uniqueChampionData;
	private readonly ILogger<GameStateController> _logger;

	/// <summary>
	/// The TryGetState call after subscribing covers a game that was already running when this
	/// instance was created, since GameStarted would not fire again for it.
	/// </summary>
	public GameStateController(IngameController ingameController, TeamDatabase teamDb, UniqueChampionData uniqueChampionData, GameDatabase gameDb, ILogger<GameStateController> logger)
	{
		_ingameController = ingameController;
		_teamDb = teamDb;
		_gameDb = gameDb;
		_uniqueChampionData = uniqueChampionData;
		_logger = logger;

		_ingameController.GameStarted += OnGameStarted;
		_ingameController.GameEnded += OnGameEnded;
		_ingameController.TryGetState(out _stateDataSource);
	}

	private void OnGameEnded(object? sender, GameLib.Ingame.State.Event.GameEndedEventArgs e)
	{
		_stateDataSource = null;
	}

	/// <summary>
	/// Removing the handlers keeps the ingame controller from holding a reference to this instance
	/// and calling into it after disposal.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Unsubscribe from game events
			_ingameController.GameStarted -= OnGameStarted;
			_ingameController.GameEnded -= OnGameEnded;
		}

		base.Dispose(disposing);
	}

	private void OnGameStarted(object? sender, GameLib.Ingame.State.Event.GameStartedEventArgs e)
	{
		// Only one game session can be active at a time, so we can request the state data source once
		_ingameController.TryGetState(out _stateDataSource);
	}

	[HttpGet("time")]
	[ProducesResponseType<float>(200)]
	public IActionResult GetGameTime()
	{
		if (_stateDataSource == null)
		{
			return NotFound();
		}

		// CurrentGameInfo.Value can be null before the first snapshot arrives. This endpoint
		// answers 404 at once instead of waiting the way GetAllTeamParticipants does.
		var snapshot = _stateDataSource.CurrentGameInfo.Value;
		if (snapshot == null)
		{
			return NotFound();
		}

		return Ok(snapshot.GameTime);
	}

	[HttpGet("team/{teamId}/dragons")]
	[ProducesResponseType<List<string>>(200)]
	public IActionResult GetTeamDragons(byte teamId)
	{

		if (_stateDataSource == null)
		{
			return NotFound();
		}

		// A null result from GetTeam for this id ends in 404, as does a missing data source.
		var dragons = _stateDataSource.TransitionData.GetTeam(teamId);
		if (dragons == null)
		{
			return NotFound();
		}

		return Ok(dragons.Dragons);
	}


	[HttpPatch("team/{teamId}/dragons")]
	public IActionResult UpdateTeamDragons(byte teamId, [FromBody] List<string> dragons)
	{

		if (_stateDataSource == null)
		{
			return NotFound();
		}

		var dragonData = _stateDataSource.TransitionData.GetTeam(teamId);
		if (dragonData == null)
		{
			return NotFound();
		}

		// Clears and refills the existing Dragons list rather than assigning a new one, so the
		// team object keeps the same list instance. Order and duplicates are stored exactly as
		// sent.
		dragonData.Dragons.Clear();
		dragonData.Dragons.AddRange(dragons);

		return Ok();
	}

	[HttpGet("team/all/index")]
	[ProducesResponseType(typeof(IEnumerable<byte>), 200)]
	public IActionResult GetActiveTeams()
	{
		if (_stateDataSource == null)
		{
			return NotFound();
		}

		// Returns the in-game team indices known to the transition data, not database team ids.
		return Ok(_stateDataSource.TransitionData.TeamIds);
	}

	[HttpGet("team/all/participant")]
	[ProducesResponseType<Dictionary<uint, List<TabPlayer>>>(200)]
	public async Task<IActionResult> GetAllTeamParticipants()
	{
		if (_stateDataSource == null)
		{
			return NotFound();
		}

		_logger.LogDebug("Received team participant info request");


		var snapshot = _stateDataSource.CurrentGameInfo.Value;
		try
		{
			// With no snapshot yet, waits for the first non-null one for up to 10 seconds. When
			// Timeout throws TimeoutException, the request ends in 504.
			if (snapshot == null)
			{
				snapshot = await _stateDataSource.CurrentGameInfo
					.Where(g => g != null)
					.Take(1)
					.Timeout(TimeSpan.FromSeconds(10))
					.FirstOrDefaultAsync();
			}
		}
		catch (TimeoutException)
		{
			_logger.LogWarning("Timed out waiting for GameInfo snapshot");
			return StatusCode(504);
		}
		_logger.LogTrace("GameInfo received ");

		// FirstOrDefaultAsync gives null if the sequence completes without a value, which ends in
		// 404.
		if (snapshot == null) return NotFound();



		var teamMetaData = await _teamDb.GetCurrentlyPlayingTeamsAsync();

		Dictionary<uint, List<TabPlayer>> participantData = [];

		// Make them load
		_stateDataSource.ChampionCache?.Initialize(_stateDataSource.MajorMinorGameVersion, snapshot.Heroes ?? new List<AIHeroClient>());

		// arrayPos advances once per team record. The first playing team maps to
		// GetTeamIndexFromArrayIndex(0), the second to (1), so the order returned by
		// GetCurrentlyPlayingTeamsAsync decides the pairing.
		short arrayPos = 0;
		foreach (var metaData in teamMetaData)
		{
			var teamId = metaData.TeamId;
			var teamIndex = IngameUtils.GetTeamIndexFromArrayIndex(arrayPos++);

			var heroes = snapshot.Heroes?
					.Where(hero => hero.Info.Team == teamIndex) // Order not preserved in team lists
					.Select(hero =>
					{
						// The member is matched when their alias equals the full in-game name
						// including the tag. With no match, Id is Guid.Empty and the given and
						// family names are empty. Splitting "Name#TAG" gives PlayerName "Name" and
						// PlayerHashtag "TAG"; a name without '#' gives an empty hashtag.
						var dbMember = metaData.Members.FirstOrDefault(m => m.Alias == hero.Info.Name);
						var split = hero.Info.Name.Split('#');
						// Null when the champion identifier is not in the cache. The later '!'
						// only silences the nullability warning, so ChampionAssets can still be
						// null.
						var championAssets = ChampionDataCache.AllLatest.GetValueOrDefault(hero.Common.Identifier ?? "");

						// An ability icon path such as "a/b/Foo_Q.dds" becomes "foo_q.png" for
						// matching. The champion's spell assets are tried first, then
						// ChampionCache by hero identifier. Level, health, resource and respawn
						// fields are copied or derived from the same hero record.
						var player = new TabPlayer
						{
							Id = dbMember?.PUUID ?? Guid.Empty,
							Name = hero.Info.Name ?? "",
							PlayerName = split.ElementAtOrDefault(0) ?? "",
							PlayerHashtag = split.ElementAtOrDefault(1) ?? "",
							GivenName = dbMember?.GivenName ?? "",
							FamilyName = dbMember?.FamilyName ?? "",
							ChampionAssets = championAssets?.ToSimpleChampionData()!,
							Abilities = (hero.Spells?.GetAbilitySpells()
									.Select((ability, index) =>
									{

										// Replace extention on ability icon
										var icon = ability.Icon?
											.Split('/').Last()
											.Replace(".dds", ".png").ToLowerInvariant() ?? "";

											// Try to find the ability asset in the champion assets cache
											var assets = championAssets?.Spells.FirstOrDefault(a => a.IconName.Equals(icon, StringComparison.OrdinalIgnoreCase));

										// If not found, we can try to find it in the state data source's queue cache, which should have assets for all champions in queue, including the hero
										assets ??= _stateDataSource.ChampionCache?.FindAbilityAssetByIcon(hero.Common.Identifier ?? "", icon);

										// If still not found, we can try to find it in the summoner spell data cache, which should have assets for all summoner spells, including D and F
										if (ability.Index is (ushort)SpellSlotIndex.D or (ushort)SpellSlotIndex.F)
										{
											// The summoner-spell lookup gets the raw icon path,
											// not the normalised file name used above.
											var summonerSpell = SummonerSpellDataCache.GetSpellByIcon(_stateDataSource.MajorMinorGameVersion, ability.Icon ?? "");
											// For D and F slots this replaces whatever the
											// champion caches found. It becomes null when the
											// summoner-spell cache has no match.
											assets = summonerSpell != null ? new ChampionAbilityData
											{
												IconAsset = summonerSpell.LocalAsset,
												SpellName = summonerSpell.Name,
											} : null;
										}

										// ReadyAt prefers the charge refill time when the ability
										// uses charges and none remain, then ReadyAt if it is
										// positive, else 0. For example, AmmoCount 0, AmmoReadyAt
										// 312 and ReadyAt 0 give 312.
										return new IngameAbilityInfo
										{
											Identifier = ability.Name ?? "",
											Charges = (int)ability.AmmoCount,
											ReadyAt = ability.AmmoReadyAt > 0 && ability.AmmoCount == 0 ? ability.AmmoReadyAt : ability.ReadyAt > 0 ? ability.ReadyAt : 0,
											DisplayName = ability.Name ?? "",
											Level = (int)ability.Level,
											Slot = (SpellSlotIndex)(short)ability.Index,
											TotalCooldown = ability.GetMaxCooldown(),
											Assets = assets
										};
									}) ?? []).ToList(),
							Perks = (hero.Perks?
								.Select(perk => PerkInfoCacheV2.GetPerk((int)perk.Id))
								.Where(perk => perk is not null) ??
								[])
								.NotNull().ToList(),
							Health = new IngameHealthData
							{
								Current = hero.Common.Health,
								Max = hero.Common.MaxHealth
							},
							Resource = new IngameResourceData
							{
								Current = hero.Resource,
								Max = hero.MaxResource,
								Type = hero.ResourceType.Parse()
							},
							StacksData = _uniqueChampionData.TryGetStacksForChampion(hero, out var stacksData) ? stacksData : null,
							HasBaron = _stateDataSource.ObjectiveBuffs.HasBaron(hero, snapshot.GameTime),
							HasElder = _stateDataSource.ObjectiveBuffs.HasElder(hero, snapshot.GameTime),
							Level = (byte)hero.Common.Level,
							Experience = new IngameExperienceData(
								_uniqueChampionData.GetXpNeededForLevel(hero.Common.Level),
								hero.Experience,
								_uniqueChampionData.GetXpNeededForLevel(hero.Common.Level + 1)
							),
							RespawnAt = hero.RespawnTime > 0 ? snapshot.GameTime + hero.RespawnTime : 0,
						};


						// RespawnAt in the initializer is an absolute game time: GameTime 600 and
						// RespawnTime 25 give 625, and 0 means alive.
						return player;
					});

			// Players are sorted by OrderedHeroNames. If the snapshot has no hero list, the team
			// gets an empty list.
			var list = (heroes != null ? IngameUtils.OrderPlayers(heroes, _stateDataSource.OrderedHeroNames) : null) ?? new List<TabPlayer>();


			// If two team records share a TeamId, the later one overwrites the earlier entry.
			participantData[teamId] = list;
		}

		return Ok(participantData);
	}

	[HttpGet("team/{teamId}/participant")]
	[ProducesResponseType<List<TabPlayer>>(200)]
	public async Task<IActionResult> GetTeamParticipants(uint teamId)
	{
		if (_stateDataSource == null)
		{
			return NotFound();
		}


		// Unlike the all-teams endpoint, this one does not wait for a snapshot and answers 404 at
		// once.
		var snapshot = _stateDataSource.CurrentGameInfo.Value;
		if (snapshot == null) return NotFound();

		// Members for alias matching come from this team's database record. A team id unknown to
		// the database ends in 404.
		var metaData = await _teamDb.GetTeamAsync(teamId);
		if (metaData == null) return NotFound();

		// The in-game team index follows the order of the currently playing teams, as in GetAllTeamParticipants.
		var arrayPos = (await _teamDb.GetCurrentlyPlayingTeamsAsync()).ToList().FindIndex(t => t.TeamId == teamId);
		// A known team that is not currently playing gets 200 with an empty list, not 404.
		if (arrayPos < 0) return Ok(new List<TabPlayer>());
		var teamIndex = IngameUtils.GetTeamIndexFromArrayIndex((short)arrayPos);

		// Make them load
		_stateDataSource.ChampionCache?.Initialize(_stateDataSource.MajorMinorGameVersion, snapshot.Heroes ?? new List<AIHeroClient>());

		var participants = snapshot.Heroes?
					.Where(hero => hero.Info.Team == teamIndex)
					.Select(hero =>
					{
						var dbMember = metaData.Members.FirstOrDefault(m => m.Alias == hero.Info.Name);
						var split = hero.Info.Name.Split('#');
						var championAssets = ChampionDataCache.AllLatest.GetValueOrDefault(hero.Common.Identifier ?? "");


						// Built the same way as in GetAllTeamParticipants, except that abilities
						// come from GetHeroSpells rather than GetAbilitySpells.
						var player = new TabPlayer
						{
							Id = dbMember?.PUUID ?? Guid.Empty,
							Name = hero.Info.Name,
							PlayerName = split.ElementAtOrDefault(0) ?? "",
							PlayerHashtag = split.ElementAtOrDefault(1) ?? "",
							GivenName = dbMember?.GivenName ?? "",
							FamilyName = dbMember?.FamilyName ?? "",
							ChampionAssets = championAssets?.ToSimpleChampionData()!,
							Abilities = (hero.Spells?.GetHeroSpells()
								.Select((ability, index) =>
								{

									// Replace extention
									var icon = ability.Icon?
										.Split('/').Last()
										.Replace(".dds", ".png").ToLowerInvariant() ?? "";

										// Try to find the ability asset in the champion assets cache, then in the state data source's queue cache
										var assets = championAssets?.Spells.FirstOrDefault(a => a.IconName.Equals(icon, StringComparison.OrdinalIgnoreCase));

										assets ??= _stateDataSource.ChampionCache?.FindAbilityAssetByIcon(hero.Common.Identifier ?? "", icon);

										// If still not found, we can try to find it in the summoner spell data cache, which should have assets for all summoner spells, including D and F
										if (ability.Index is (ushort)SpellSlotIndex.D or (ushort)SpellSlotIndex.F)
									{
										var summonerSpell = SummonerSpellDataCache.GetSpellByIcon(_stateDataSource.MajorMinorGameVersion, ability.Icon ?? "");
										assets = summonerSpell != null ? new ChampionAbilityData
										{
											IconAsset = summonerSpell.LocalAsset,
											SpellName = summonerSpell.Name,
										} : null;
									}

									return new IngameAbilityInfo
									{
										Identifier = ability.Name ?? "",
										Charges = (int)ability.AmmoCount,
										ReadyAt = ability.AmmoReadyAt > 0 && ability.AmmoCount == 0 ? ability.AmmoReadyAt : ability.ReadyAt > 0 ? ability.ReadyAt : 0,
										DisplayName = ability.Name ?? "",
										Level = (int)ability.Level,
										Slot = (SpellSlotIndex)(short)ability.Index,
										TotalCooldown = ability.GetMaxCooldown(),
										Assets = assets
									};
								}) ?? []).ToList(),
							Perks = (hero.Perks?
								.Select(perk => PerkInfoCacheV2.GetPerk((int)perk.Id))
								.Where(perk => perk is not null) ??
								[])
								.NotNull().ToList(),
							Health = new IngameHealthData
							{
								Current = hero.Common.Health,
								Max = hero.Common.MaxHealth
							},
							Resource = new IngameResourceData
							{
								Current = hero.Resource,
								Max = hero.MaxResource,
								Type = hero.ResourceType.Parse()
							},
							StacksData = _uniqueChampionData.TryGetStacksForChampion(hero, out var stacksData) ? stacksData : null,
							HasBaron = _stateDataSource.ObjectiveBuffs.HasBaron(hero, snapshot.GameTime),
							HasElder = _stateDataSource.ObjectiveBuffs.HasElder(hero, snapshot.GameTime),
							Level = (byte)hero.Common.Level,
							Experience = new IngameExperienceData(
								_uniqueChampionData.GetXpNeededForLevel(hero.Common.Level),
								hero.Experience,
								_uniqueChampionData.GetXpNeededForLevel(hero.Common.Level + 1)
							),
							RespawnAt = hero.RespawnTime > 0 ? snapshot.GameTime + hero.RespawnTime : 0,
						};

						// Names absent from OrderedHeroNames get index -1 and so sort ahead of
						// listed ones; OrderBy keeps ties in their original order.
						return player;
					}).OrderBy(p => _stateDataSource.OrderedHeroNames.IndexOf(p.Name))
					.ToList() ?? new List<TabPlayer>();


		return Ok(participants);
	}

	[HttpGet("team/all/participant/order")]
	[ProducesResponseType<List<string>>(200)]
	public IActionResult GetTeamParticipantOrder()
	{
		if (_stateDataSource == null)
		{
			return NotFound();
		}

		// Returns the current order as held by the data source, possibly changed earlier by
		// UpdateTeamParticipantOrder.
		return Ok(_stateDataSource.OrderedHeroNames);

	}

	[HttpPut("team/all/participant/order")]
	public IActionResult UpdateTeamParticipantOrder([FromBody] List<string> orderedNames)
	{
		if (_stateDataSource == null)
		{
			_logger.LogWarning("Attempted to update participant order when no game is running.");
			return NotFound("Game is not available. Make sure a game is currently running.");
		}

		// Ensure participant count matches
		if (orderedNames.Count != _stateDataSource.OrderedHeroNames.Count)
		{
			// The count check runs first. The set check below ignores duplicates, so it cannot
			// catch a length difference on its own.
			_logger.LogWarning("Attempted to update participant order with mismatched count. Expected {expected}, got {actual}", _stateDataSource.OrderedHeroNames.Count, orderedNames.Count);
			return BadRequest("The number of names provided does not match the number of participants in the game.");
		}

		// Compare sets to ensure all names are present
		if (!orderedNames.Select(n => n.ToLowerInvariant()).ToHashSet().SetEquals(_stateDataSource.OrderedHeroNames.Select(n => n.ToLowerInvariant())))
		{
			// Only request names that match no participant are reported. A request of [a, a]
			// against participants [a, b] passes the count check, fails the set check, and reports
			// an empty list.
			var mismatchedNames = orderedNames.Where(name => !_stateDataSource.OrderedHeroNames.Any(n => n.Equals(name, StringComparison.OrdinalIgnoreCase))).ToList();
			_logger.LogWarning("Attempted to update participant order with mismatched names: {mismatchedNames}", string.Join(", ", mismatchedNames));
			return BadRequest("The names provided do not match the participants in the game: " + string.Join(", ", mismatchedNames));
		}

		_logger.LogInformation("Updating participant order to: {orderedNames}", string.Join(", ", orderedNames));

		// Names are stored with the casing sent by the client, because the checks above compare
		// them without regard to case.
		_stateDataSource.SetHeroOrder(orderedNames);
		return Ok();
	}
}
