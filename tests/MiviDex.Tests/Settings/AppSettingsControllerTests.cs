using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MiviDex.Common.CommunityDragon.V2;
using MiviDex.Common.Config;
using MiviDex.Common.Hotkey;
using MiviDex.GameLib.Config;
using MiviDex.Web.Config;
using MiviDex.Web.Controllers;
using MiviDex.Web.Services;

namespace MiviDex.Tests.Settings;

/// <summary>
/// /api/settings: a setting changed and read back, through AppSettingsController as the web app joins it.
/// </summary>
public sealed class AppSettingsControllerTests : IAsyncLifetime
{
    private WebApplication _app = null!;
    private HttpClient _client = null!;

    /// <summary>
    /// Never offers an update, so the settings controller resolves without any update check.
    /// </summary>
    private sealed class NoUpdates : IUpdateProvider
    {
        public Task CheckForAndDisplayUpdate() => Task.CompletedTask;
        public bool CanUpdate() => false;
    }

    public async Task InitializeAsync()
    {
        var builder = WebApplication.CreateSlimBuilder();
        // An in-memory test server, so no port is opened.
        builder.WebHost.UseTestServer();
        builder.Logging.ClearProviders();
        builder.Services.AddControllers().AddApplicationPart(typeof(AppSettingsController).Assembly);
        builder.Services.AddHttpClient();
        builder.Services.AddSingleton(new AppConfig());
        builder.Services.AddSingleton(new CastermodeConfig());
        builder.Services.AddSingleton(new CommunityDragonConfig());
        builder.Services.AddSingleton<CommunityDragonManagerV2>();
        builder.Services.AddSingleton(new GameDetectionConfig());
        builder.Services.AddSingleton(new GameCameraConfig());
        builder.Services.AddSingleton<IUpdateProvider, NoUpdates>();
        _app = builder.Build();
        _app.MapControllers();
        await _app.StartAsync();
        _client = _app.GetTestClient();
    }

    public async Task DisposeAsync() => await _app.DisposeAsync();

    [Fact]
    public async Task PartialAppPayloadChangesOnlyTheSentSettingAndCasterModeRoundTrips()
    {
        var app = _app.Services.GetRequiredService<AppConfig>();
        // The current value is read first, so the test toggles it whatever the default is.
        var enabledBefore = await _client.GetFromJsonAsync<bool>("api/settings/hotkeys/enabled");
        var themeBefore = app.AppTheme;

        // Only hotkeysEnabled is sent, and 201 is expected. Settings left out, such as the theme,
        // must keep their values.
        var set = await _client.PostAsJsonAsync("api/settings/app", new JsonObject { ["hotkeysEnabled"] = !enabledBefore });
        Assert.Equal(201, (int)set.StatusCode);
        Assert.Equal(!enabledBefore, await _client.GetFromJsonAsync<bool>("api/settings/hotkeys/enabled"));
        Assert.Equal(themeBefore, app.AppTheme);

        var update = new JsonObject
        {
            ["ingamePages"] = new JsonArray(new JsonObject { ["pageId"] = "main", ["name"] = "Main", ["order"] = 0 }),
            ["ingameOverlayConfigs"] = new JsonArray(new JsonObject
            {
                ["id"] = "btn-1", ["overlayName"] = "Inhibitors", ["pageId"] = "main", ["allowTimePeriod"] = true, ["timePeriod"] = 15
            }),
        };
        (await _client.PostAsJsonAsync("api/settings/castermode/update", update)).EnsureSuccessStatusCode();

        var read = await _client.GetFromJsonAsync<JsonObject>("api/settings/castermode");
        var button = read!["ingameOverlayConfigs"]![0]!;
        Assert.Equal("Inhibitors", (string?)button["overlayName"]);
        Assert.Equal(15, (int?)button["timePeriod"]);
        Assert.Equal("main", (string?)read["ingamePages"]![0]!["pageId"]);
        // The lookup by id is rebuilt from the saved list, not only the list that is read back.
        Assert.True(_app.Services.GetRequiredService<CastermodeConfig>().IngameOverlayConfigsById.ContainsKey("btn-1"));
    }
}
