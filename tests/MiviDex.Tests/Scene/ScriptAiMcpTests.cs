using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Farsight.Auth;
using Farsight.BBObject;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.Api.Scene;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Config;
using MiviDex.GameLib.Cinematics.Data;
using MiviDex.Web.Config;
using MiviDex.Web.Controllers;
using MiviDex.Web.Rpc;
using MiviDex.Web.Services;
using MiviDex.Web.Services.StreamTextures;

namespace MiviDex.Tests.Scene;

/// <summary>
/// An agent run of the script assistant: the agent program gets a review workspace and a token for
/// the MCP endpoint, works on the scene through the scene RPC with the permissions of the settings,
/// and its draft edits come back as the run's changes. The server listens on loopback, as the
/// endpoint serves loopback callers only.
/// </summary>
public sealed class ScriptAiMcpTests : IAsyncLifetime
{
    /// <summary>
    /// A folder of its own per test instance, so the scene library never mixes with another run's;
    /// DisposeAsync deletes it with all its contents.
    /// </summary>
    private readonly string _libraryPath = Path.Combine(Path.GetTempPath(), "mividex-scenes-" + Guid.NewGuid().ToString("N"));
    private readonly string _agentPath = Path.Combine(Path.GetTempPath(), "mividex-agent-" + Guid.NewGuid().ToString("N") + ".sh");
    private WebApplication _app = null!;
    private HttpClient _client = null!;
    private SceneManager _scenes = null!;

