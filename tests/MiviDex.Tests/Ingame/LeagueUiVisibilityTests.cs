using System.Text.Json;
using Farsight.Auth;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.Runtime;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Serialization;
using MiviDex.Common.Style.Set;
using MiviDex.GameLib.Ingame.Config;
using MiviDex.GameLib.Replay;
using MiviDex.Web.Config;
using MiviDex.Web.Services.LeagueUi;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Tests.Ingame;

public class LeagueUiVisibilityTests
{
    [Fact]
    public async Task The_game_interface_is_hidden_by_the_rules_while_broadcasting_and_shows_only_the_minimap_while_authoring()
    {
        var posted = new List<Dictionary<string, bool>>();
        var builder = WebApplication.CreateSlimBuilder();
        // Port 0 lets the OS pick a free port, and the real address is read back after start.
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        await using var game = builder.Build();
        // This endpoint stands in for the game's replay render endpoint and records every body
        // posted to it.
        game.MapPost("/replay/render", async (HttpContext context) =>
        {
            posted.Add((await JsonSerializer.DeserializeAsync<Dictionary<string, bool>>(context.Request.Body))!);
            return Results.Ok();
        });
        await game.StartAsync();
        var address = game.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();

        var ingameConfig = new IngameConfigFile { ComponentEnabled = true, ReplayApiAddress = address + "/" };
        using var replayApi = new LeagueReplayApi(ingameConfig, NullLogger<LeagueReplayApi>.Instance);
        var runtime = new BroadcastRuntimeContext();
        var modes = new BroadcastRuntimeModeService(runtime);
        var applier = new LeagueUiVisibilityApplier(NullLogger<LeagueUiVisibilityApplier>.Instance, new LeagueUiConfig(),
            new ActiveSet(), new StyleSetManager(new StyleVariantManager(new StyleJsonSerializer())), replayApi, ingameConfig,
            new FreeAccount(), runtime);

        // With no session begun, the runtime is broadcasting: one post, in which the rules hide
        // the timeline and chat and keep the minimap.
        Assert.True(await applier.ApplyCurrentModeAsync());
        var broadcast = Assert.Single(posted);
        Assert.False(broadcast["interfaceTimeline"]);
        Assert.False(broadcast["interfaceChat"]);
        Assert.True(broadcast["interfaceMinimap"]);

        // An authoring session changes the mode, so the next apply posts again with the minimap as
        // the only visible element.
        Assert.True(modes.BeginAuthoringSession(false).Success);
        Assert.True(await applier.ApplyCurrentModeAsync());
        Assert.Equal(new[] { "interfaceMinimap" }, posted[1].Where(entry => entry.Value).Select(entry => entry.Key));
    }

    /// <summary>
    /// No features, so nothing behind a feature changes the rules' outcome.
    /// </summary>
    private sealed class FreeAccount : IFeatureProvider
    {
        public FeatureSet GetCurrentFeatures() => FeatureSet.Empty;

        public bool HasFeature(Feature feature) => false;
    }
}
