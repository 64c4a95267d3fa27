using Farsight;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.Data.AppState;
using MiviDex.Common.GameDataSource;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.Config;
using MiviDex.GameLib.Ingame.State;
using MiviDex.GameLib.Ingame.State.Data;
using MiviDex.GameLib.Ingame.State.Serialization;
using MiviDex.GameLib.Ingame.State.Event;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.Tests.Ingame;

[Collection(LeagueConnectorCollection.Name)]
public class IngameControllerTests
{
    [Fact]
    public async Task A_connected_game_is_followed_from_its_first_snapshot_to_its_end()
    {
        // IngameState is transient, so every resolve builds a fresh state.
        using var services = new ServiceCollection()
            .AddSingleton<IGameDataSource, LocalFarsightDataSource>()
            .AddTransient<IngameState>()
            .BuildServiceProvider();
        // A 20 ms poll keeps WaitFor well inside its five-second limit.
        var config = new IngameConfigFile { PollingIntervalInMilliseconds = 20 };
        using var controller = new IngameController(services, config, new AppStateContext(), NullLogger<IngameController>.Instance);
        var started = new List<GameStartedEventArgs>();
        var ended = new List<GameEndedEventArgs>();
        var rewinds = new List<GameRewindEventArgs>();
        controller.GameStarted += (_, e) => started.Add(e);
        controller.GameEnded += (_, e) => ended.Add(e);
        controller.GameRewind += (_, e) => rewinds.Add(e);

        await controller.Enable(null, fromConfig: true);
        Assert.Null(controller.CurrentGameFailure.Value);
        try
        {
            LeagueConnector.Connect();
            // Connecting alone leaves the game Starting with no GameStarted; the first snapshot
            // starts it.
            Assert.Equal(GameState.Starting, controller.CurrentGameStatus.Value);
            Assert.Empty(started);

            LeagueConnector.FeedGameInfo(Snapshot(120f));
            await WaitFor(() => controller.CurrentGameStatus.Value == GameState.Running);
            Assert.False(Assert.Single(started).IsMock);
            Assert.True(controller.TryGetState(out var state));
            Assert.Equal(2, state!.Players.Count);
            Assert.Equal(120f, state.CurrentGameInfo.Value!.GameTime);

            // A snapshot earlier than the last one is a rewind, here from 120 back to 60.
            LeagueConnector.FeedGameInfo(Snapshot(60f));
            await WaitFor(() => rewinds.Count > 0);
            Assert.Equal((120f, 60f), (rewinds[0].FromTime, rewinds[0].ToTime));

            // The end is checked right after Disconnect with no wait, so it is reported
            // synchronously.
            LeagueConnector.Disconnect();
            Assert.Equal(GameEndCause.Disconnected, Assert.Single(ended).Cause);
            Assert.False(controller.IsInGame);
            Assert.Equal(GameState.None, controller.CurrentGameStatus.Value);
        }
        finally
        {
            // Runs even after a failed assertion, so the static connector never leaks a game into
            // other tests.
            LeagueConnector.Disconnect();
        }
    }

    [Fact]
    public async Task A_death_in_the_game_is_recorded_and_its_recap_handed_to_the_overlays()
    {
        using var services = new ServiceCollection()
            .AddSingleton<IGameDataSource, LocalFarsightDataSource>()
            .AddTransient<IngameState>()
            .BuildServiceProvider();
        var config = new IngameConfigFile { PollingIntervalInMilliseconds = 20 };
        using var controller = new IngameController(services, config, new AppStateContext(), NullLogger<IngameController>.Instance);
        // The manager is built by hand over the same controller and config, so it follows this
        // game.
        var manager = new IngameSerializationManager(controller, config, NullLogger<IngameSerializationManager>.Instance);
        await controller.Enable(null, fromConfig: true);
        try
        {
            LeagueConnector.Connect(Snapshot(300f));
            await WaitFor(() => controller.CurrentGameStatus.Value == GameState.Running);
            controller.TryGetState(out var state);
            var added = new List<DamageEventHistoryEntry>();
            state!.TransitionData.DamageTracker.DamageEventAdded += (_, entry) => added.Add(entry);

            var snapshot = Snapshot(305f);
            // The second hero (network id 2, Beta#EUW on Jinx) dies at 305.
            snapshot.Heroes[1].Common.IsAlive = false;
            LeagueConnector.FeedGameInfo(snapshot);
            await WaitFor(() => added.Count > 0);
            var death = state.TransitionData.DamageTracker.GetLatestEventByType(DamageEventType.Damage);
            // The death is recorded as a Damage event carrying the victim's network id 2 and time
            // 305.
            Assert.Equal((2u, 305f), (death!.NetworkId!.Value, death.GameTime));
            var kill = Assert.Single(manager.PublishState()!.Events!.KillFeed!);
            Assert.Equal(("Beta#EUW", "Jinx", 305f), (kill.VictimName, kill.VictimChampion, kill.GameTime));

            // The recap is shown at 306 and hidden at 307, both after the death.
            manager.ShowDamageRecap(death.Id, ObjectiveRecapDisplayMode.Timeline, 306f);
            var shown = manager.PublishState()!.State;
            Assert.Contains("DamageRecap", shown.Overlays);
            Assert.Equal(death.Id, shown.DamageRecap!.Id);

            manager.HideDamageRecap(307f);
            shown = manager.PublishState()!.State;
            Assert.DoesNotContain("DamageRecap", shown.Overlays);
            Assert.Null(shown.DamageRecap);
        }
        finally
        {
            LeagueConnector.Disconnect();
        }
    }

    [Fact]
    public async Task Without_a_data_source_enabling_reports_the_failure_and_mocking_still_runs()
    {
        var config = new IngameConfigFile();
        // The empty provider has no IGameDataSource, so Enable reports DataSourceUnavailable
        // instead of throwing.
        using var controller = new IngameController(new ServiceCollection().BuildServiceProvider(), config,
            new AppStateContext(), NullLogger<IngameController>.Instance);

        await controller.Enable(null, fromConfig: true);
        Assert.Equal(IngameFailureKind.DataSourceUnavailable, controller.CurrentGameFailure.Value?.Kind);

        // Mocking doesn't need the data source and still builds ten players.
        controller.StartMocking();
        Assert.True(controller.TryGetMocking(out var mocking));
        Assert.Equal(10, mocking!.Players.Count);
    }

    /// <summary>
    /// Two heroes, one per team. The names and champions are what the kill feed assertions expect.
    /// </summary>
    private static GameInfo Snapshot(float gameTime) => new()
    {
        GameTime = gameTime,
        Heroes =
        [
            new AIHeroClient { HeroIndex = 0, Info = new HeroInfo { NetworkId = 1, Team = 1, Name = "Alpha#EUW" }, Common = new HeroCommon { Identifier = "Ahri", IsAlive = true } },
            new AIHeroClient { HeroIndex = 5, Info = new HeroInfo { NetworkId = 2, Team = 2, Name = "Beta#EUW" }, Common = new HeroCommon { Identifier = "Jinx", IsAlive = true } }
        ]
    };

    /// <summary>
    /// Polls every 10 ms and fails the test after 5 seconds. It is internal so other test classes
    /// can reuse it.
    /// </summary>
    internal static async Task WaitFor(Func<bool> condition)
    {
        var deadline = DateTime.UtcNow.AddSeconds(5);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < deadline, "Timed out waiting for the game state");
            await Task.Delay(10);
        }
    }
}