    public async Task InitializeAsync()
    {
        // The agent program waits for the test to finish its MCP calls, then reports and exits.
        await File.WriteAllTextAsync(_agentPath, "#!/bin/sh\nwhile [ ! -f done ]; do sleep 0.05; done\necho \"Spin now turns twice as fast\"\n");
        // Without the execute bit the agent program cannot be started; File.SetUnixFileMode throws
        // on Windows, so this test runs on Unix only.
        File.SetUnixFileMode(_agentPath, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

        var builder = WebApplication.CreateSlimBuilder();
        // Port 0 lets the system pick a free port; the address actually bound is read back once
        // the app has started.
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        // Controllers live in the web assembly, not the test assembly, so that assembly is added
        // as an application part.
        builder.Services.AddControllers().AddApplicationPart(typeof(ScriptAiMcpController).Assembly);
        builder.Services.AddHttpClient();
        builder.Services.AddHttpClient("script-ai");
        _scenes = new SceneManager(new SceneLibraryPaths(_libraryPath), NullLoggerFactory.Instance);
        builder.Services.AddSingleton(_scenes);
        builder.Services.AddSceneApi();
        builder.Services.AddSingleton<ManagedOllamaRuntime>();
        builder.Services.AddSingleton(new ScriptAiConfig());
        builder.Services.AddSingleton<ScriptAiService>();
        builder.Services.AddSingleton<FontManager>();
        builder.Services.AddSingleton(new CredentialsConfig());
        // IFeatureProvider resolves to the same CredentialsConfig singleton, so the features set
        // after start-up are the ones it reports.
        builder.Services.AddTransient<IFeatureProvider>(sp => sp.GetRequiredService<CredentialsConfig>());
        builder.Services.AddSingleton<StreamTextureSessionService>();
        builder.Services.AddSingleton(new GizmoHotkeyConfig());
        builder.Services.AddSingleton(new CinematicHotkeyConfig());
        builder.Services.AddSingleton<GizmoHotkeyHandler>();
        // Scoped, so it is resolved from a scope created in the test.
        builder.Services.AddScoped<ISceneRpc, SceneRpcImpl>();
        _app = builder.Build();
        _app.MapControllers();
        await _app.StartAsync();
        var credentials = _app.Services.GetRequiredService<CredentialsConfig>();
        // The run is made under a session valid for one hour that carries both features.
        credentials.SetSession("test", "id", "access", "refresh", DateTime.UtcNow.AddHours(1), null);
        credentials.SetFeatures(["SceneEditorOperator", "ScriptEditorAccess"]);
        // Only one URL is configured, so the first address holds the port that was picked.
        var address = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        _client = new HttpClient { BaseAddress = new Uri(address) };
    }

    public async Task DisposeAsync()
    {
        _client.Dispose();
        await _app.DisposeAsync();
        Directory.Delete(_libraryPath, true);
        File.Delete(_agentPath);
    }

    private async Task<(HttpStatusCode Status, JsonElement Body)> Mcp(string? token, string method, object? parameters = null)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, "/api/script-ai/mcp")
        {
            Content = JsonContent.Create(new { jsonrpc = "2.0", id = 1, method, @params = parameters })
        };
        if (token is not null)
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        using var response = await _client.SendAsync(request);
        var text = await response.Content.ReadAsStringAsync();
        // A response with no body, such as a 401, gives a default element; callers read only the
        // status then. Clone detaches the element from its JsonDocument.
        return (response.StatusCode, text.Length == 0 ? default : JsonDocument.Parse(text).RootElement.Clone());
    }

    private async Task<JsonElement> Call(string token, string tool, object arguments)
    {
        var (status, body) = await Mcp(token, "tools/call", new { name = tool, arguments });
        Assert.Equal(HttpStatusCode.OK, status);
        // A tool refusal still answers 200, with result.isError set, so callers check isError
        // themselves.
        return body.GetProperty("result");
    }

    [Fact]
    public async Task AnAgentRunWorksOnTheSceneThroughMcpWithinItsPermissionsAndReturnsItsDraftChanges()
    {
        var scene = await _scenes.CreateSceneAsync("Stage");
        var spin = await _scenes.CreateScriptAsync("Spin", "void update() { turn(1); }");
        var scriptAi = _app.Services.GetRequiredService<ScriptAiService>();
        var settings = scriptAi.GetSettings();
        settings.AgentEnabled = true;
        settings.AgentExecutable = _agentPath;
        settings.AgentWriteEntities = true;
        settings.AgentWriteComponents = true;
        // Entity and component writes are allowed and script writes are not. create_script is then
        // neither listed nor accepted, while update_script still takes draft edits.
        settings.AgentWriteScripts = false;
        scriptAi.UpdateSettings(settings);

        using var scope = _app.Services.CreateScope();
        var sceneRpc = scope.ServiceProvider.GetRequiredService<ISceneRpc>();
        var jobId = (await sceneRpc.StartScriptAgent(new ScriptAgentRequestDto
        {
            SceneName = "Stage",
            Prompt = "Make Spin turn twice as fast",
            Scripts = [new ScriptAgentInputDto { Id = spin.Id, Name = spin.Name, Content = spin.Content }]
        })).JobId;
        // The agent program looks for "done" in its working directory, and the test writes that
        // file here, so this workspace is where the agent runs.
        var workspace = Path.Combine(Path.GetTempPath(), "mividex-script-ai", jobId);
        using var config = JsonDocument.Parse(await File.ReadAllTextAsync(Path.Combine(workspace, "mcp.json")));
        // The header value is "Bearer <token>", so the first seven characters are dropped.
        var token = config.RootElement.GetProperty("mcpServers").GetProperty("scene").GetProperty("headers")
            .GetProperty("Authorization").GetString()!["Bearer ".Length..];

        var started = await sceneRpc.GetScriptAgentJob(jobId);
        // The agent blocks until "done" exists, so the job cannot have finished yet.
        Assert.True(started.State is "queued" or "running", $"{started.State}: {started.Error}");
        Assert.Equal(HttpStatusCode.Unauthorized, (await Mcp(null, "tools/list")).Status);
        var tools = (await Mcp(token, "tools/list")).Body.GetProperty("result").GetProperty("tools")
            .EnumerateArray().Select(t => t.GetProperty("name").GetString()).ToList();
        Assert.Contains("create_entity", tools);
        Assert.Contains("update_script", tools);
        Assert.DoesNotContain("create_script", tools);
        Assert.DoesNotContain("save_scene", tools);

        var created = await Call(token, "create_entity", new { entity = new { name = "Ball", meshRenderer = new { modelPath = "ball.glb" } } });
        uint entityId = created.GetProperty("structuredContent").GetProperty("entityIds")[0].GetUInt32();
        var set = await Call(token, "set_component", new { entity_id = entityId, kind = "text_renderer", value = new { text = "Hi", fontAssetId = "Inter" } });
        Assert.False(set.GetProperty("isError").GetBoolean());
        // MCP edits change the live scene object, so the entity is read from it directly.
        var ball = scene.GetEntity(entityId)!;
        Assert.Equal("Ball", ball.Name);
        Assert.Equal("Hi", ball.Components!.Single(c => c.TextRenderer is not null).TextRenderer!.Text);
        Assert.Equal("ball.glb", ball.Components!.Single(c => c.MeshRenderer is not null).MeshRenderer!.ModelAsset);

        var components = await Call(token, "get_components", new { entity_id = entityId, kinds = new[] { "text_renderer" } });
        var component = Assert.Single(components.GetProperty("structuredContent").GetProperty("components").EnumerateArray());
        // The font asset id sent as fontAssetId comes back as fontName.
        Assert.Equal("Inter", component.GetProperty("textRenderer").GetProperty("fontName").GetString());

        // This script is created after the run started, and its compile error still shows in the
        // console.
        await _scenes.CreateScriptAsync("Broken", "void update() {");
        var console = await Call(token, "read_console", new { limit = 10 });
        var error = Assert.Single(console.GetProperty("structuredContent").GetProperty("errors").EnumerateArray());
        Assert.Equal("Broken", error.GetProperty("scriptName").GetString());

        var refused = await Call(token, "create_script", new { name = "Other", content = "" });
        Assert.True(refused.GetProperty("isError").GetBoolean());
        var draft = await Call(token, "update_script", new { script_id = spin.Id, name = "Spin", content = "void update() { turn(2); }" });
        // In review mode an edited script is only drafted, so the live scene is not updated.
        Assert.False(draft.GetProperty("structuredContent").GetProperty("liveSceneUpdated").GetBoolean());

        // This releases the agent. It then prints its summary line and exits.
        await File.WriteAllTextAsync(Path.Combine(workspace, "done"), "");
        ScriptAgentJobDto job;
        // Waits for a terminal state for at most 20 s. A run still going past that fails on the
        // state assertion below.
        var deadline = DateTime.UtcNow.AddSeconds(20);
        while ((job = await sceneRpc.GetScriptAgentJob(jobId)).State is "queued" or "running" && DateTime.UtcNow < deadline)
            await Task.Delay(50);

        Assert.Equal("completed", job.State);
        Assert.Equal("Spin now turns twice as fast", job.Summary);
        var change = Assert.Single(job.Changes);
        Assert.Equal(spin.Id, change.ScriptId);
        Assert.Equal("void update() { turn(2); }", change.Content);
        // In review mode the library script itself is left as it was.
        Assert.Equal("void update() { turn(1); }", _scenes.GetScript(spin.Id)!.Content);
        // The token lives as long as its run.
        Assert.Equal(HttpStatusCode.Unauthorized, (await Mcp(token, "tools/list")).Status);
    }
}
