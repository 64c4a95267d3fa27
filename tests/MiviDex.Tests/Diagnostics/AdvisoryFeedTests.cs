using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.Data.AppState;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.Config;
using MiviDex.Web.Config;
using MiviDex.Web.Rpc;
using MiviDex.Web.Services.Advisories;

namespace MiviDex.Tests.Diagnostics;

/// <summary>
/// The advisory feed, fetched over HTTP by AdvisoryService, streamed by AdvisoryRpcImpl and
/// filtered by in-game failure signals through AdvisorySignalBridge.
/// </summary>
public class AdvisoryFeedTests
{
    private const string Feed = """
        { "advisories": [
          { "id": "a1", "revision": 1, "severity": "info", "title": { "en": "Maintenance tonight" } },
          { "id": "a2", "revision": 4, "severity": "warning", "dismissible": false, "signal": "ingame-failure.DataSourceUnavailable" },
          { "id": "a3", "revision": 1, "channels": [ "beta" ] }
        ] }
        """;

    [Fact]
    public async Task Feed_from_the_configured_address_reaches_subscribers_by_signal_and_dismissal()
    {
        var builder = WebApplication.CreateSlimBuilder();
        // Port 0 lets the system pick a free port; the real address is read back after start.
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        await using var feedServer = builder.Build();
        feedServer.MapGet("/advisories.json", () => Results.Text(Feed, "application/json"));
        await feedServer.StartAsync();
        var address = feedServer.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();

        var appConfig = new AppConfig { AdvisoryFeedUrl = address + "/advisories.json" };
        using var advisories = new AdvisoryService(NullLogger<AdvisoryService>.Instance, appConfig);
        using var rpc = new AdvisoryRpcImpl(advisories, NullLogger<AdvisoryRpcImpl>.Instance);
        using var services = new ServiceCollection().BuildServiceProvider();
        using var ingame = new IngameController(services, new IngameConfigFile(), new AppStateContext(), NullLogger<IngameController>.Instance);
        var bridge = new AdvisorySignalBridge(ingame, advisories);
        await bridge.StartAsync(CancellationToken.None);

        await advisories.RefreshAsync();
        // The first item of the subscription is the set loaded by the refresh above.
        var stream = ((IAsyncEnumerable<object>)rpc.SubscribeAdvisories().Factory()).GetAsyncEnumerator();
        Assert.True(await stream.MoveNextAsync());
        var first = Assert.IsType<AdvisorySetDto>(stream.Current);
        // a2 waits for its signal, a3 targets another channel.
        var shown = Assert.Single(first.Advisories);
        Assert.Equal(("a1", "Maintenance tonight"), (shown.Id, shown.Title.Single().Text));

        // The failure kind matches a2's signal, ingame-failure.DataSourceUnavailable.
        ingame.CurrentGameFailure.OnNext(new IngameFailure(IngameFailureKind.DataSourceUnavailable, "no game", DateTimeOffset.UtcNow));
        // Waits at most five seconds, so a missing update fails the test instead of hanging.
        Assert.True(await stream.MoveNextAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(5)));
        Assert.Equal(["a1", "a2"], ((AdvisorySetDto)stream.Current).Advisories.Select(a => a.Id));

        // A dismissal holds for that revision; an advisory that can't be dismissed stays.
        await rpc.DismissAdvisory("a1", 1);
        await rpc.DismissAdvisory("a2", 4);
        Assert.Equal(["a2"], advisories.Current.Advisories.Select(a => a.Id));
        // Only a1 is stored, keyed as id@revision. a2 is not dismissible, so its dismissal is not
        // recorded.
        Assert.Equal(["a1@1"], appConfig.DismissedAdvisories);

        ingame.CurrentGameFailure.OnNext(null);
        // Clearing the failure withdraws a2's signal, and a1 stays dismissed.
        Assert.Empty(advisories.Current.Advisories);
        await stream.DisposeAsync();
        await bridge.StopAsync(CancellationToken.None);
    }
}
