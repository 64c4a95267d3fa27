using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common;
using MiviDex.Common.Config;
using MiviDex.Common.Data;
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Database.Model.Member;
using MiviDex.Common.Database.Model.Game;
using MiviDex.Common.Database.Model.PostGame;
using MiviDex.Common.Database.Model.Season;
using MiviDex.Rpc.Contracts;
using MiviDex.Common.Database.Model.Team;
using Team = NordeTecIPC.LeagueBroadcast.Snapshot.Team;

namespace MiviDex.Tests.Database;

/// <summary>
/// The database classes as the host registers them, over a database file in a temporary data
/// folder.
/// </summary>
[Collection(DatabaseCollection.Name)]
public sealed class DatabaseTests : IDisposable
{
    private readonly DatabaseController _controller;
    private readonly TeamDatabase _teams;
    private readonly MatchDatabase _matches;
    private readonly GameDatabase _games;
    private readonly SeasonDatabase _seasons;

    /// <summary>
    /// The reset gives each test a fresh database file. Tests in the shared collection never run in
    /// parallel, so no two touch the same file at once.
    /// </summary>
    public DatabaseTests()
    {
        DatabaseCollection.Reset();
        _controller = new DatabaseController(NullLogger<DatabaseController>.Instance);
        _teams = new TeamDatabase(_controller, NullLogger<TeamDatabase>.Instance);
        _games = new GameDatabase(_controller, NullLogger<GameDatabase>.Instance);
        // The match database is given the game database, so adding a match also creates its games.
        _matches = new MatchDatabase(_controller, NullLogger<MatchDatabase>.Instance, games: _games);
        _seasons = new SeasonDatabase(_controller, NullLogger<SeasonDatabase>.Instance);
    }

    public void Dispose()
    {
        _controller.Dispose();
    }

    /// <summary>
    /// Each team gets one member, whose alias is the team name plus "Top".
    /// </summary>
    private Task<uint> AddTeam(string name) => _teams.AddTeamAsync(new TeamWithMembers
    {
        Name = name,
        Tag = name.ToUpperInvariant(),
        Members = [new TeamMember { Alias = name + "Top", Tag = "EUW", Role = TeamMemberRole.Player }],
    });

    [Fact]
    public async Task TeamRoundTripsThroughCreateReadUpdateAndDelete()
    {
        var id = await AddTeam("Blue");
        // The database file is in the data folder once the first team is added.
        Assert.True(File.Exists(Path.Combine(ConfigUtils.DataPath, DatabaseController.DatabaseFileName)));

        var team = await _teams.GetTeamAsync(id);
        Assert.NotNull(team);
        var member = Assert.Single(team.Members);
        // A member added without a PUUID is given one.
        Assert.NotEqual(Guid.Empty, member.PUUID);

        team.Name = "Blue Renamed";
        team.Members[0].Alias = "NewAlias";
        var added = new TeamMember { TeamId = id, Alias = "Sub", PUUID = Guid.NewGuid() };
        await _teams.AddTeamMemberAsync(added);
        // A change to the added member after it was added is written by the next update.
        added.IconUri = "cache/teams/1/player.png";
        Assert.True(await _teams.UpdateTeamAsync(team));

        // A second controller reads the file again, so the checks see what was stored, not what is
        // cached.
        using (var reopened = new DatabaseController(NullLogger<DatabaseController>.Instance))
        {
            var stored = await new TeamDatabase(reopened, NullLogger<TeamDatabase>.Instance).GetTeamAsync(id);
            Assert.Equal("Blue Renamed", stored!.Name);
            Assert.Equal(["NewAlias", "Sub"], stored.Members.Select(m => m.Alias));
            Assert.Equal("cache/teams/1/player.png", stored.Members[1].IconUri);
        }

        Assert.True(await _teams.RemoveTeamMemberAsync(added.MemberId));
        Assert.True(await _teams.RemoveTeamAsync(id));
        Assert.Null(await _teams.GetTeamAsync(id));
        // A second removal of the same team returns false.
        Assert.False(await _teams.RemoveTeamAsync(id));
        Assert.False(await _teams.HasTeam());
    }

