using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Serialization;
using MiviDex.Web.Controllers;

namespace MiviDex.Tests.Style;

/// <summary>
/// /api/style/variants served by StyleVariantController with the variant manager and serializer the
/// host registers, on the tests' temporary data folder.
/// </summary>
public sealed class StyleVariantControllerTests : IAsyncLifetime
{
    private WebApplication _app = null!;
    private HttpClient _client = null!;

    public async Task InitializeAsync()
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseTestServer();
        // The test assembly is the entry point, so the controller's assembly must be added as an
        // application part.
        builder.Services.AddControllers().AddApplicationPart(typeof(StyleVariantController).Assembly);
        // A singleton, so the handler attached below is on the instance the controller uses.
        builder.Services.AddSingleton<StyleVariantManager>();
        builder.Services.AddTransient<IStyleVariantSerializer, StyleJsonSerializer>();
        _app = builder.Build();
        _app.MapControllers();
        await _app.StartAsync();
        _client = _app.GetTestClient();
    }

    public async Task DisposeAsync() => await _app.DisposeAsync();

    [Fact]
    public async Task Saved_variant_is_listed_read_back_and_deleted()
    {
        var updates = new List<StyleVariantUpdatedEventArgs>();
        _app.Services.GetRequiredService<StyleVariantManager>().StyleVariantUpdated += (_, e) => updates.Add(e);
        var variant = new JsonObject();
        variant["customCss"] = ".entry { opacity: 0.5; }";
        variant["container"] = new JsonObject { ["sizing"] = new JsonObject { ["width"] = "21vw" } };

        // The body is raw JSON; the type comes from the route segment KillFeedV2.
        var save = await _client.PutAsJsonAsync("/api/style/variants/KillFeedV2/Broadcast", variant);
        Assert.Equal(HttpStatusCode.OK, save.StatusCode);

        var names = JsonNode.Parse(await _client.GetStringAsync("/api/style/variants/KillFeedV2"))!;
        Assert.Contains(names["custom"]!.AsArray(), n => n!.GetValue<string>() == "Broadcast");
        var read = JsonNode.Parse(await _client.GetStringAsync("/api/style/variants/KillFeedV2/Broadcast"))!;
        Assert.Equal(".entry { opacity: 0.5; }", read["customCss"]!.GetValue<string>());
        Assert.Equal("21vw", read["container"]!["sizing"]!["width"]!.GetValue<string>());
        // Exactly one update event comes from the save; it is checked before the duplicate runs.
        Assert.Equal("Broadcast", Assert.Single(updates).VariantName);

        var copy = await _client.PostAsync("/api/style/variants/KillFeedV2/Broadcast/duplicate?newName=Copy", null);
        Assert.Equal(HttpStatusCode.OK, copy.StatusCode);
        // "copy" differs from the existing "Copy" only in case and is refused.
        Assert.Equal(HttpStatusCode.BadRequest,
            (await _client.PostAsync("/api/style/variants/KillFeedV2/Broadcast/duplicate?newName=copy", null)).StatusCode);

        Assert.Equal(HttpStatusCode.OK, (await _client.DeleteAsync("/api/style/variants/KillFeedV2/Broadcast")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("/api/style/variants/KillFeedV2/Broadcast")).StatusCode);
        // A second delete of the same variant answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await _client.DeleteAsync("/api/style/variants/KillFeedV2/Broadcast")).StatusCode);
    }

    [Fact]
    public async Task Unknown_type_bad_name_and_unreadable_file_answer_as_the_controller_says()
    {
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("/api/style/variants/NoSuchType")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound,
            (await _client.PutAsJsonAsync("/api/style/variants/NoSuchType/Any", new JsonObject())).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest,
            (await _client.PutAsJsonAsync("/api/style/variants/KillFeedV2/a%3Cb", new JsonObject())).StatusCode);

        // Writes straight into the manager's custom folder, without going through the API.
        var folder = Path.Combine(StyleVariantManager.CustomVariantPath, "KillFeedV2");
        Directory.CreateDirectory(folder);
        await File.WriteAllTextAsync(Path.Combine(folder, "Broken.json"), "{ not json");
        // An unreadable file reads as 404 but is still listed under /failed.
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync("/api/style/variants/KillFeedV2/Broken")).StatusCode);
        var failures = JsonNode.Parse(await _client.GetStringAsync("/api/style/variants/failed"))!.AsArray();
        Assert.Contains(failures, f => f!["variantName"]!.GetValue<string>() == "Broken");
    }
}
