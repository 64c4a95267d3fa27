using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Farsight.Auth;
using Farsight.BBObject;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.Api.Scene;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Providers;
using MiviDex.Common.Auth.Services;
using MiviDex.Web.Middleware;

namespace MiviDex.Tests.Scene;

/// <summary>
/// The scene editor API over a scene library in a temporary folder, with the feature gate in force:
/// only a test's own call grants the scene editor feature.
/// </summary>
public sealed class SceneApiTests : IAsyncLifetime
{
    /// <summary>
    /// A fresh folder for each test class instance keeps every test's scene library apart.
    /// </summary>
    private readonly string _libraryPath = Path.Combine(Path.GetTempPath(), "mividex-scenes-" + Guid.NewGuid().ToString("N"));
    private WebApplication _app = null!;
    private HttpClient _client = null!;

    /// <summary>
    /// The feature is granted by default. AFreeAccountIsRefused restarts the host without it.
    /// </summary>
    public Task InitializeAsync() => StartAsync(grantFeature: true);

    public async Task DisposeAsync()
    {
        await _app.DisposeAsync();
        // Deletes recursively, after the host that used the folder is disposed.
        Directory.Delete(_libraryPath, true);
    }

    /// <summary>Starts the API on a SceneManager that loads the library anew, as the host does.</summary>
    private async Task StartAsync(bool grantFeature)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseTestServer();
        builder.Services.AddControllers().AddApplicationPart(typeof(SceneApiExtensions).Assembly);
        builder.Services.AddSingleton(new CredentialsConfig());
        // Transient, but it resolves the singleton, so SetFeatures calls made after start are what
        // every feature check reads.
        builder.Services.AddTransient<IFeatureProvider>(sp => sp.GetRequiredService<CredentialsConfig>());
        builder.Services.AddScoped<IFeatureEntitlementService, FeatureEntitlementService>();
        var manager = new SceneManager(new SceneLibraryPaths(_libraryPath), NullLoggerFactory.Instance);
        // Assets are loaded before scenes, in the host's order. After a restart only what was
        // saved to the folder is seen.
        manager.AssetManager.LoadExistingAssets();
        await manager.LoadAllScenesAsync();
        builder.Services.AddSingleton(manager);
        builder.Services.AddSceneApi();
        _app = builder.Build();
        // Added before the controllers are mapped, so it runs ahead of them in the pipeline.
        _app.UseTierContext();
        _app.MapControllers();
        await _app.StartAsync();
        _client = _app.GetTestClient();
        // The session and features are set on the singleton after start. Every later request sees
        // the grant.
        if (grantFeature)
        {
            var credentials = _app.Services.GetRequiredService<CredentialsConfig>();
            credentials.SetSession("test", "id", "access", "refresh", DateTime.UtcNow.AddHours(1), null);
            credentials.SetFeatures(["SceneEditorOperator"]);
        }
    }

    private async Task RestartAsync(bool grantFeature = true)
    {
        // The old host goes first, and the new one reuses the same library folder. Unsaved changes
        // vanish, as on a real restart.
        await _app.DisposeAsync();
        await StartAsync(grantFeature);
    }

    private async Task<JsonElement> Json(HttpResponseMessage response)
    {
        // The failure message carries the status code and body, so a refused call shows why.
        Assert.True(response.IsSuccessStatusCode, $"{(int)response.StatusCode}: {await response.Content.ReadAsStringAsync()}");
        return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
    }

    [Fact]
    public async Task ASavedSceneWithAnEntityAndComponentsIsListedAndReadBackAfterARestart()
    {
        Assert.Equal(HttpStatusCode.Created, (await _client.PostAsJsonAsync("/api/scene-editor/scenes", new { name = "Stage" })).StatusCode);
        var entity = await Json(await _client.PostAsJsonAsync("/api/scene-editor/scenes/Stage/entities", new
        {
            name = "Banner",
            visible = true,
            intensity = 0.5,
            textRenderer = new { text = "Game 1", fontAssetId = "Inter", color = new { r = 10, g = 20, b = 30, a = 255 } }
        }));
        ulong id = entity.GetProperty("id").GetUInt64();
        await Json(await _client.PutAsJsonAsync($"/api/scene-editor/scenes/Stage/entities/{id}/components/DecalProjector",
            new { decalAssetId = "logo.png", aspectMultiplier = 2 }));
        Assert.Equal(HttpStatusCode.NoContent, (await _client.PostAsync("/api/scene-editor/scenes/Stage/save", null)).StatusCode);
        // Added after the save, so it is not on disk.
        await Json(await _client.PostAsJsonAsync("/api/scene-editor/scenes/Stage/entities", new { name = "Unsaved" }));

        await RestartAsync();

        var scenes = await Json(await _client.GetAsync("/api/scene-editor/scenes"));
        var stage = Assert.Single(scenes.EnumerateArray());
        Assert.Equal("Stage", stage.GetProperty("name").GetString());
        // One entity, not two: "Unsaved" existed only in memory before the restart.
        Assert.Equal(1, stage.GetProperty("entityCount").GetInt32());

        var read = await Json(await _client.GetAsync($"/api/scene-editor/scenes/Stage/entities/{id}"));
        Assert.Equal("Banner", read.GetProperty("name").GetString());
        var components = read.GetProperty("components").EnumerateArray().ToList();
        // Components are picked by their numeric kind, and each kind carries its data under its
        // own property. The request's fontAssetId reads back as fontName.
        var text = components.Single(c => c.GetProperty("kind").GetInt32() == 7).GetProperty("textRenderer");
        Assert.Equal("Game 1", text.GetProperty("text").GetString());
        Assert.Equal("Inter", text.GetProperty("fontName").GetString());
        Assert.Equal(20, text.GetProperty("colorG").GetInt32());
        var decal = components.Single(c => c.GetProperty("kind").GetInt32() == 6).GetProperty("decalProjector");
        Assert.Equal("logo.png", decal.GetProperty("textureAsset").GetString());
        // The intensity sent on create comes back as the visibility opacity, 0.5.
        Assert.Equal(0.5f, components.Single(c => c.GetProperty("kind").GetInt32() == 2).GetProperty("visibility").GetProperty("opacity").GetSingle());
        // Every entity keeps its transform.
        Assert.Contains(components, c => c.GetProperty("kind").GetInt32() == 1);

        Assert.Equal(HttpStatusCode.NoContent, (await _client.DeleteAsync("/api/scene-editor/scenes/Stage")).StatusCode);
        await RestartAsync();
        Assert.Empty((await Json(await _client.GetAsync("/api/scene-editor/scenes"))).EnumerateArray());
    }

    [Fact]
    public async Task SceneNamesMustBeFreeAndUsableAsFileNames()
    {
        Assert.Equal(HttpStatusCode.Created, (await _client.PostAsJsonAsync("/api/scene-editor/scenes", new { name = "Stage" })).StatusCode);
        // "stage" collides with "Stage", so names are compared without regard to case.
        Assert.Equal(HttpStatusCode.Conflict, (await _client.PostAsJsonAsync("/api/scene-editor/scenes", new { name = "stage" })).StatusCode);
        // A name with path separators or ".." is refused as a file name.
        Assert.Equal(HttpStatusCode.BadRequest, (await _client.PostAsJsonAsync("/api/scene-editor/scenes", new { name = "../escape" })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("/api/scene-editor/scenes/Missing")).StatusCode);
    }

    [Fact]
    public async Task AnInvalidScriptReportsItsErrorAndLine()
    {
        const string broken = "void main()\n{\n    print(\"x\";\n}\n";
        var result = await Json(await _client.PostAsJsonAsync("/api/scene-editor/scripts/validate", new { name = "Broken", content = broken }));
        Assert.False(result.GetProperty("valid").GetBoolean());
        Assert.Equal(4, result.GetProperty("lineNumber").GetInt32());
        Assert.Contains("'}'", result.GetProperty("message").GetString());

        // A brace inside a string literal and a parenthesis inside a comment do not count as code.
        result = await Json(await _client.PostAsJsonAsync("/api/scene-editor/scripts/validate", new { name = "Fine", content = "void main() { print(\"}\"); } // )" }));
        Assert.True(result.GetProperty("valid").GetBoolean());

        // A library script that does not compile shows in the script errors under its name.
        await Json(await _client.PostAsJsonAsync("/api/scene-editor/scripts", new { name = "Broken", content = broken }));
        await Json(await _client.PostAsJsonAsync("/api/scene-editor/scripts", new { name = "Unclosed", content = "string s = \"open;\n" }));
        var errors = (await Json(await _client.GetAsync("/api/scene-editor/scripts/errors"))).EnumerateArray().ToList();
        Assert.Equal(["Broken", "Unclosed"], errors.Select(e => e.GetProperty("scriptName").GetString()).Order());
        Assert.Equal(1, errors.Single(e => e.GetProperty("scriptName").GetString() == "Unclosed").GetProperty("lineNumber").GetInt32());
    }

    [Fact]
    public async Task AScriptInUseCannotBeDeleted()
    {
        await _client.PostAsJsonAsync("/api/scene-editor/scenes", new { name = "Stage" });
        var script = await Json(await _client.PostAsJsonAsync("/api/scene-editor/scripts", new { name = "Spin", content = "void update() {}" }));
        string scriptId = script.GetProperty("id").GetString()!;
        var entity = await Json(await _client.PostAsJsonAsync("/api/scene-editor/scenes/Stage/entities", new
        {
            name = "Spinner",
            script = new { scripts = new[] { new { assetId = scriptId, name = "Spin", enabled = true } } }
        }));

        // The script is referenced by the entity's script component, so deletion is refused with
        // 409.
        Assert.Equal(HttpStatusCode.Conflict, (await _client.DeleteAsync($"/api/scene-editor/scripts/{scriptId}")).StatusCode);
        // Transform cannot be removed from an entity.
        Assert.Equal(HttpStatusCode.BadRequest,
            (await _client.DeleteAsync($"/api/scene-editor/scenes/Stage/entities/{entity.GetProperty("id")}/components/Transform")).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent,
            (await _client.DeleteAsync($"/api/scene-editor/scenes/Stage/entities/{entity.GetProperty("id")}/components/Script")).StatusCode);
        // With the referencing component gone, the same delete now succeeds.
        Assert.Equal(HttpStatusCode.NoContent, (await _client.DeleteAsync($"/api/scene-editor/scripts/{scriptId}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"/api/scene-editor/scripts/{scriptId}")).StatusCode);
    }

    [Fact]
    public async Task AFreeAccountIsRefused()
    {
        await RestartAsync(grantFeature: false);
        // Without the feature even listing scenes is refused with 403.
        Assert.Equal(HttpStatusCode.Forbidden, (await _client.GetAsync("/api/scene-editor/scenes")).StatusCode);
    }
}