    [Fact]
    public async Task MatchBetweenTwoTeamsPlaysItsGamesAndGetsItsWinner()
    {
        var blue = await AddTeam("Blue");
        var red = await AddTeam("Red");
        var added = new List<int>();
        _games.GameAdded += (_, g) => added.Add(g.GameNumber);
        var matchId = await _matches.AddMatchAsync(
            new MatchData { IsActive = true, Type = BestOfType.BO3, Date = new DateTime(2026, 1, 1, 18, 0, 0) },
            [blue, red], TimeSpan.FromMinutes(45));
        Assert.Equal([1, 2, 3], added);

        var match = await _matches.GetMatchAsync(matchId);
        Assert.Equal(MatchLifecycleState.Current, match!.LifecycleState);
        Assert.Equal([blue, red], match.Teams.Select(t => t.TeamId));
        Assert.Equal([1, 2, 3], match.Games.Select(g => g.GameNumber));
        // The third game's date is 18:00 + 2 × 45 minutes = 19:30.
        Assert.Equal(new DateTime(2026, 1, 1, 19, 30, 0), match.Games[2].GameDate);
        // Stage position 2 is the second team passed in.
        Assert.Equal(red, (await _matches.GetTeamAtStagePosition(matchId, 2))!.TeamId);

        // Red wins two games, which decides the best-of-three, so game 3 never starts.
        for (var i = 0; i < 2; i++)
        {
            Assert.True(await _games.StartNextGameAsync());
            var game = await _games.GetCurrentGameAsync();
            Assert.Equal(i + 1, game!.GameNumber);
            Assert.Equal([blue, red], (await _teams.GetCurrentlyPlayingTeamsAsync()).Select(t => t.TeamId));
            Assert.True(await _games.SetGameWinner(game, red));
            Assert.True(await _games.FinishCurrentGameAsync());
        }
        Assert.Null(await _games.GetCurrentGameAsync());
        Assert.Equal(2, (await _games.GetPreviousGameAsync())!.GameNumber);

        Assert.True(await _matches.FinishCurrentMatchAsync());
        var finished = await _matches.GetMatchAsync(matchId);
        Assert.Equal(red, finished!.WinnerId);
        Assert.Equal(MatchLifecycleState.Completed, finished.LifecycleState);
        Assert.False(finished.IsActive);
        // Game 3 never started, so it is not complete.
        Assert.Equal([true, true, false], finished.Games.Select(g => g.IsComplete));
        Assert.Null(await _matches.GetCurrentMatchAsync());
        // With no current match there is no next game to start.
        Assert.False(await _games.StartNextGameAsync());

        var firstGame = finished.Games[0].GameId;
        // The filter on 1 January, using the first game's id and the winner, finds the match. A
        // later date range or an unknown team finds none.
        Assert.Single(await _matches.GetMatchesByFilterAsync(new DateTime(2026, 1, 1), new DateTime(2026, 1, 2), firstGame, firstGame, red, null));
        Assert.Empty(await _matches.GetMatchesByFilterAsync(new DateTime(2026, 1, 2), new DateTime(2026, 1, 3), null, null, null, null));
        Assert.Empty(await _matches.GetMatchesByFilterAsync(null, null, null, null, red + 100, null));

        // Shortening the series removes only its game that never started.
        var removed = new List<int>();
        _games.GameDeleted += (_, g) => removed.Add(g.GameNumber);
        Assert.True(await _matches.UpdateMatchBestOfType(finished, BestOfType.BO1, null));
        Assert.Equal([3], removed);
        // The two played games stay.
        Assert.Equal(2, (await _matches.GetMatchAsync(matchId))!.Games.Count);
    }

