using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.State;
using MiviDex.GameLib.Ingame.State.Event;
using MiviDex.GameLib.Ingame.State.Serialization;

namespace MiviDex.Tests.Ingame;

public class IngameMockingTests
{
    [Fact]
    public async Task Mocking_on_hands_the_overlays_ten_champions_and_the_overlays_switched_on()
    {
        await using var host = await IngameTestHost.StartAsync();
        var controller = host.Services.GetRequiredService<IngameController>();
        var manager = host.Services.GetRequiredService<IngameSerializationManager>();
        var started = new List<GameStartedEventArgs>();
        controller.GameStarted += (_, e) => started.Add(e);

        controller.StartMocking();
        // The trailing argument is the game time of the change.
        manager.UpdateSerializationCondition(new IngameStateSerializationData
        {
            KillFeed = new() { Show = true },
            GoldGraph = new() { Show = true }
        }, 0f);

        Assert.True(controller.TryGetState(out var state));
        var update = state!.GameUpdate.Value;
        Assert.Equal(10, update.State.Players.Count);
        // Ten mocked players, five of them on team 1.
        Assert.Equal(5, update.State.Players.Count(player => player.Team == 1));
        Assert.All(update.State.Players, player => Assert.False(string.IsNullOrEmpty(player.Champion)));
        Assert.Equal(new[] { "KillFeed", "GoldGraph" }, update.State.Overlays);
        Assert.NotNull(update.State.Mocking);
        Assert.Equal(GameState.Mock, controller.CurrentGameStatus.Value);
        Assert.True(Assert.Single(started).IsMock);

        // Switching one overlay off removes it and leaves the other.
        manager.UpdateSerializationCondition(new IngameStateSerializationData { KillFeed = new() { Show = false } }, 1f);
        Assert.Equal(new[] { "GoldGraph" }, state.GameUpdate.Value.State.Overlays);
        Assert.False(manager.IsOverlayVisible("KillFeed"));

        controller.StopMocking();
        // Stopping the mock drops the state and resets the status to None.
        Assert.False(controller.TryGetState(out _));
        Assert.Equal(GameState.None, controller.CurrentGameStatus.Value);
    }

    [Fact]
    public async Task The_teamfight_view_shows_its_overlay_and_leaving_it_brings_back_the_overlays_before_it()
    {
        await using var host = await IngameTestHost.StartAsync();
        var controller = host.Services.GetRequiredService<IngameController>();
        var manager = host.Services.GetRequiredService<IngameSerializationManager>();
        controller.StartMocking();
        manager.UpdateSerializationCondition(new IngameStateSerializationData { Scoreboard = new() { Show = true } }, 0f);

        // Scoreboard is visible before the teamfight. Hiding it during the teamfight doesn't
        // change what is restored on exit, so it comes back afterwards.
        manager.Common.EnterTeamfight();
        manager.Common.StartDamageTracking(gameTime: 42f, customEndTime: null);
        manager.UpdateSerializationCondition(new IngameStateSerializationData { Scoreboard = new() { Show = false } }, 43f);
        var during = manager.PublishState()!.State;
        Assert.Equal(new[] { "TeamfightDamage" }, during.Overlays);
        Assert.True(during.IsTeamfight);
        // The start comes from StartDamageTracking. Stopping the tracking sets it back to null.
        Assert.Equal(42f, during.DamageTrackingStart);

        manager.Common.ExitTeamfight();
        manager.Common.StopDamageTracking();
        var after = manager.PublishState()!.State;
        Assert.Equal(new[] { "Scoreboard" }, after.Overlays);
        Assert.False(after.IsTeamfight);
        Assert.Null(after.DamageTrackingStart);
    }

    [Fact]
    public async Task Mocking_endpoints_refuse_without_mocking_and_change_one_flag_or_the_whole_config()
    {
        await using var host = await IngameTestHost.StartAsync();
        var controller = host.Services.GetRequiredService<IngameController>();

        // Without a mocked game both reading the config and setting a flag are refused with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await host.Client.GetAsync("/api/style/mock/config")).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await host.Client.PostAsync("/api/style/mock/teamfight/true", null)).StatusCode);

        controller.StartMocking();
        var afterFlag = await ReadConfig(await host.Client.PostAsync("/api/style/mock/teamfight/true", null));
        Assert.True(afterFlag.Teamfight);
        // Flags accumulate: setting dual inhibitors keeps teamfight on.
        afterFlag = await ReadConfig(await host.Client.PostAsync("/api/style/mock/inhibitor/dual", null));
        Assert.True(afterFlag.DualInhibitors);
        Assert.True(afterFlag.Teamfight);
        // An unrecognised flag value is refused.
        Assert.Equal(HttpStatusCode.BadRequest, (await host.Client.PostAsync("/api/style/mock/runes/maybe", null)).StatusCode);

        // PUT replaces the whole config, so flags it leaves unset go back to false.
        var replaced = await ReadConfig(await host.Client.PutAsJsonAsync("/api/style/mock/config", new MockingConfiguration { Runes = true }));
        Assert.True(replaced.Runes);
        Assert.False(replaced.Teamfight);
        Assert.False(replaced.DualInhibitors);

        // The overlays get the mocked features with the state.
        controller.TryGetMocking(out var mocking);
        Assert.True(host.Services.GetRequiredService<IngameSerializationManager>().PublishState()!.State.Mocking!.Runes);
        // The mocking object is the same instance the controller returns as its state.
        Assert.Same(mocking, controller.TryGetState(out var state) ? state : null);
    }

    private static async Task<MockingConfiguration> ReadConfig(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return (await response.Content.ReadFromJsonAsync<MockingConfiguration>(JsonSerializerOptions.Web))!;
    }
}
