using System.Collections.Concurrent;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Amazon.Runtime;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MiviDex.Common.Auth.Config;
using Farsight.Auth;
using MiviDex.Common.Auth.Services;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Export;
using MiviDex.Common.Style.Serialization;
using MiviDex.Common.Style.Set;
using MiviDex.Web.Api.Dto;
using MiviDex.Web.Config.Style.Ingame.IngameTypes;
using MiviDex.Web.Controllers;
using MiviDex.Web.ModelBinders;
using MiviDex.Web.Services;
using static MiviDex.Web.Services.StyleCloudSyncService;

namespace MiviDex.Tests.Assets;

/// <summary>
/// /api/style/cloud served by StyleCloudSyncController against a style registry on this machine: a
/// small server answering the registry calls and the presigned package addresses the service uses.
/// </summary>
public sealed class StyleCloudSyncTests : IAsyncLifetime
{
    private WebApplication _registry = null!;
    private WebApplication _app = null!;
    private HttpClient _client = null!;
    /// <summary>
    /// The cloud store lives in memory, keyed by cloud id; the registry server handles requests on
    /// its own threads.
    /// </summary>
    private readonly ConcurrentDictionary<string, (CloudStyleSetMetadata Metadata, byte[] Package)> _cloud = new();

    public async Task InitializeAsync()
    {
        var registry = WebApplication.CreateSlimBuilder();
        registry.WebHost.UseUrls("http://127.0.0.1:0");
        registry.Logging.ClearProviders();
        _registry = registry.Build();
        // The registry calls are signed; the presigned package addresses are not.
        _registry.Use((context, next) =>
            context.Request.Path.StartsWithSegments("/style-sync") &&
            !context.Request.Headers.Authorization.ToString().StartsWith("AWS4-HMAC-SHA256")
                ? Results.StatusCode(403).ExecuteAsync(context)
                : next(context));
        _registry.MapPost("/style-sync/upload", (CloudStyleSetUploadRequest request) =>
        {
            // With ExistingCloudId the entry is replaced, so re-uploading a set keeps its id.
            var id = request.ExistingCloudId ?? Guid.NewGuid().ToString("N");
            _cloud[id] = (new CloudStyleSetMetadata
            {
                Id = id, Name = request.Name, Phase = request.Phase, ContentHash = request.ContentHash, Size = request.Size
            }, []);
            return Results.Json(new CloudStyleSetUploadResponse { Id = id, UploadUrl = $"{StyleCloudSyncService.BaseUrl}s3/{id}" });
        });
        // A PUT only succeeds for an id announced by upload first.
        _registry.MapPut("/s3/{id}", async (string id, HttpRequest request) =>
        {
            using var body = new MemoryStream();
            await request.Body.CopyToAsync(body);
            _cloud[id] = (_cloud[id].Metadata, body.ToArray());
            return Results.Ok();
        });
        _registry.MapPost("/style-sync/confirm/{id}", (string id) => _cloud.ContainsKey(id) ? Results.Ok() : Results.NotFound());
        _registry.MapGet("/style-sync/list", () =>
            Results.Json(new CloudStyleSetsResponse { StyleSets = _cloud.Values.Select(v => v.Metadata).ToList() }));
        _registry.MapGet("/style-sync/metadata/{id}", (string id) =>
            _cloud.TryGetValue(id, out var entry) ? Results.Json(entry.Metadata) : Results.NotFound());
        _registry.MapGet("/style-sync/download/{id}", (string id) =>
            _cloud.TryGetValue(id, out var entry)
                ? Results.Json(new CloudStyleSetDownloadResponse { DownloadUrl = $"{StyleCloudSyncService.BaseUrl}s3/{id}", Metadata = entry.Metadata })
                : Results.NotFound());
        _registry.MapGet("/s3/{id}", (string id) => Results.Bytes(_cloud[id].Package));
        await _registry.StartAsync();
        // BaseUrl is static; it is set only after the registry has bound its port, and it needs
        // the trailing slash because paths such as "s3/{id}" are appended directly.
        StyleCloudSyncService.BaseUrl = _registry.Services.GetRequiredService<IServer>()
            .Features.Get<IServerAddressesFeature>()!.Addresses.First() + "/";

        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseTestServer();
        // The provider goes first so route segments like "ingame" bind to SetPhaseType.
        builder.Services.AddControllers(o => o.ModelBinderProviders.Insert(0, new SetPhaseTypeModelBinderProvider()))
            .AddApplicationPart(typeof(StyleCloudSyncController).Assembly);
        builder.Services.AddSingleton(new CredentialsConfig());
        builder.Services.AddTransient<IFeatureProvider>(sp => sp.GetRequiredService<CredentialsConfig>());
        builder.Services.AddScoped<IFeatureEntitlementService, FeatureEntitlementService>();
        builder.Services.AddSingleton<ICredentialsValidationService, SignedIn>();
        // Any key will do: the registry checks only that the Authorization header is SigV4.
        builder.Services.AddSingleton<AWSCredentials>(new BasicAWSCredentials("test-key", "test-secret"));
        builder.Services.AddHttpClient();
        // The service signs its registry calls through this named client.
        builder.Services.AddHttpClient("aws-execute-api");
        builder.Services.AddSingleton<StyleVariantManager>();
        builder.Services.AddSingleton<StyleSetManager>();
        builder.Services.AddTransient<IStyleVariantSerializer, StyleJsonSerializer>();
        StyleExportServiceExtensions.AddStyleExportServices(builder.Services, null);
        builder.Services.AddSingleton<StyleCloudSyncService>();
        _app = builder.Build();
        _app.MapControllers();
        await _app.StartAsync();
        _client = _app.GetTestClient();

        // The controller is gated on the Utility feature: this test grants it to its own session.
        var credentials = _app.Services.GetRequiredService<CredentialsConfig>();
        // The session expires an hour later, well after these tests end.
        credentials.SetSession("test", "id", "access", "refresh", DateTime.UtcNow.AddHours(1), null);
        credentials.SetFeatures(["Utility"]);
    }

