using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Amazon.Runtime;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Common.Auth.Services;
using MiviDex.Common.CustomOverlay;
using MiviDex.Web.Controllers;
using MiviDex.Web.Middleware;
using MiviDex.Web.Services;

namespace MiviDex.Tests.CustomOverlay;

/// <summary>
/// /api/customoverlay and /custom on a test server, with the overlay services registered and the
/// middleware placed the way Startup does it.
/// </summary>
public sealed class CustomOverlayTests : IAsyncLifetime
{
    /// <summary>
    /// Validation always fails, so nothing in these tests runs as a signed-in account.
    /// </summary>
    private sealed class NoSession : ICredentialsValidationService
    {
        public Task<bool> ValidateAndRefreshAsync(CancellationToken cancellationToken = default) => Task.FromResult(false);
        public void Invalidate() { }
    }

    private WebApplication _app = null!;
    private HttpClient _client = null!;
    /// <summary>
    /// The folder name is unique per test instance, so tests never share or delete each other's
    /// files.
    /// </summary>
    private readonly string _source = Path.Combine(Path.GetTempPath(), "overlay-src-" + Guid.NewGuid().ToString("N"));

    public async Task InitializeAsync()
    {
        Directory.CreateDirectory(_source);
        // The script uses a root path so the test can check that it is rewritten under the
        // overlay's base.
        await File.WriteAllTextAsync(Path.Combine(_source, "index.html"), "<html><head><script src=\"/app.js\"></script></head><body>score</body></html>");
        await File.WriteAllTextAsync(Path.Combine(_source, "app.js"), "console.log('hi');");

        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseTestServer();
        builder.Services.AddControllers().AddApplicationPart(typeof(CustomOverlayController).Assembly);
        builder.Services.AddHttpClient();
        // The overlay services are built with AWSCredentials, so anonymous ones are registered.
        builder.Services.AddSingleton<AWSCredentials>(new AnonymousAWSCredentials());
        builder.Services.AddSingleton<ICredentialsValidationService, NoSession>();
        builder.Services.AddSingleton(new CustomOverlaysConfig());
        builder.Services.AddSingleton<CustomOverlayManager>();
        builder.Services.AddSingleton<CustomOverlayPackageService>();
        builder.Services.AddSingleton<CustomOverlayCloudSyncService>();
        builder.Services.AddSingleton<CustomOverlayDevServerManager>();
        // The hosted service resolves the same singleton, so the dev servers the host starts and
        // stops are the ones the controller sees.
        builder.Services.AddHostedService(sp => sp.GetRequiredService<CustomOverlayDevServerManager>());
        builder.Services.AddSingleton<CustomOverlayRoutingMiddleware>();
        _app = builder.Build();
        // The middleware starts watching before the app serves. It is placed ahead of
        // MapControllers, so /custom is handled before controller routing.
        var overlayMiddleware = _app.Services.GetRequiredService<CustomOverlayRoutingMiddleware>();
        overlayMiddleware.StartWatching();
        _app.Use(next => ctx => overlayMiddleware.InvokeAsync(ctx, next));
        _app.MapControllers();
        await _app.StartAsync();
        _client = _app.GetTestClient();
    }

    public async Task DisposeAsync()
    {
        await _app.DisposeAsync();
        // The app is disposed first, so its hosted services and the watch stop before the folder
        // is removed.
        Directory.Delete(_source, recursive: true);
    }

    private static JsonElement Json(string text) => JsonDocument.Parse(text).RootElement;

