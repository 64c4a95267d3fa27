using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Farsight;
using MiviDex.Common.Runtime;
using MiviDex.GameLib.Ingame;
using NordeTecIPC.LeagueBroadcast.Snapshot;
using MiviDex.Web.Controllers;

namespace MiviDex.Tests.Ingame;

/// <summary>
/// LeagueConnector is static, so tests that connect a game share this collection and never run in
/// parallel.
/// </summary>
[Collection(LeagueConnectorCollection.Name)]
public class BroadcastRuntimeTests
{
    [Fact]
    public async Task Inactive_mode_stops_broadcast_surfaces_external_effects_and_the_mocked_game()
    {
        await using var host = await IngameTestHost.StartAsync();
        var controller = host.Services.GetRequiredService<IngameController>();
        controller.StartMocking();

        // The lower-case mode name is accepted, and the state comes back as "Inactive".
        var state = await Put(host, "inactive", HttpStatusCode.OK);
        Assert.Equal("Inactive", state.Mode);
        Assert.False(state.AllowsBroadcastSurfaces);
        Assert.False(state.AllowsExternalEffects);
        Assert.False(host.Services.GetRequiredService<BroadcastRuntimeContext>().AllowsBroadcastSurfaces);
        // Going inactive also ends the mocked game that was started above.
        Assert.False(controller.IsInGame);

        state = await Put(host, "Broadcast", HttpStatusCode.OK);
        Assert.True(state.AllowsBroadcastSurfaces && state.AllowsExternalEffects && state.AllowsAutomaticCapture);
    }

    [Theory]
    [InlineData("Live")]
    [InlineData("7")]
    public async Task Unknown_modes_are_refused(string mode)
    {
        await using var host = await IngameTestHost.StartAsync();
        var response = await host.Client.PutAsJsonAsync("/api/runtime", new SetBroadcastRuntimeModeDto(mode));
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        // A refused request leaves the starting mode, Broadcast, in place.
        Assert.Equal(BroadcastRuntimeMode.Broadcast, host.Services.GetRequiredService<BroadcastRuntimeContext>().Mode);
    }

    [Fact]
    public async Task Leaving_broadcast_while_a_game_is_captured_needs_confirmation()
    {
        await using var host = await IngameTestHost.StartAsync();
        var controller = host.Services.GetRequiredService<IngameController>();
        await controller.Enable(null, fromConfig: true);
        try
        {
            LeagueConnector.Connect(new GameInfo { GameTime = 10f });
            await IngameControllerTests.WaitFor(() => controller.CurrentGameStatus.Value == GameState.Running);
            var refused = await host.Client.PutAsJsonAsync("/api/runtime", new SetBroadcastRuntimeModeDto("Inactive"));
            // While a game is running the change is refused with 409, and the body carries the
            // unchanged state.
            Assert.Equal(HttpStatusCode.Conflict, refused.StatusCode);
            var error = await refused.Content.ReadFromJsonAsync<BroadcastRuntimeTransitionErrorDto>(JsonSerializerOptions.Web);
            Assert.Equal("Broadcast", error!.State.Mode);

            // The second argument confirms the change, so the same request now succeeds.
            var state = (await (await host.Client.PutAsJsonAsync("/api/runtime", new SetBroadcastRuntimeModeDto("Inactive", true)))
                .Content.ReadFromJsonAsync<BroadcastRuntimeStateDto>(JsonSerializerOptions.Web))!;
            Assert.Equal("Inactive", state.Mode);
        }
        finally
        {
            // Disconnects the static connector so the next test in the collection starts without a
            // game.
            LeagueConnector.Disconnect();
        }
    }

    [Fact]
    public async Task An_authoring_session_returns_to_the_mode_before_it_and_waits_for_its_game()
    {
        var session = new IngameTestHost.GameSession();
        await using var host = await IngameTestHost.StartAsync(session);
        var service = host.Services.GetRequiredService<BroadcastRuntimeModeService>();
        var context = host.Services.GetRequiredService<BroadcastRuntimeContext>();
        await Put(host, "Inactive", HttpStatusCode.OK);

        // The session starts from Inactive, so ending it must return to Inactive rather than
        // Broadcast.
        Assert.True(service.BeginAuthoringSession(false).Success);
        Assert.Equal(BroadcastRuntimeMode.Authoring, context.Mode);

        session.OwnedGameRunning = true;
        // Ending is refused while the session's own game runs, and the mode stays Authoring.
        var refused = service.EndAuthoringSession();
        Assert.False(refused.Success);
        Assert.NotNull(refused.Error);
        Assert.Equal(BroadcastRuntimeMode.Authoring, context.Mode);

        session.OwnedGameRunning = false;
        Assert.True(service.EndAuthoringSession().Success);
        Assert.Equal(BroadcastRuntimeMode.Inactive, context.Mode);
    }

    private static async Task<BroadcastRuntimeStateDto> Put(IngameTestHost host, string mode, HttpStatusCode expected)
    {
        var response = await host.Client.PutAsJsonAsync("/api/runtime", new SetBroadcastRuntimeModeDto(mode));
        Assert.Equal(expected, response.StatusCode);
        // Web defaults give camelCase names, matching the API's JSON.
        return (await response.Content.ReadFromJsonAsync<BroadcastRuntimeStateDto>(JsonSerializerOptions.Web))!;
    }
}