    public async Task DisposeAsync()
    {
        await _app.DisposeAsync();
        await _registry.DisposeAsync();
    }


    /// <summary>
    /// The variant is saved before the set so the set's entry names a variant that exists.
    /// </summary>
    private void CreateSet(string setName, string variantName, string width)
    {
        var variants = _app.Services.GetRequiredService<StyleVariantManager>();
        var sets = _app.Services.GetRequiredService<StyleSetManager>();
        var variant = new KillFeedV2();
        variant.Container.Sizing.Width = width;
        variants.CreateStyleVariant(variant, variantName);
        var styleSet = new StyleSet(sets, SetPhaseType.InGame);
        styleSet.AddVariantEntry<KillFeedV2>(variantName, makeActive: true);
        sets.CreateStyleSet(SetPhaseType.InGame, setName, styleSet);
    }

    [Fact]
    public async Task Uploaded_set_is_listed_and_downloads_again_after_local_delete()
    {
        CreateSet("Cloudy", "CloudyFeed", "19vw");

        var upload = await _client.PostAsync("/api/style/cloud/upload/ingame/Cloudy", null);
        Assert.Equal(HttpStatusCode.OK, upload.StatusCode);
        var cloudId = JsonNode.Parse(await upload.Content.ReadAsStringAsync())!["metadata"]!["id"]!.GetValue<string>();
        // A non-empty package shows the service followed the presigned upload address.
        Assert.NotEmpty(_cloud[cloudId].Package);

        var list = JsonNode.Parse(await _client.GetStringAsync("/api/style/cloud/list"))!["styleSets"]!.AsArray();
        // The local set still exists, so the listed cloud set counts as synced locally.
        Assert.True(Assert.Single(list)!["isSyncedLocally"]!.GetValue<bool>());

        // A local set of that name is not overwritten unless asked.
        Assert.Equal(HttpStatusCode.Conflict, (await _client.PostAsync($"/api/style/cloud/download/{cloudId}", null)).StatusCode);

        var sets = _app.Services.GetRequiredService<StyleSetManager>();
        Assert.True(sets.DeleteStyleSet(SetPhaseType.InGame, "Cloudy"));
        // The variant is deleted too, so the download has to restore it with its 19vw width.
        Assert.True(_app.Services.GetRequiredService<StyleVariantManager>().DeleteStyleVariant("KillFeedV2", "CloudyFeed"));

        var download = await _client.PostAsync($"/api/style/cloud/download/{cloudId}", null);
        Assert.Equal(HttpStatusCode.OK, download.StatusCode);
        var styleSet = sets.GetStyleSet(SetPhaseType.InGame, "Cloudy", StyleSetLoadingMode.OnLoadRaw)!;
        Assert.Equal("CloudyFeed", styleSet["KillFeedV2"].Variant);
        Assert.Equal("19vw", ((KillFeedV2)styleSet.Style!["KillFeedV2"]).Container.Sizing.Width);
    }