    [Fact]
    public async Task SeasonStandingsCountAFinishedGame()
    {
        var seasonId = (await _seasons.GetCurrentSeasonIdAsync())!.Value;
        var blue = await AddTeam("Blue");
        var red = await AddTeam("Red");
        await _matches.AddMatchAsync(new MatchData { IsActive = true, Type = BestOfType.BO1, SeasonId = seasonId }, [blue, red]);

        await _games.StartNextGameAsync();
        // A running game counts only once it is finished.
        await _games.SetGameWinner((await _games.GetCurrentGameAsync())!, red);
        // Every row shows zero games until the game is finished.
        Assert.All(await _seasons.GetSeasonStandingsAsync(seasonId), row => Assert.Equal(0u, row.GameWins + row.GameLosses));
        await _games.FinishCurrentGameAsync();

        var standings = await _seasons.GetSeasonStandingsAsync(seasonId);
        // Red is listed first on one game win against none.
        Assert.Equal([red, blue], standings.Select(r => r.TeamId));
        Assert.Equal((1u, 0u), (standings[0].GameWins, standings[0].GameLosses));
        Assert.Equal((0u, 1u), (standings[1].GameWins, standings[1].GameLosses));

        // A stored season score takes the place of the counted series record.
        await _teams.UpdateTeamSeasonScore(seasonId, blue, new TeamScore { Wins = 4, Losses = 1 });
        standings = await _seasons.GetSeasonStandingsAsync(seasonId);
        // Blue lost the counted game but heads the table on its stored 4–1.
        Assert.Equal(blue, standings[0].TeamId);
        Assert.Equal(4u, standings[0].Wins);
    }

    [Fact]
    public async Task RefusedChanges()
    {
        var seasonId = (await _seasons.GetCurrentSeasonIdAsync())!.Value;
        // A season is refused for deletion while it is the only one, and again while it is active.
        Assert.Equal(SeasonDatabase.SeasonDeleteResult.IsOnlySeason, await _seasons.DeleteSeasonAsync(seasonId));
        var other = await _seasons.AddSeasonAsync(new() { SeasonName = "Spring" });
        Assert.Equal(SeasonDatabase.SeasonDeleteResult.IsActive, await _seasons.DeleteSeasonAsync(seasonId));
        // Activating the season that is already active returns 0. A real change returns the newly
        // active id.
        Assert.Equal(0u, await _seasons.SetSeasonActive(seasonId));
        Assert.Equal(other, await _seasons.SetSeasonActive(other));
        Assert.Equal(SeasonDatabase.SeasonDeleteResult.Deleted, await _seasons.DeleteSeasonAsync(seasonId));
        // Once the first season is deleted, the other is again the only season.
        Assert.Equal(SeasonDatabase.SeasonDeleteResult.IsOnlySeason, await _seasons.DeleteSeasonAsync(other));
        Assert.Equal(SeasonDatabase.SeasonDeleteResult.NotFound, await _seasons.DeleteSeasonAsync(seasonId));

        var blue = await AddTeam("Blue");
        // A match may hold a single team.
        var matchId = await _matches.AddMatchAsync(new MatchData { Type = BestOfType.BO1 }, [blue]);
        // Setting the same links again replaces them.
        Assert.True(await _matches.UpdateTeamsInMatchAsync(matchId, [blue]));
        Assert.True(await _matches.UpdateTeamsInMatchAsync(matchId, [blue]));
        Assert.True(await _seasons.UpdateSeasonAsync(new() { SeasonId = other, SeasonName = "Spring", TeamIds = [blue] }));
        Assert.True(await _seasons.UpdateSeasonAsync(new() { SeasonId = other, SeasonName = "Spring", TeamIds = [blue] }));
        Assert.Equal([blue], (await _seasons.GetAllTeamsInSeasonAsync(other)).Select(t => t.TeamId));
        // One unknown team id makes the whole update fail.
        Assert.False(await _matches.UpdateTeamsInMatchAsync(matchId, [blue, 999]));
        Assert.False(await _matches.SetCurrentMatchAsync(999));
        Assert.Null(await _games.GetGameAsync(999));
    }
    [Fact]
    public async Task BackupArchiveRestoresTheDatabaseAndTeamIcons()
    {
        var id = await AddTeam("Blue");
        // The icon arrives as a quoted data URL. Text that is not an image returns null and saves
        // nothing.
        var icon = await TeamDatabase.SaveTeamIcon(id, "\"data:image/png;base64," + Convert.ToBase64String([1, 2, 3]) + "\"");
        // The stored path is relative to the data folder.
        Assert.Equal($"cache/teams/{id}/icon.png", icon);
        Assert.Null(await TeamDatabase.SaveTeamIcon(id, "not an image"));

        var snapshot = Path.Combine(ConfigUtils.DataPath, "snapshot.sqlite");
        var archive = Path.Combine(ConfigUtils.DataPath, "backup.lbdb");
        // The live database is copied to a snapshot first, and the snapshot is packed together
        // with the team assets.
        await _controller.SnapshotLocalDatabaseFileAsync(snapshot);
        await DatabaseBackupArchive.PackAsync(snapshot, DatabaseBackupArchive.DefaultTeamAssetsRoot, archive);
        Assert.True(await DatabaseBackupArchive.IsArchiveAsync(archive));
        // A plain database file is not taken for an archive.
        Assert.False(await DatabaseBackupArchive.IsArchiveAsync(snapshot));

        // The team is changed and the icons deleted after the backup, so the restore can be seen
        // putting them back.
        var team = (await _teams.GetTeamAsync(id))!;
        team.Name = "Changed";
        await _teams.UpdateTeamAsync(team);
        Directory.Delete(DatabaseBackupArchive.DefaultTeamAssetsRoot, true);

        var refresh = new DatabaseRefreshService(_controller, NullLogger<DatabaseRefreshService>.Instance);
        var reloaded = false;
        refresh.DatabaseReloaded += (_, _) => reloaded = true;
        await refresh.ReplaceDatabaseAndReloadAsync(archive);

        Assert.True(reloaded);
        Assert.Equal("Blue", (await _teams.GetTeamAsync(id))!.Name);
        Assert.Equal([1, 2, 3], await File.ReadAllBytesAsync(ConfigUtils.RelativeToAbsolutePath(icon!)));
        File.Delete(snapshot);
        File.Delete(archive);
    }

