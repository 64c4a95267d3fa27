using Farsight;
using Farsight.Auth;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.Data.AppState;
using MiviDex.Common.GameDataSource;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.Config;
using MiviDex.GameLib.Ingame.State;
using MiviDex.GameLib.Ingame.State.Serialization;
using MiviDex.Web.Controllers.InGame;
using NordeTecIPC.LeagueBroadcast.Commands;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.Tests.Ingame;

/// <summary>
/// The tests in this collection share the static LeagueConnector, and xUnit runs tests in one
/// collection one after another, so connecting and disconnecting here cannot collide with another
/// test.
/// </summary>
[Collection(LeagueConnectorCollection.Name)]
public class IngameWebControllerTests
{
    [Fact]
    public async Task Showing_update_is_refused_whole_when_an_overlay_needs_a_missing_feature()
    {
        using var services = new ServiceCollection()
            .AddSingleton<IGameDataSource, LocalFarsightDataSource>()
            .AddTransient<IngameState>()
            .BuildServiceProvider();
        // A 20 ms polling interval lets the controller see the connected game quickly, well within
        // WaitFor's wait.
        var config = new IngameConfigFile { PollingIntervalInMilliseconds = 20 };
        using var ingame = new IngameController(services, config, new AppStateContext(), NullLogger<IngameController>.Instance);
        var manager = new IngameSerializationManager(ingame, config, NullLogger<IngameSerializationManager>.Instance);
        await ingame.Enable(null, fromConfig: true);
        try
        {
            LeagueConnector.Connect(new GameInfo
            {
                GameTime = 100f,
                Heroes = [new AIHeroClient { Info = new HeroInfo { NetworkId = 1, Team = 1, Name = "Alpha#EUW" }, Common = new HeroCommon { Identifier = "Ahri", IsAlive = true } }]
            });
            // Options are only changed once the controller has seen the running game.
            await IngameControllerTests.WaitFor(() => ingame.CurrentGameStatus.Value == GameState.Running);
            // The null! dependencies are never reached by SetCurrentCommonSerializationOptions on
            // this path.
            var web = new IngameWebController(ingame, NullLogger<IngameWebController>.Instance, new AppStateContext(),
                null!, manager, null!, null!, new FreeAccount())
            {
                ControllerContext = new ControllerContext { HttpContext = new DefaultHttpContext() }
            };

            var refused = web.SetCurrentCommonSerializationOptions(new IngameStateSerializationData
            {
                Scoreboard = new() { Show = true },
                DamageGraph = new() { Show = true }
            });
            // DamageGraph needs a feature this account lacks, so the whole update gets 402.
            Assert.Equal(StatusCodes.Status402PaymentRequired, Assert.IsType<ObjectResult>(refused).StatusCode);
            // Scoreboard alone would be allowed, yet it is not applied either: nothing from a
            // refused update takes effect.
            Assert.Empty(manager.Common.GetActiveOverlays());

            Assert.IsType<OkResult>(web.SetCurrentCommonSerializationOptions(new IngameStateSerializationData
            {
                Scoreboard = new() { Show = true }
            }));
            Assert.Equal(["Scoreboard"], manager.Common.GetActiveOverlays());
        }
        finally
        {
            // Disconnecting in finally keeps a failed assertion from leaving the shared connector
            // connected for the next test.
            LeagueConnector.Disconnect();
        }
    }

    /// <summary>
    /// An account with no features, so every feature check fails.
    /// </summary>
    private sealed class FreeAccount : IFeatureProvider
    {
        public FeatureSet GetCurrentFeatures() => new([]);

        public bool HasFeature(Feature feature) => false;
    }
}