    [Fact]
    public async Task Changes_are_found_by_content_hash_and_an_unchanged_push_is_skipped()
    {
        CreateSet("Hashed", "HashedFeed", "11vw");
        var upload = await _client.PostAsync("/api/style/cloud/upload/ingame/Hashed", null);
        var cloudId = JsonNode.Parse(await upload.Content.ReadAsStringAsync())!["metadata"]!["id"]!.GetValue<string>();

        // Right after the upload, the local and cloud content hashes match.
        var unchanged = JsonNode.Parse(await _client.GetStringAsync($"/api/style/cloud/changes/ingame/Hashed/{cloudId}"))!;
        Assert.False(unchanged["hasChanges"]!.GetValue<bool>());
        var push = JsonNode.Parse(await (await _client.PostAsync($"/api/style/cloud/push/ingame/Hashed?cloudId={cloudId}", null)).Content.ReadAsStringAsync())!;
        Assert.Equal(0, push["syncedCount"]!.GetValue<int>());

        var variants = _app.Services.GetRequiredService<StyleVariantManager>();
        var variant = new KillFeedV2();
        variant.Container.Sizing.Width = "12vw";
        // Changing a variant the set uses changes the set's content hash.
        variants.SaveStyleVariant(typeof(KillFeedV2), "HashedFeed", variant);
        var changed = JsonNode.Parse(await _client.GetStringAsync($"/api/style/cloud/changes/ingame/Hashed/{cloudId}"))!;
        Assert.True(changed["hasChanges"]!.GetValue<bool>());
    }

    [Fact]
    public async Task Unknown_local_set_or_cloud_id_answers_not_found()
    {
        Assert.Equal(HttpStatusCode.NotFound, (await _client.PostAsync("/api/style/cloud/upload/ingame/Nowhere", null)).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await _client.PostAsync("/api/style/cloud/download/no-such-id", null)).StatusCode);
    }

    /// <summary>
    /// Arguments are local hash, cloud hash and the hash at last sync. Equal sides are up to date,
    /// and with no baseline a difference is skipped. When only one side differs from the baseline,
    /// that side wins; when both differ, it is a conflict.
    /// </summary>
    [Theory]
    [InlineData("h1", "h1", null, SyncAction.UpToDate)]
    [InlineData("h1", "h2", null, SyncAction.NoBaselineSkip)]
    [InlineData("a", "b", "a", SyncAction.TakeCloud)]
    [InlineData("c", "a", "a", SyncAction.PushLocal)]
    [InlineData("c", "b", "a", SyncAction.ConflictSkip)]
    public void Launch_sync_takes_only_the_side_that_moved(string local, string cloud, string? baseline, SyncAction expected)
    {
        Assert.Equal(expected, DecideSyncAction(local, cloud, baseline));
    }

    /// <summary>
    /// A session that is valid; the cloud calls only ask whether it is.
    /// </summary>
    private sealed class SignedIn : ICredentialsValidationService
    {
        public Task<bool> ValidateAndRefreshAsync(CancellationToken cancellationToken = default) => Task.FromResult(true);

        public void Invalidate()
        {
        }
    }
}