    [Fact]
    public async Task PostGameStatisticsGiveSeasonPlayerStatsUntilCleared()
    {
        var seasonId = (await _seasons.GetCurrentSeasonIdAsync())!.Value;
        var blue = await AddTeam("Blue");
        var red = await AddTeam("Red");
        await _matches.AddMatchAsync(new MatchData { IsActive = true, Type = BestOfType.BO1, SeasonId = seasonId }, [blue, red]);
        await _games.StartNextGameAsync();
        var game = (await _games.GetCurrentGameAsync())!;
        await _games.SetGameWinner(game, red);
        await _games.FinishCurrentGameAsync();

        var bluePlayer = (await _teams.GetTeamAsync(blue))!.Members[0].PUUID;
        var redPlayer = (await _teams.GetTeamAsync(red))!.Members[0].PUUID;
        uint? updated = null;
        _games.PostGameStatsUpdated += (_, id) => updated = id;
        await _games.SavePostGameInfosAsync(game.GameId, PostGameDataType.PostGame, new PostGameInfos
        {
            PlayerInfos =
            [
                new() { PUUID = bluePlayer, TeamSide = Team.Order, Kills = 1, Deaths = 4, Assists = 1, ChampionIdentifier = "Ahri" },
                new() { PUUID = redPlayer, TeamSide = Team.Chaos, Kills = 4, Deaths = 0, Assists = 2, ChampionIdentifier = "Zed" },
            ],
            TeamInfos = [new() { TeamId = red, TeamSide = Team.Chaos, Kills = 4 }],
        });
        Assert.Equal(game.GameId, updated);

        // With 0 deaths the KDA is kills plus assists: red has 4 + 2 = 6, blue has (1 + 1) / 4 =
        // 0.5.
        var stats = (await _seasons.GetPlayerStatsInSeasonAsync(seasonId)).ToDictionary(r => r.PUUID);
        Assert.Equal((1, 0, "RedTop"), (stats[redPlayer].Wins, stats[bluePlayer].Wins, stats[redPlayer].Alias));
        Assert.Equal(6f, stats[redPlayer].Kda);
        Assert.Equal(0.5f, stats[bluePlayer].Kda);
        Assert.Equal(4, (await _games.GetPostGameInfosForGameAsync(game.GameId, PostGameDataType.PostGame))!.TeamInfos.Single().Kills);
        // Only the PostGame type was saved, so Overview is null.
        Assert.Null(await _games.GetPostGameInfosForGameAsync(game.GameId, PostGameDataType.Overview));

        await _games.ClearAllPostGameDataAsync();
        Assert.Null(await _games.GetPostGameInfosForGameAsync(game.GameId, PostGameDataType.PostGame));
        // Clearing post-game data also empties the season player stats.
        Assert.Empty(await _seasons.GetPlayerStatsInSeasonAsync(seasonId));
    }

