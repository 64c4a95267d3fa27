using Farsight.Auth;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.State.Serialization;
using MiviDex.Web.Rpc;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Tests.Ingame;

public class ChampionDetailRpcTests
{
    [Fact]
    public async Task A_pinned_player_is_shown_and_handed_to_the_overlays_and_a_free_account_gets_the_hidden_state()
    {
        await using var host = await IngameTestHost.StartAsync();
        var controller = host.Services.GetRequiredService<IngameController>();
        var manager = host.Services.GetRequiredService<IngameSerializationManager>();
        // This account has the GameInfo feature; the one below has no features at all.
        using var rpc = new ChampionDetailRpcImpl([manager], [controller], new Account([Feature.GameInfo]), NullLogger<ChampionDetailRpcImpl>.Instance);
        controller.StartMocking();

        Assert.Equal(10, (await rpc.GetRoster()).Players.Count);
        await rpc.SetManual(3);
        var state = await rpc.GetState();
        Assert.Equal(("Manual", 3, true), (state.Mode, state.ResolvedPlayerIndex, state.OverlayVisible));
        // The pinned index reaches the state published to the overlays.
        Assert.Equal(3, manager.PublishState()!.State.ChampionDetailPlayerIndex);

        await rpc.SetHidden();
        state = await rpc.GetState();
        // Hiding keeps the mode Manual and removes ChampionDetail from the published overlays.
        Assert.Equal(("Manual", false), (state.Mode, state.OverlayVisible));
        Assert.DoesNotContain("ChampionDetail", manager.PublishState()!.State.Overlays);

        // A featureless account can't pin: SetManual is ignored, its state reads Hidden with index
        // -1, and the first pin of 3 stays.
        using var free = new ChampionDetailRpcImpl([manager], [controller], new Account([]), NullLogger<ChampionDetailRpcImpl>.Instance);
        await free.SetManual(5);
        Assert.Equal(3, (await rpc.GetState()).ManualPlayerIndex);
        Assert.Equal(("Hidden", -1), ((await free.GetState()).Mode, (await free.GetState()).ManualPlayerIndex));
    }

    private sealed class Account(Feature[] features) : IFeatureProvider
    {
        public FeatureSet GetCurrentFeatures() => new(features);

        public bool HasFeature(Feature feature) => features.Contains(feature);
    }
}
