using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.CommunityDragon.V2;
using MiviDex.Common.Data.AppState;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.Config;
using MiviDex.GameLib.PostGame.State;
using MiviDex.GameLib.Pregame.State;
using MiviDex.Web.Config;
using MiviDex.Web.Services;
using MiviDex.Web.Websocket.Messages.UI;

namespace MiviDex.Tests.Diagnostics;

public class AppStatusTests
{
    [Fact]
    public void App_status_follows_the_mocks_and_a_recorded_ingame_failure()
    {
        // AddHttpClient provides the IHttpClientFactory that the CommunityDragon manager needs.
        using var services = new ServiceCollection().AddHttpClient().BuildServiceProvider();
        var appState = new AppStateContext();
        using var ingame = new IngameController(services, new IngameConfigFile(), appState, NullLogger<IngameController>.Instance);
        var cDragon = new CommunityDragonManagerV2(NullLogger<CommunityDragonManagerV2>.Instance, new CommunityDragonConfig(),
            services.GetRequiredService<IHttpClientFactory>());
        // The mock controller reads the match database only when asked to refresh.
        var postGameMock = new PostGameMockController(null!);
        using var status = new AppStatusService(ingame, new ChampSelectState(), appState, cDragon, postGameMock);
        var published = new List<AppStatusMessage>();
        status.SnapshotChanged += published.Add;

        // With no mock and no failure, both sections start inactive.
        Assert.Equal("inactive", status.GetSnapshot().Postgame.State);
        Assert.Equal("inactive", status.GetSnapshot().Ingame.State);

        postGameMock.Enabled.OnNext(true);
        var postgame = status.GetSnapshot().Postgame;
        Assert.Equal(("active", "mock"), (postgame.State, postgame.Source));

        ingame.CurrentGameFailure.OnNext(new IngameFailure(IngameFailureKind.DataSourceUnavailable, "no game", DateTimeOffset.UtcNow));
        // A recorded failure with no mock shows as error.
        Assert.Equal("error", status.GetSnapshot().Ingame.State);

        // A mock beats the recorded failure.
        appState.MockingIngame.OnNext(true);
        Assert.Equal(("active", "mock"), (status.GetSnapshot().Ingame.State, status.GetSnapshot().Ingame.Source));

        // Each change went out once, and the last one sent is the current snapshot.
        Assert.Equal(3, published.Count);
        Assert.Equal("mock", published[^1].Ingame.Source);
    }
}