    [Fact]
    public async Task FearlessSeriesBansTheChampionsLockedInByFinishedGames()
    {
        var blue = await AddTeam("Blue");
        var red = await AddTeam("Red");
        var matchId = await _matches.AddMatchAsync(
            new MatchData { IsActive = true, Type = BestOfType.BO3, RuleSet = MatchRuleSet.Fearless }, [blue, red]);
        await _games.StartNextGameAsync();
        var game = (await _games.GetCurrentGameAsync())!;
        // Picks are stored per team in lane order.
        await _games.SetPicksInLaneOrderInGameAsync(game.GameId, new() { [blue] = ["Ahri", "Zed"], [red] = ["Lux"] });
        await _games.SetBansForTeamInGameAsync(game, red, ["Yasuo"]);
        Assert.Equal(["Ahri", "Zed"], (await _games.GetPicksInLaneOrderInGameAsync(game))[blue].Select(c => c!.Alias));
        Assert.Equal(["Yasuo"], (await _games.GetBansInGameAsync(game)).Select(c => c.Alias));
        // Bans are per team, and blue made none.
        Assert.Empty(await _games.GetBansForTeamInGameAsync(game, blue));

        // The running game's picks are not banned yet.
        Assert.Empty((await _matches.GetFearlessBansInCurrentMatch())!);
        await _games.SetGameWinner(game, blue);
        await _games.FinishCurrentGameAsync();

        // The finished game gives one entry. Only locked-in picks carry over, so red's ban of
        // Yasuo is not listed.
        var bans = (await _matches.GetFearlessBansInMatch(matchId))!;
        var first = Assert.Single(bans);
        Assert.Equal(1u, first.Key);
        Assert.Equal(["Ahri", "Zed"], first.Value[blue].Select(c => c.Alias));
        Assert.Equal(["Lux"], first.Value[red].Select(c => c.Alias));
        // An unknown match returns null, not an empty result.
        Assert.Null(await _matches.GetFearlessBansInMatch(999));
    }

