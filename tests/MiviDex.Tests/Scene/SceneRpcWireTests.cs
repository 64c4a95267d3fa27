using Farsight.Auth;
using Farsight.BBObject;
using FlatSharp;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.Api.Scene;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Config;
using MiviDex.GameLib.Cinematics.Data;
using MiviDex.Rpc.Client;
using MiviDex.Tests.Rpc;
using MiviDex.Web.Config;
using MiviDex.Web.Rpc;
using MiviDex.Web.Rpc.Generated;
using MiviDex.Web.Services;
using MiviDex.Web.Services.StreamTextures;
using NordeTecIPC.LeagueBroadcast.Entity;
using NordeTecIPC.LeagueBroadcast.Scene;

namespace MiviDex.Tests.Scene;

/// <summary>
/// The scene RPC service on /ws/rpc as a browser client reaches it: its answers cross the wire in
/// the DTOs' table layout, and a subscriber hears the scene's component changes. The account holds
/// the scene and script editor features unless a test takes them away.
/// </summary>
public sealed class SceneRpcWireTests : IAsyncLifetime
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
    /// <summary>
    /// A fresh folder for each test class instance keeps every test's scene library apart.
    /// </summary>
    private readonly string _libraryPath = Path.Combine(Path.GetTempPath(), "mividex-scenes-" + Guid.NewGuid().ToString("N"));
    private RpcLoopbackServer _server = null!;
    private RpcClient _client = null!;

    public async Task InitializeAsync()
    {
        _server = await RpcLoopbackServer.StartAsync(services =>
        {
            // These are the services the scene RPC service needs beyond what the loopback server
            // already registers.
            ConfigUtils.RegisterAllConfigs(services);
            services.AddHttpClient();
            services.AddSingleton(new SceneManager(new SceneLibraryPaths(_libraryPath), NullLoggerFactory.Instance));
            services.AddSceneApi();
            services.AddSingleton<ManagedOllamaRuntime>();
            services.AddSingleton<ScriptAiService>();
            services.AddSingleton<FontManager>();
            services.AddSingleton(new CredentialsConfig());
            services.AddTransient<IFeatureProvider>(sp => sp.GetRequiredService<CredentialsConfig>());
            services.AddSingleton<StreamTextureSessionService>();
            services.AddSingleton(new GizmoHotkeyConfig());
            services.AddSingleton(new CinematicHotkeyConfig());
            services.AddSingleton<GizmoHotkeyHandler>();
            services.AddScoped<ISceneRpc, SceneRpcImpl>();
        }, router => router.RegisterDispatcher<ISceneRpc>(SceneRpcDispatcher.Instance));
        // Features are set on the singleton after start. EachOperationNeedsTheFeatureOfItsRestTwin
        // changes them mid-test the same way.
        var credentials = _server.Services.GetRequiredService<CredentialsConfig>();
        credentials.SetSession("test", "id", "access", "refresh", DateTime.UtcNow.AddHours(1), null);
        credentials.SetFeatures(["SceneEditorOperator", "ScriptEditorAccess"]);
        _client = new RpcClient(new RpcClientOptions { Url = _server.RpcUrl }, new HybridRpcSerializerProvider());
        await _client.ConnectAsync(_server.RpcUrl);
    }

    public async Task DisposeAsync()
    {
        // The client is closed before the server it is connected to.
        await _client.DisposeAsync();
        await _server.DisposeAsync();
        Directory.Delete(_libraryPath, true);
    }

    [Fact]
    public async Task ScenesEntitiesComponentsAndScriptsCrossTheWireAndChangesReachSubscribers()
    {
        var created = await _client.CallAsync<SceneSummaryDto>("scene.create_scene", new CreateScene_Args { Name = "Stage" }).WaitAsync(Timeout);
        Assert.Equal("Stage", created.Name);
        var ids = await _client.CallAsync<EntityIdsResultDto>("scene.add_entities", new AddEntities_Args
        {
            SceneName = "Stage",
            ComponentsJson = """[{"name":"Banner","visible":false},{"name":"Ball","meshRenderer":{"modelPath":"ball.glb"}}]"""
        }).WaitAsync(Timeout);
        Assert.Equal(2, ids.EntityIds.Count);
        await _client.CallAsync<ScriptAssetDto>("scene.create_script_asset", new CreateScriptAsset_Args { SceneName = "Stage", Name = "Spin", Content = "void update() {" }).WaitAsync(Timeout);

        var subscription = await _client.SubscribeAsync<SceneEventWrapper>("scene.subscribe_events", new SubscribeEvents_Args { SceneName = "Stage" }).WaitAsync(Timeout);
        var changed = new TaskCompletionSource<SceneEntityChanged>(TaskCreationOptions.RunContinuationsAsynchronously);
        subscription.EventReceived += evt =>
        {
            // Only entity-change events complete the source; other scene events are ignored.
            if (evt.Event?.EntityChanged is { } entityChanged)
                changed.TrySetResult(entityChanged);
        };
        var request = new SetComponent { EntityId = ids.EntityIds[0], Component = new Component(new ComponentTextRenderer { Text = "Game 1", FontName = "Inter" }) };
        // GetMaxSize is an upper bound. Only the written bytes are base64-encoded and sent.
        var buffer = new byte[SetComponent.Serializer.GetMaxSize(request)];
        int written = SetComponent.Serializer.Write(new SpanWriter(), buffer, request);
        // The subscription is registered on the server by the time a later call is answered.
        await _client.CallAsync<SceneDetailDto>("scene.get_scene", new GetScene_Args { SceneName = "Stage" }).WaitAsync(Timeout);
        await _client.CallAsync("scene.set_component", new SetComponent_Args
        {
            SceneName = "Stage",
            EntityId = ids.EntityIds[0],
            ComponentDataB64 = Convert.ToBase64String(buffer, 0, written)
        }).WaitAsync(Timeout);
        var heard = await changed.Task.WaitAsync(Timeout);
        // The event's id type differs from the call's, so it is cast before comparing.
        Assert.Equal(ids.EntityIds[0], (uint)heard.EntityId);
        Assert.Equal("Game 1", Assert.Single(heard.ChangedComponents!).TextRenderer!.Text);

        var detail = await _client.CallAsync<SceneDetailDto>("scene.get_scene", new GetScene_Args { SceneName = "Stage" }).WaitAsync(Timeout);
        Assert.Equal(2, detail.EntityCount);
        // Entities come back in the order they were added.
        Assert.Equal(["Banner", "Ball"], detail.Entities.Select(e => e.Name));
        Assert.False(detail.Entities[0].Visible);
        // The mesh renderer gives Ball its type.
        Assert.Equal("mesh_renderer", detail.Entities[1].Type);
        Assert.Equal("Spin", Assert.Single(detail.ScriptLibrary).Name);

        var components = await _client.CallAsync<EntityComponentsResultDto>("scene.get_components", new GetComponents_Args
        {
            SceneName = "Stage",
            EntityId = ids.EntityIds[0],
            Kinds = [(byte)ComponentKind.TextRenderer, (byte)ComponentKind.Visibility]
        }).WaitAsync(Timeout);
        Assert.Equal(2, components.Components.Count);
        Assert.Equal("Inter", components.Components.Single(c => c.Kind == (byte)ComponentKind.TextRenderer).TextRenderer!.FontName);
        Assert.False(components.Components.Single(c => c.Kind == (byte)ComponentKind.Visibility).Visibility!.Visible);

        // Methods without arguments are called raw with an empty payload.
        var errors = await _client.CallRawAsync<ScriptErrorListResultDto>("scene.get_script_errors", []).WaitAsync(Timeout);
        var error = Assert.Single(errors.Errors);
        Assert.Equal("Spin", error.ScriptName);
        Assert.Equal(1, error.LineNumber);

        var missing = await Assert.ThrowsAsync<MiviDex.Rpc.RpcException>(() =>
            _client.CallAsync<SceneDetailDto>("scene.get_scene", new GetScene_Args { SceneName = "Nowhere" }).WaitAsync(Timeout));
        Assert.Equal(404, missing.Code);
    }

    [Fact]
    public async Task ScriptAiSettingsAreReadFromAndSavedToTheScriptAiConfigFile()
    {
        // The test writes the very file ConfigUtils reads, so the settings come from disk, not a
        // cached default.
        var path = ConfigUtils.GetFilePath<ScriptAiConfig>();
        await File.WriteAllTextAsync(path, """{"completionEnabled":true,"completionEndpoint":"http://localhost:11435"}""");
        var settings = await _client.CallRawAsync<ScriptAiSettingsDto>("scene.get_script_ai_settings", []).WaitAsync(Timeout);
        Assert.True(settings.CompletionEnabled);
        Assert.Equal("http://localhost:11435", settings.CompletionEndpoint);

        settings.CompletionModel = "coder";
        await _client.CallAsync<ScriptAiSettingsDto>("scene.update_script_ai_settings", new UpdateScriptAiSettings_Args { Settings = settings }).WaitAsync(Timeout);
        Assert.Equal("coder", ConfigUtils.LoadConfig<ScriptAiConfig>().CompletionModel);
        // Saving goes to ScriptAiConfig's own file, not to a file named script-ai.json.
        Assert.False(File.Exists(Path.Combine(ConfigUtils.ConfigPath, "script-ai.json")));
    }

    [Fact]
    public async Task ACallersMistakesAnswerTheirCodesNotInternalErrors()
    {
        await _client.CallAsync<SceneSummaryDto>("scene.create_scene", new CreateScene_Args { Name = "Stage" }).WaitAsync(Timeout);
        // An empty name is 400; a taken name is 409.
        Assert.Equal(400, await Code(_client.CallAsync<SceneSummaryDto>("scene.create_scene", new CreateScene_Args { Name = "" })));
        Assert.Equal(409, await Code(_client.CallAsync<SceneSummaryDto>("scene.create_scene", new CreateScene_Args { Name = "Stage" })));

        var script = await _client.CallAsync<ScriptAssetDto>("scene.create_script_asset", new CreateScriptAsset_Args { SceneName = "Stage", Name = "Spin", Content = "" }).WaitAsync(Timeout);
        await _client.CallAsync<EntityIdsResultDto>("scene.add_entities", new AddEntities_Args
        {
            SceneName = "Stage",
            ComponentsJson = $$$"""{"name":"Ball","script":{"scripts":[{"assetId":"{{{script.Id}}}","name":"Spin"}]}}"""
        }).WaitAsync(Timeout);
        // The script is in use by Ball's script component.
        Assert.Equal(409, await Code(_client.CallAsync("scene.delete_script_asset", new DeleteScriptAsset_Args { SceneName = "Stage", ScriptId = script.Id })));

        var settings = await _client.CallRawAsync<ScriptAiSettingsDto>("scene.get_script_ai_settings", []).WaitAsync(Timeout);
        // A zero-second agent timeout is out of range and refused with 400.
        settings.AgentTimeoutSeconds = 0;
        Assert.Equal(400, await Code(_client.CallAsync<ScriptAiSettingsDto>("scene.update_script_ai_settings", new UpdateScriptAiSettings_Args { Settings = settings })));
        Assert.Equal(404, await Code(_client.CallAsync<ScriptAgentJobDto>("scene.get_script_agent_job", new GetScriptAgentJob_Args { JobId = "none" })));
        // The account has the scene editor but not the Pro tier.
        Assert.Equal(403, await Code(_client.CallAsync("scene.start_whep", new StartWhep_Args { AssetName = "Cam", EndpointUrl = "http://localhost:8889/cam/whep", BearerToken = "" })));
    }

    [Fact]
    public async Task EachOperationNeedsTheFeatureOfItsRestTwin()
    {
        var credentials = _server.Services.GetRequiredService<CredentialsConfig>();
        // An empty feature list; the session stays.
        credentials.SetFeatures([]);
        Assert.Equal(403, await Code(_client.CallRawAsync<SceneListResultDto>("scene.list_scenes", [])));
        Assert.Equal(403, await Code(_client.CallAsync<SceneSummaryDto>("scene.create_scene", new CreateScene_Args { Name = "Stage" })));
        Assert.Equal(403, await Code(_client.CallRawAsync<ScriptAiSettingsDto>("scene.get_script_ai_settings", [])));
        // The refused create left no scene behind.
        Assert.Empty(_server.Services.GetRequiredService<SceneManager>().Scenes);

        // The script editor's feature opens the script assistant, not the scenes.
        credentials.SetFeatures(["ScriptEditorAccess"]);
        await _client.CallRawAsync<ScriptAiSettingsDto>("scene.get_script_ai_settings", []).WaitAsync(Timeout);
        Assert.Equal(403, await Code(_client.CallRawAsync<SceneListResultDto>("scene.list_scenes", [])));
    }

    /// <summary>
    /// Fails the test if the call succeeds or takes longer than Timeout; otherwise returns the RPC
    /// error code.
    /// </summary>
    private static async Task<int> Code(Task call) =>
        (await Assert.ThrowsAsync<MiviDex.Rpc.RpcException>(() => call.WaitAsync(Timeout))).Code;
}
