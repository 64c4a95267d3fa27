using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Common.Config;
using MiviDex.Common.Data.AppState;
using MiviDex.Web.Controllers;
using MiviDex.Web.Services;

namespace MiviDex.Tests.Assets;

/// <summary>
/// /api/display assets through DisplaySettingsController and AssetManagerService as the host
/// registers them, on the tests' temporary data folder.
/// </summary>
public sealed class DisplayAssetTests : IAsyncLifetime
{
    private WebApplication _app = null!;
    private HttpClient _client = null!;

    public async Task InitializeAsync()
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseTestServer();
        builder.Services.AddControllers().AddApplicationPart(typeof(DisplaySettingsController).Assembly);
        // The persistent data comes from the config in the tests' temporary data folder.
        builder.Services.AddSingleton(_ => ConfigUtils.LoadConfig<PersistentDataCache>());
        builder.Services.AddSingleton<IAssetManager, AssetManagerService>();
        // The hosted service resolves to the same singleton as IAssetManager;
        // AddHostedService<AssetManagerService>() would build a second instance.
        builder.Services.AddHostedService(sp => (AssetManagerService)sp.GetRequiredService<IAssetManager>());
        _app = builder.Build();
        _app.MapControllers();
        await _app.StartAsync();
        _client = _app.GetTestClient();
    }

    public async Task DisposeAsync() => await _app.DisposeAsync();

    /// <summary>
    /// A null file name is passed through as sent, so the controller sees the field missing.
    /// </summary>
    private async Task<HttpResponseMessage> Import(string path, string data, string? fileName = null) =>
        await _client.PutAsJsonAsync("/api/display/asset/import",
            new DisplaySettingsController.AssetImportArgs { AssetPath = path, AssetData = data, OriginalFileName = fileName! });

    [Fact]
    public async Task Imported_asset_is_recent_until_deleted()
    {
        var data = "data:image/png;base64," + Convert.ToBase64String([137, 80, 78, 71, 1, 2, 3]);
        var import = await Import("/logos", data, "team.png");
        Assert.Equal(HttpStatusCode.OK, import.StatusCode);
        var url = await import.Content.ReadAsStringAsync();
        // The URL is the import path and original file name under /cache/style.
        Assert.Equal("/cache/style/logos/team.png", url);

        var recent = JsonNode.Parse(await _client.GetStringAsync("/api/display/assets/recent"))!["assets"]!.AsArray();
        Assert.Contains(recent, n => n!.GetValue<string>() == url);

        Assert.Equal(HttpStatusCode.OK, (await _client.DeleteAsync("/api/display/asset?assetPath=" + Uri.EscapeDataString(url))).StatusCode);
        recent = JsonNode.Parse(await _client.GetStringAsync("/api/display/assets/recent"))!["assets"]!.AsArray();
        Assert.DoesNotContain(recent, n => n!.GetValue<string>() == url);
        // Once deleted, the file is gone, so a second delete answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await _client.DeleteAsync("/api/display/asset?assetPath=" + Uri.EscapeDataString(url))).StatusCode);
    }

    [Fact]
    public async Task Missing_fields_or_data_that_is_no_data_url_are_refused()
    {
        // An empty asset path is refused.
        Assert.Equal(HttpStatusCode.BadRequest, (await Import("", "data:image/png;base64,AAAA")).StatusCode);
        // Data without a comma cannot be split into a data URL header and its payload.
        Assert.Equal(HttpStatusCode.BadRequest, (await Import("logos", "no comma here")).StatusCode);
    }
}