    [Fact]
    public async Task DraftSnapshotFollowsLedgerAndManualAvailability()
    {
        var seasonId = (await _seasons.GetCurrentSeasonIdAsync())!.Value;
        var blue = await AddTeam("Blue");
        var red = await AddTeam("Red");
        await _matches.AddMatchAsync(new MatchData { IsActive = true, Type = BestOfType.BO3, SeasonId = seasonId }, [blue, red]);
        // Game 1 on 14.1: champion 9 picked. Game 2 on 14.2: champion 7 picked, 9 banned.
        foreach (var (patch, drafted) in new[] { ("14.1", new[] { (9, HostedPickBanAction.LockIn) }), ("14.2", new[] { (7, HostedPickBanAction.LockIn), (9, HostedPickBanAction.Ban) }) })
        {
            await _games.StartNextGameAsync();
            var game = (await _games.GetCurrentGameAsync())!;
            await _games.SetGamePatch(game, patch);
            // Draft events are written straight to the database.
            await _controller.RunAsync(async db =>
            {
                foreach (var (hero, kind) in drafted)
                    db.PreGameEvents.Add(new PreGameEvent { GameId = game.GameId, TeamId = blue, HeroId = hero, EventType = kind, EventTime = DateTime.UtcNow });
                await db.SaveChangesAsync();
            });
            await _games.SetGameWinner(game, blue);
            await _games.FinishCurrentGameAsync();
        }

        var availability = new ChampionAvailabilityDatabase(_controller);
        // The ledger keeps the oldest patch a champion was seen on. Patches are compared as
        // versions, so 13.20 is older than 14.2.
        await availability.RecordSeenAsync([(9, "Nine"), (7, "Seven")], "14.2");
        await availability.RecordSeenAsync([(7, "Seven")], "13.20");
        var ledger = await availability.GetLedgerAsync();
        Assert.Equal("13.20", ledger[7].FirstSeenPatch);
        Assert.Equal(new Version(13, 20), ChampionAvailabilityDatabase.GetOldestObservedPatch(ledger.Values));

        // Champion 9 first appeared on 14.2, after the season began: its 14.1 pick conflicts.
        var snapshot = await _seasons.GetDraftSnapshotAsync(seasonId);
        Assert.Equal(["14.1", "14.2"], snapshot.Patches);
        Assert.Equal(AvailabilitySource.ledger, snapshot.Availability.WindowsFor(9).Single().Source);
        Assert.Equal(new ChampionDraftRates(1, 1, 1), snapshot.RatesFor(9));
        Assert.Single(snapshot.ConflictingGameIds(9));
        Assert.Empty(snapshot.ConflictingGameIds(7));

        // A window set by hand for champion 7 (from 14.3 on) puts its 14.2 pick out of bounds.
        var stored = await availability.SetWindowsAsync(seasonId, 7, [new ChampionAvailabilityWindow { FromPatch = "14.3" }]);
        Assert.Equal(AvailabilitySource.manual, stored.Single().Source);
        snapshot = await _seasons.GetDraftSnapshotAsync(seasonId);
        Assert.Single(snapshot.ConflictingGameIds(7));
        // Both games were on patches before 14.3, so champion 7 has no eligible games.
        Assert.Equal(0, snapshot.RatesFor(7).EligibleGames);

        await availability.ClearWindowsAsync(seasonId, 7);
        // The season's snapshot is invalidated so the next read sees the cleared windows.
        _seasons.InvalidateDraftSnapshot(seasonId);
        Assert.Empty((await _seasons.GetDraftSnapshotAsync(seasonId)).ConflictingGameIds(7));
    }

    [Fact]
    public async Task PatchLedgerNotesTheOldestCachedVersionOfEachChampion()
    {
        var availability = new ChampionAvailabilityDatabase(_controller);
        var ledgerService = new ChampionPatchLedgerService(availability, NullLogger<ChampionPatchLedgerService>.Instance);
        StringVersion older = new(90, 1, 1), newer = new(90, 3, 1);
        // Versions other tests left in the cache are noted first.
        await ledgerService.RecordNewVersionsAsync();
        try
        {
            ChampionDataCache.SetVersion(newer, [new ChampionData { Id = 9001, Alias = "Old" }, new ChampionData { Id = 9002, Alias = "New" }]);
            // Both champions are new, so two entries are recorded.
            Assert.Equal(2, await ledgerService.RecordNewVersionsAsync());
            ChampionDataCache.SetVersion(older, [new ChampionData { Id = 9001, Alias = "Old" }]);
            // The older version moves champion 9001's first patch back, so one entry is recorded.
            Assert.Equal(1, await ledgerService.RecordNewVersionsAsync());
            // A version already noted records nothing.
            Assert.Equal(0, await ledgerService.RecordNewVersionsAsync());

            var ledger = await availability.GetLedgerAsync();
            // The first patch keeps only the first two parts of the version: 90.1.1 becomes
            // "90.1".
            Assert.Equal("90.1", ledger[9001].FirstSeenPatch);
            Assert.Equal("90.3", ledger[9002].FirstSeenPatch);
        }
        finally
        {
            // The versions are removed even when a check fails, so later tests do not see them in
            // the cache.
            ChampionDataCache.RemoveVersion(older);
            ChampionDataCache.RemoveVersion(newer);
        }
    }
}
