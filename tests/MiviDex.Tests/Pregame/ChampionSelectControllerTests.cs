using System.Net;
using System.Net.Http.Json;
using Farsight.Auth;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Data.AppState;
using MiviDex.Common.Database;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Serialization;
using MiviDex.GameLib;
using MiviDex.GameLib.Pregame.Data.Mocking;
using MiviDex.GameLib.Pregame.State;
using MiviDex.Web.Controllers;
using MiviDex.Web.ModelBinders;
using MiviDex.Web.Services;
using MiviDex.Web.Websocket;

namespace MiviDex.Tests.Pregame;

/// <summary>
/// Champion select mocking through /api/championselect and /api/pregame, with the pre-game
/// services registered the way the host registers them (AddGameLib).
/// </summary>
public sealed class ChampionSelectControllerTests : IAsyncLifetime
{
    private WebApplication _app = null!;
    private HttpClient _client = null!;

    public async Task InitializeAsync()
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseTestServer();
        builder.Services.AddControllers(options =>
        {
            // Inserting at index 0 places these binders ahead of the built-in providers, so they
            // bind phase and lane route values.
            options.ModelBinderProviders.Insert(0, new SetPhaseTypeModelBinderProvider());
            options.ModelBinderProviders.Insert(0, new LaneModelBinderProvider());
        }).AddApplicationPart(typeof(ChampionSelectController).Assembly);
        builder.Services.AddSingleton<AppStateContext>();
        builder.Services.AddGameLib();
        builder.Services.AddSingleton<DatabaseController>();
        builder.Services.AddSingleton<MatchDatabase>();
        builder.Services.AddSingleton<GameDatabase>();
        // A single CredentialsConfig instance also serves as IFeatureProvider, so feature checks
        // read the same credentials.
        builder.Services.AddSingleton(new CredentialsConfig());
        builder.Services.AddTransient<IFeatureProvider>(sp => sp.GetRequiredService<CredentialsConfig>());
        builder.Services.AddSingleton<StyleVariantManager>();
        builder.Services.AddTransient<IStyleVariantSerializer, StyleJsonSerializer>();
        builder.Services.AddSingleton<PreGameSocketServer>();
        builder.Services.AddSingleton<WebServerInfoService>();
        _app = builder.Build();
        _app.MapControllers();
        await _app.StartAsync();
        _client = _app.GetTestClient();
    }

    public async Task DisposeAsync() => await _app.DisposeAsync();

    [Fact]
    public async Task MockingOnGivesTenPlayersWithPicksAndBansAndOffClearsIt()
    {
        var state = _app.Services.GetRequiredService<ChampSelectState>();

        var on = await _client.PostAsync("/api/championselect/mock/true", null);
        Assert.Equal(HttpStatusCode.OK, on.StatusCode);
        Assert.True(await on.Content.ReadFromJsonAsync<bool>());
        // The championselect and pregame mock endpoints share one flag: setting it through one is
        // reported by the other.
        Assert.True(await _client.GetFromJsonAsync<bool>("/api/pregame/mock"));

        var current = Assert.IsType<ChampSelectStateData>(state.Current);
        Assert.True(current.IsActive);
        var teams = new[] { current.BlueTeam, current.RedTeam };
        var slots = teams.SelectMany(t => t.Slots).ToList();
        Assert.Equal(10, slots.Count);
        Assert.All(slots, s => Assert.True(s.IsLocked && s.Champion is not null));
        // Every ban slot holds a champion, BansPerTeam per team.
        Assert.All(teams, t => Assert.Equal(ChampSelectStateMock.BansPerTeam, t.Bans.Count(b => b.Champion is not null)));
        // Every pick and ban is a different champion.
        var champions = slots.Select(s => s.Champion!.Id).Concat(teams.SelectMany(t => t.Bans).Select(b => b.Champion!.Id));
        // 10 picks and 2 × BansPerTeam bans give 20 distinct ids, which holds only while
        // BansPerTeam is 5.
        Assert.Equal(20, champions.Distinct().Count());

        // Turning mocking off through the pregame endpoint answers false and clears the champion
        // select state.
        var off = await _client.PostAsync("/api/pregame/mock/false", null);
        Assert.False(await off.Content.ReadFromJsonAsync<bool>());
        Assert.Null(state.Current);
        Assert.False(await _client.GetFromJsonAsync<bool>("/api/championselect/mock"));
    }

    [Fact]
    public async Task RandomizationIntervalDrawsNewDraftsUntilMockingStops()
    {
        var state = _app.Services.GetRequiredService<ChampSelectState>();
        var redrawn = new TaskCompletionSource<ChampSelectStateData>(TaskCreationOptions.RunContinuationsAsynchronously);
        // A short randomization interval makes a redraw arrive well within the 5-second wait
        // below.
        await _client.PostAsync("/api/championselect/mock/true?randomizationinterval=0.05", null);
        var first = state.Current!;
        // The handler is subscribed after the first draft is read, so only a later draft can
        // complete the wait.
        state.Updated += (_, e) => redrawn.TrySetResult(e);

        var next = await redrawn.Task.WaitAsync(TimeSpan.FromSeconds(5));
        // A redraw is a new state object, not the first one changed in place.
        Assert.NotSame(first, next);
        Assert.Equal(10, next.BlueTeam.Slots.Count + next.RedTeam.Slots.Count);

        await _client.PostAsync("/api/championselect/mock/false", null);
        var updates = 0;
        // The counter is subscribed after stopping, so any update during the 200 ms wait means the
        // timer survived.
        state.Updated += (_, _) => updates++;
        await Task.Delay(200);
        Assert.Equal(0, updates);
        Assert.Null(state.Current);
    }
}