    [Fact]
    public async Task OverlayIsServedUnderCustomUntilDeletedAndRoundTripsAsAPackage()
    {
        // Mode 1 is the dev-server mode used by the tests below.
        var created = await _client.PostAsJsonAsync("/api/customoverlay", new { name = "Score Bug", mode = 0, sourcePath = _source });
        Assert.Equal(HttpStatusCode.Created, created.StatusCode);
        var overlay = Json(await created.Content.ReadAsStringAsync());
        var id = overlay.GetProperty("id").GetString();
        // The slug comes from the name: "Score Bug" becomes "score-bug".
        Assert.Equal("score-bug", overlay.GetProperty("slug").GetString());

        // The page is served with its root paths moved under the overlay's own base.
        var page = await _client.GetStringAsync("/custom/score-bug/");
        Assert.Contains("score", page);
        Assert.Contains("/custom/score-bug/app.js", page);
        Assert.Equal("console.log('hi');", await _client.GetStringAsync("/custom/score-bug/app.js"));

        // The package is exported before the delete, so the import below can bring the overlay
        // back.
        var package = await _client.GetByteArrayAsync($"/api/customoverlay/{id}/export");

        Assert.Equal(HttpStatusCode.NoContent, (await _client.DeleteAsync($"/api/customoverlay/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("/custom/score-bug/")).StatusCode);
        // A folder the user registered stays on disk.
        Assert.True(File.Exists(Path.Combine(_source, "index.html")));

        // The upload goes in the "file" form field.
        var form = new MultipartFormDataContent { { new ByteArrayContent(package), "file", "score.lboverlay" } };
        var imported = await _client.PostAsync("/api/customoverlay/import", form);
        Assert.Equal(HttpStatusCode.Created, imported.StatusCode);
        var importedOverlay = Json(await imported.Content.ReadAsStringAsync());
        Assert.True(importedOverlay.GetProperty("isManagedPackage").GetBoolean());
        Assert.Contains("score", await _client.GetStringAsync("/custom/score-bug/"));

        // Deleting an imported overlay removes the folder the program made for it.
        var importedId = importedOverlay.GetProperty("id").GetString();
        var details = Json(await _client.GetStringAsync($"/api/customoverlay/{importedId}/details"));
        var managedPath = details.GetProperty("sourcePath").GetString()!;
        Assert.Equal(HttpStatusCode.NoContent, (await _client.DeleteAsync($"/api/customoverlay/{importedId}")).StatusCode);
        Assert.False(Directory.Exists(managedPath));
    }

    [Fact]
    public async Task RegistrationIsRefusedForAMissingFolderAndDevOverlaysAreNotExported()
    {
        // A folder that does not exist is refused with 400.
        var missing = await _client.PostAsJsonAsync("/api/customoverlay", new { name = "X", mode = 0, sourcePath = _source + "-none" });
        Assert.Equal(HttpStatusCode.BadRequest, missing.StatusCode);

        var dev = Json(await (await _client.PostAsJsonAsync("/api/customoverlay", new { name = "Dev One", mode = 1, sourcePath = _source })).Content.ReadAsStringAsync());
        var id = dev.GetProperty("id").GetString();
        // Dev overlays are refused for export with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await _client.GetAsync($"/api/customoverlay/{id}/export")).StatusCode);
        // No dev server runs, so /custom has nothing to hand on.
        Assert.Equal(HttpStatusCode.ServiceUnavailable, (await _client.GetAsync("/custom/dev-one/")).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await _client.DeleteAsync($"/api/customoverlay/{id}")).StatusCode);
    }

    [Fact]
    public async Task DevOverlayRunsItsOwnNpmScriptAndCustomRedirectsToIt()
    {
        // The "dev" script runs server.js. That server listens on port 0, so the OS picks a free
        // port, and it prints the URL it is listening on.
        await File.WriteAllTextAsync(Path.Combine(_source, "package.json"), "{\"name\":\"dev-one\",\"version\":\"1.0.0\",\"scripts\":{\"dev\":\"node server.js\"}}");
        await File.WriteAllTextAsync(Path.Combine(_source, "server.js"),
            "const s=require('http').createServer((q,r)=>r.end('dev'));s.listen(0,'127.0.0.1',()=>console.log('Local: http://127.0.0.1:'+s.address().port+'/'));");
        var dev = Json(await (await _client.PostAsJsonAsync("/api/customoverlay", new { name = "Dev One", mode = 1, sourcePath = _source, devScript = "dev" })).Content.ReadAsStringAsync());
        var id = dev.GetProperty("id").GetString();

        var started = Json(await (await _client.PostAsync($"/api/customoverlay/{id}/devserver/start", null)).Content.ReadAsStringAsync());
        var url = started.GetProperty("url").GetString()!;
        Assert.StartsWith("http://127.0.0.1:", url);
        var redirect = await _client.GetAsync("/custom/dev-one/");
        Assert.Equal(HttpStatusCode.Redirect, redirect.StatusCode);
        // The redirect target ends in exactly one slash.
        Assert.Equal(url.TrimEnd('/') + "/", redirect.Headers.Location!.ToString());
        // A separate HttpClient is used because the test client only reaches the in-memory test
        // server.
        Assert.Equal("dev", await new HttpClient().GetStringAsync(url));
        Assert.Contains(url, await _client.GetStringAsync($"/api/customoverlay/{id}/devserver/logs"));

        Assert.Equal(HttpStatusCode.NoContent, (await _client.PostAsync($"/api/customoverlay/{id}/devserver/stop", null)).StatusCode);
        Assert.Equal(HttpStatusCode.ServiceUnavailable, (await _client.GetAsync("/custom/dev-one/")).StatusCode);
        // Once the server is stopped, nothing listens on that port and the request fails.
        await Assert.ThrowsAsync<HttpRequestException>(() => new HttpClient().GetStringAsync(url));
        // Cleanup only: the result is not checked.
        await _client.DeleteAsync($"/api/customoverlay/{id}");
    }
}
