using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Providers;
using MiviDex.Common.CommunityDragon.V2;
using MiviDex.Common.Config;
using MiviDex.Common.Window;
using MiviDex.GameLib.Ingame.Config;
using MiviDex.GameLib.Pregame.Lcu;
using MiviDex.Host.Abstractions;
using MiviDex.Host.Services;
using MiviDex.Rpc.Client;
using MiviDex.Web.Controllers;
using MiviDex.Web.Rpc;
using MiviDex.Web.Services;
using MiviDex.Web.Websocket;
using NordeTecIPC.LeagueBroadcast.Commands;
using Serilog;

namespace MiviDex.Tests.Start;

/// <summary>
/// The headless program built as README's command builds it (Program.BuildHost with a command line),
/// on a free port and a temporary data folder: REST, the Swagger document, /ws/ui and /ws/rpc answer on that port.
/// The game's replay API is served on loopback (the game is a host), at the address of the in-game settings.
/// </summary>
public sealed class ServerStartTests : IAsyncLifetime
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
    /// <summary>
    /// Absolute system path; the font tests need these files installed.
    /// </summary>
    private const string DejaVu = "/usr/share/fonts/truetype/dejavu/";
    private IHost _host = null!;
    private int _port;
    private string? _announcedUrl;
    private string _sharedDataPath = null!;
    private StandInServers _standIns = null!;
    private WebApplication _replayApi = null!;
    private readonly JsonObject _playback = new() { ["time"] = 0f, ["length"] = 600f, ["paused"] = false, ["seeking"] = false, ["speed"] = 1f };

    public async Task InitializeAsync()
    {
        // Binding port 0, reading it, then releasing it gives a free port. Another process can
        // still take it before the host binds it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        _port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        // A data folder of its own: the whole program's start-up writes defaults and a log file that
        // the other test classes' shared folder must not see.
        _sharedDataPath = ConfigUtils.BaseAppDataPath;
        // BaseAppDataPath is static and process-wide, so the previous value is restored in
        // DisposeAsync.
        ConfigUtils.BaseAppDataPath = Directory.CreateTempSubdirectory("mividex-start-").FullName;
        // A font the user put in the cache folder (Debian's fonts-dejavu-core).
        Directory.CreateDirectory(ConfigUtils.HostedFontPath);
        // Copied before the host starts, so the font is found by the loading done at start-up.
        File.Copy($"{DejaVu}DejaVuSans.ttf", Path.Combine(ConfigUtils.HostedFontPath, "DejaVuSans.ttf"));
        // A game version the asset cache lists but whose files are gone.
        Directory.CreateDirectory(Path.Combine(ConfigUtils.HostedDataPath, "cdragon"));
        // A version listed with no files behind it must end up among the failed versions. $$ keeps
        // the JSON braces literal.
        File.WriteAllText(Path.Combine(ConfigUtils.HostedDataPath, "cdragon", "versions.json"), $$"""{ "14.1": "{{DateTime.UtcNow:O}}" }""");

        // The game's replay API: keeps the playback it is told, takes the interface visibility.
        var replayBuilder = WebApplication.CreateSlimBuilder();
        replayBuilder.WebHost.UseUrls("http://127.0.0.1:0");
        _replayApi = replayBuilder.Build();
        _replayApi.MapGet("/replay/playback", () => Results.Text(_playback.ToJsonString(), "application/json"));
        _replayApi.MapPost("/replay/playback", async (HttpContext context) =>
        {
            // A posted key replaces only that key. DeepClone is needed because a JsonNode already
            // has a parent in the parsed body and cannot be given a second one.
            foreach (var (key, value) in (await JsonNode.ParseAsync(context.Request.Body))!.AsObject())
                _playback[key] = value?.DeepClone();
            return Results.Ok();
        });
        _replayApi.MapPost("/replay/render", () => Results.Ok());
        await _replayApi.StartAsync();
        // Written before BuildHost, so the program's start-up reads this address.
        ConfigUtils.SaveConfig(new IngameConfigFile { ReplayApiAddress = _replayApi.Urls.First() + "/" });

        _standIns = await StandInServers.GetAsync();
        _host = MiviDex.Server.Program.BuildHost(["--port", _port.ToString(), .._standIns.ProgramArguments]);
        // Subscribed before StartAsync, so the announcement made during start-up is not missed.
        _host.Services.GetRequiredService<AppWebManager>().Started += (_, e) => _announcedUrl = e.Url;
        await _host.StartAsync();
    }

    public async Task DisposeAsync()
    {
        await _host.StopAsync();
        _host.Dispose();
        await _replayApi.DisposeAsync();
        // The static Serilog logger otherwise keeps its file in this folder open for the rest of
        // the process.
        Log.CloseAndFlush();
        ConfigUtils.BaseAppDataPath = _sharedDataPath;
    }

    [Fact]
    public async Task The_started_program_answers_rest_the_ui_socket_and_rpc_on_its_port()
    {
        // The URL is announced with localhost, even though the tests connect to 127.0.0.1.
        Assert.Equal($"http://localhost:{_port}", _announcedUrl);

        using var http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{_port}") };
        var teams = await http.GetAsync("/api/teams");
        Assert.Equal(HttpStatusCode.OK, teams.StatusCode);
        Assert.Equal(JsonValueKind.Array, JsonDocument.Parse(await teams.Content.ReadAsStringAsync()).RootElement.ValueKind);
        Assert.Equal(HttpStatusCode.OK, (await http.GetAsync("/swagger/v1/swagger.json")).StatusCode);
        // Controllers that take the shell's windows and sign-in pieces resolve without the shell.
        Assert.Equal(HttpStatusCode.OK, (await http.GetAsync("/api/status/version")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await http.GetAsync("/api/account/status")).StatusCode);

        // RunContinuationsAsynchronously keeps the test's continuation off the thread that raises
        // the event.
        var connected = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        // Subscribed before connecting, so the connection event cannot fire first.
        _host.Services.GetRequiredService<WebUISocketServer>().ClientConnected += (_, _) => connected.TrySetResult();
        using var ui = new ClientWebSocket();
        await ui.ConnectAsync(new Uri($"ws://127.0.0.1:{_port}/ws/ui"), CancellationToken.None);
        await connected.Task.WaitAsync(Timeout);

        var rpcUrl = $"ws://127.0.0.1:{_port}/ws/rpc";
        await using var rpc = new RpcClient(new RpcClientOptions { Url = rpcUrl }, new HybridRpcSerializerProvider());
        await rpc.ConnectAsync(rpcUrl);
        Assert.Equal("echo: hello", await rpc.CallAsync<string>("ping.echo", "hello").WaitAsync(Timeout));
    }

    [Fact]
    public async Task A_new_user_signs_up_confirms_signs_in_on_the_free_plan_and_signs_out()
    {
        // A fresh address every run, so sign-up never meets an account left by an earlier run.
        var email = $"user-{Guid.NewGuid():N}@example.com";
        using var http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{_port}/api/account/") };
        async Task<HttpStatusCode> Post(string path, object body) => (await http.PostAsJsonAsync(path, body)).StatusCode;

        // A whitespace password is refused before any account is made.
        Assert.Equal(HttpStatusCode.BadRequest, await Post("email/sign-up", new { email, password = " " }));
        Assert.Equal(HttpStatusCode.Created, await Post("email/sign-up", new { email, password = "Correct-Horse-7" }));
        Assert.Equal(HttpStatusCode.Conflict, await Post("email/sign-up", new { email, password = "Correct-Horse-7" }));
        // Login before confirmation is a conflict, not an authentication failure.
        Assert.Equal(HttpStatusCode.Conflict, await Post("email/login", new { email, password = "Correct-Horse-7" }));
        Assert.Equal(HttpStatusCode.BadRequest, await Post("email/confirm", new { email, code = "000000x" }));
        Assert.Equal(HttpStatusCode.OK, await Post("email/confirm", new { email, code = _standIns.CodeFor(email) }));

        // The login page: the e-mail provider, a wrong then the right password, then the plan.
        Assert.Equal(HttpStatusCode.OK, (await http.PostAsync("oauth2/login/Email", null)).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, await Post("email/login", new { email, password = "Wrong-Horse-7" }));
        var login = await http.PostAsJsonAsync("email/login", new { email, password = "Correct-Horse-7" });
        Assert.Equal("plans", (await login.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("nextStep").GetString());
        // Checkout of the paid plan answers 409 here; only Free goes through.
        Assert.Equal(HttpStatusCode.Conflict, await Post("plan/checkout", new { plan = "Pro", interval = "Monthly" }));
        Assert.Equal(HttpStatusCode.OK, await Post("plan/checkout", new { plan = "Free", interval = "Monthly" }));

        var status = await http.GetFromJsonAsync<JsonElement>("status");
        Assert.True(status.GetProperty("isAuthenticated").GetBoolean());
        // The free plan carries no features, hence the 403 on the scripting console below.
        Assert.Equal(0, status.GetProperty("features").GetArrayLength());
        Assert.Equal("Free", (await http.GetFromJsonAsync<JsonElement>("plan/details")).GetProperty("plan").GetString());
        Assert.Equal(HttpStatusCode.OK, (await http.PutAsJsonAsync("profile/name", new { firstName = "Ann", lastName = "Lee" })).StatusCode);
        var profile = await http.GetFromJsonAsync<JsonElement>("profile");
        Assert.Equal((email, "Ann Lee"), (profile.GetProperty("email").GetString(), profile.GetProperty("name").GetString()));
        Assert.Equal(HttpStatusCode.Forbidden, (await http.PostAsync("/api/scripting/console/open", null)).StatusCode);

        // Signing out clears the session and restarts, which ends the headless program.
        var stopping = _host.Services.GetRequiredService<IHostApplicationLifetime>().ApplicationStopping;
        Assert.Equal(HttpStatusCode.OK, (await http.PostAsync("logout", null)).StatusCode);
        Assert.False(_host.Services.GetRequiredService<CredentialsConfig>().IsValid());
        // Signing out stops the application, so this test leaves the shared host stopping.
        Assert.True(SpinWait.SpinUntil(() => stopping.IsCancellationRequested, Timeout));
    }

    [Fact]
    public async Task After_sign_in_the_start_up_reads_champion_select_from_the_league_client_and_adds_the_default_teams()
    {
        // The League client is a host: its local API on loopback, in champion select.
        var clientBuilder = WebApplication.CreateSlimBuilder();
        clientBuilder.WebHost.UseUrls("http://127.0.0.1:0");
        await using var leagueClient = clientBuilder.Build();
        leagueClient.MapGet("/lol-gameflow/v1/gameflow-phase", () => Results.Json("ChampSelect"));
        leagueClient.MapGet("/lol-champ-select/v1/session", () => Results.Text(
            """{ "myTeam": [ { "cellId": 0, "team": 1, "championId": 1 } ], "theirTeam": [ { "cellId": 5, "team": 2 } ], "actions": [] }""",
            "application/json"));
        await leagueClient.StartAsync();
        // Set after the host has started but before sign-in, because champion select is read from
        // this address after sign-in.
        _host.Services.GetRequiredService<LeagueClientConfig>().Address = leagueClient.Urls.First();
        var loaded = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        // Subscribed before sign-in, which is what triggers the load.
        _host.Services.GetRequiredService<IAppLifecycleEvents>().ApplicationLoadComplete += (_, _) => loaded.TrySetResult();
        using var pre = new ClientWebSocket();
        // Connected before sign-in, so the champion-select update sent afterwards is received.
        await pre.ConnectAsync(new Uri($"ws://127.0.0.1:{_port}/ws/pre"), CancellationToken.None);
        using var http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{_port}") };
        // No teams exist until the load after sign-in adds the defaults.
        Assert.Equal(0, (await http.GetFromJsonAsync<JsonElement>("/api/teams")).GetArrayLength());

        var email = $"user-{Guid.NewGuid():N}@example.com";
        await http.PostAsJsonAsync("/api/account/email/sign-up", new { email, password = "Correct-Horse-7" });
        await http.PostAsJsonAsync("/api/account/email/confirm", new { email, code = _standIns.CodeFor(email) });
        await http.PostAsync("/api/account/oauth2/login/Email", null);
        await http.PostAsJsonAsync("/api/account/email/login", new { email, password = "Correct-Horse-7" });
        await http.PostAsJsonAsync("/api/account/plan/checkout", new { plan = "Free", interval = "Monthly" });

        var state = (await ReceiveUntil(pre, "champion-select-state-update")).GetProperty("state");
        Assert.True(state.GetProperty("isActive").GetBoolean());
        // Longer than Timeout: the whole post-sign-in start-up must finish here.
        await loaded.Task.WaitAsync(TimeSpan.FromSeconds(30));
        Assert.Equal(["Blue", "Red"], (await http.GetFromJsonAsync<JsonElement>("/api/teams")).EnumerateArray().Select(t => t.GetProperty("name").GetString()));
        Assert.Equal("Default Match", (await http.GetFromJsonAsync<JsonElement>("/api/match"))[0].GetProperty("name").GetString());
    }

    [Fact]
    public async Task A_cached_font_is_loaded_at_start_and_an_uploaded_font_is_listed_by_its_family_name()
    {
        using var http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{_port}/api/fonts/") };
        var font = Convert.ToBase64String(await File.ReadAllBytesAsync($"{DejaVu}DejaVuSerif.ttf"));
        // The font goes in as a base64 data URL.
        var added = await http.PutAsJsonAsync("", new { font = "data:font/ttf;base64," + font });
        Assert.Equal(HttpStatusCode.OK, added.StatusCode);

        var local = (await http.GetFromJsonAsync<JsonElement>("")).GetProperty("local").EnumerateArray().Select(f => f.GetString());
        // Sorted, since the listing order is not asserted. The cached font comes from
        // InitializeAsync and the other from this upload.
        Assert.Equal(["DejaVu Sans", "DejaVu Serif"], local.Order());
        // The family name is addressed with '+' in place of its space.
        Assert.Equal(HttpStatusCode.OK, (await http.GetAsync("DejaVu+Serif")).StatusCode);
    }

    [Fact]
    public async Task The_first_ui_client_is_told_of_the_cached_game_versions_that_could_not_be_loaded()
    {
        var assets = _host.Services.GetRequiredService<CommunityDragonManagerV2>();
        // The failure must be recorded before the first UI client connects, since that client is
        // the one told of it.
        Assert.True(SpinWait.SpinUntil(() => assets.GetFailedVersions().Count > 0, Timeout));
        using var ui = new ClientWebSocket();
        await ui.ConnectAsync(new Uri($"ws://127.0.0.1:{_port}/ws/ui"), CancellationToken.None);

        using var http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{_port}") };
        var notifications = default(JsonElement);
        Assert.True(SpinWait.SpinUntil(() =>
            (notifications = http.GetFromJsonAsync<JsonElement>("/api/status/notifications").Result).GetArrayLength() > 0, Timeout));
        Assert.Contains("- 14.1", notifications[0].GetRawText());
    }

    [Fact]
    public async Task A_scene_editor_session_pauses_seeks_plays_and_stops_the_replay_the_game_shows()
    {
        GrantPlan(Feature.SceneEditorOperator);
        // Disposing kills the process and deletes its folder.
        using var game = StartGameWindow();
        using var http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{_port}/api/scene-editor/session/") };

        var begun = await http.PostAsync("begin", null);
        Assert.Equal(HttpStatusCode.OK, begun.StatusCode);
        Assert.Equal("Authoring", (await begun.Content.ReadFromJsonAsync<SceneEditorSessionDto>())!.Mode);

        // Pause, then a seek past the end lands on the replay's last second.
        Assert.Equal(HttpStatusCode.OK, (await http.PostAsync("playback/paused/true", null)).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await http.PostAsync("playback/time/900", null)).StatusCode);
        Assert.Equal(new SceneEditorPlaybackDto(600f, 600f, true, false), await http.GetFromJsonAsync<SceneEditorPlaybackDto>("playback"));
        Assert.Equal(HttpStatusCode.OK, (await http.PostAsync("playback/paused/false", null)).StatusCode);
        Assert.False((await http.GetFromJsonAsync<SceneEditorPlaybackDto>("playback"))!.Paused);

        // Stop: the editor started no game of its own (409), yet the session ends and broadcasting resumes.
        Assert.Equal(HttpStatusCode.Conflict, (await http.PostAsync("stop", null)).StatusCode);
        Assert.Equal("Broadcast", (await http.GetFromJsonAsync<SceneEditorSessionDto>(""))!.Mode);
    }

    [Fact]
    public async Task The_script_editor_window_opens_once_and_an_open_one_is_switched_over_the_ui_socket()
    {
        GrantPlan(Feature.ScriptEditorAccess);
        using var http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{_port}/api/scripting/editor/") };
        using var ui = new ClientWebSocket();
        await ui.ConnectAsync(new Uri($"ws://127.0.0.1:{_port}/ws/ui"), CancellationToken.None);

        Assert.False(await IsOpen());
        // The first open reports alreadyOpen false; the second, while the window is open, reports
        // true and switches the script over the UI socket.
        Assert.False(await OpenAlready("open?scriptId=intro.js&scene=Main"));
        Assert.True(await IsOpen());
        Assert.True(await OpenAlready("open?scriptId=outro.js"));
        var switched = await ReceiveUntil(ui, "script-editor-switch");
        Assert.Equal("outro.js", switched.GetProperty("scriptId").GetString());

        // The user closes the window in the shell.
        _host.Services.GetRequiredService<IWindowService>().CloseWindow(WindowType.ScriptEditor);
        Assert.False(await IsOpen());

        async Task<bool> IsOpen() => (await http.GetFromJsonAsync<JsonElement>("status")).GetProperty("isOpen").GetBoolean();
        async Task<bool> OpenAlready(string url) =>
            (await (await http.PostAsync(url, null)).Content.ReadFromJsonAsync<JsonElement>()).GetProperty("alreadyOpen").GetBoolean();
    }

    [Fact]
    public async Task The_overlay_sockets_accept_and_the_post_game_and_minion_sockets_refuse_a_free_user()
    {
        foreach (var path in new[] { "/ws/ui", "/ws/pre", "/ws/in" })
        {
            using var socket = new ClientWebSocket();
            await socket.ConnectAsync(new Uri($"ws://127.0.0.1:{_port}{path}"), CancellationToken.None);
            Assert.Equal(WebSocketState.Open, socket.State);
        }

        foreach (var path in new[] { "/ws/post", "/ws/minion" })
        {
            // CollectHttpResponseDetails makes the status code of the refused handshake readable
            // after the exception.
            using var socket = new ClientWebSocket { Options = { CollectHttpResponseDetails = true } };
            await Assert.ThrowsAsync<WebSocketException>(() => socket.ConnectAsync(new Uri($"ws://127.0.0.1:{_port}{path}"), CancellationToken.None));
            Assert.Equal(HttpStatusCode.Forbidden, socket.HttpStatusCode);
        }
    }

    [Fact]
    public async Task Inactive_mode_shuts_the_overlay_pages_and_sockets_until_broadcast_returns()
    {
        using var http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{_port}") };
        Assert.Equal(HttpStatusCode.OK, (await http.PutAsJsonAsync("/api/runtime", new { mode = "Inactive" })).StatusCode);
        Assert.Equal(HttpStatusCode.ServiceUnavailable, (await http.GetAsync("/ingame")).StatusCode);
        using (var socket = new ClientWebSocket { Options = { CollectHttpResponseDetails = true } })
        {
            await Assert.ThrowsAsync<WebSocketException>(() => socket.ConnectAsync(new Uri($"ws://127.0.0.1:{_port}/ws/in"), CancellationToken.None));
            Assert.Equal(HttpStatusCode.ServiceUnavailable, socket.HttpStatusCode);
        }

        Assert.Equal(HttpStatusCode.OK, (await http.PutAsJsonAsync("/api/runtime", new { mode = "Broadcast" })).StatusCode);
        // Any status but 503 shows the pages are back, whatever the page itself answers.
        Assert.NotEqual(HttpStatusCode.ServiceUnavailable, (await http.GetAsync("/ingame")).StatusCode);
    }

    [Fact]
    public async Task A_style_set_exported_and_deleted_imports_back_beside_the_built_in_variants_it_carries()
    {
        using var http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{_port}/api/style/") };
        Assert.Equal(HttpStatusCode.OK, (await http.PostAsync("set/InGame/DefaultIngame/duplicate?newName=Mine", null)).StatusCode);
        var package = await http.GetByteArrayAsync("set/InGame/Mine/export");
        async Task<HttpResponseMessage> DeleteAndImport(string query = "")
        {
            Assert.Equal(HttpStatusCode.OK, (await http.DeleteAsync("set/InGame/Mine")).StatusCode);
            // Each request gets new content built from the same exported bytes.
            using var form = new MultipartFormDataContent { { new ByteArrayContent(package), "file", "Mine.lbstyle" } };
            return await http.PostAsync("set/import" + query, form);
        }

        // The package carries the built-in "Default" variants, which are still there unchanged.
        Assert.Equal(HttpStatusCode.OK, (await DeleteAndImport()).StatusCode);

        // A "Default" changed since is a collision unless overwrite is asked for.
        var feed = await http.GetFromJsonAsync<JsonObject>("variants/KillFeedV2/Default");
        feed!["customCss"] = ".entry { opacity: 0.5; }";
        Assert.Equal(HttpStatusCode.OK, (await http.PutAsJsonAsync("variants/KillFeedV2/Default", feed)).StatusCode);
        var conflict = await DeleteAndImport();
        Assert.Equal((HttpStatusCode.Conflict, "Variant 'Default' of KillFeedV2 already exists."), (conflict.StatusCode, await conflict.Content.ReadFromJsonAsync<string>()));
        // The form is rebuilt because the request content cannot be sent twice. With overwrite,
        // the package's Default replaces the edited one.
        Assert.Equal(HttpStatusCode.OK, (await http.PostAsync("set/import?overwrite=true", new MultipartFormDataContent { { new ByteArrayContent(package), "file", "Mine.lbstyle" } })).StatusCode);
        Assert.NotEqual(".entry { opacity: 0.5; }", (await http.GetFromJsonAsync<JsonObject>("variants/KillFeedV2/Default"))!["customCss"]?.GetValue<string>());
    }

    /// <summary>
    /// The test's own call signs a user in with a paid plan's feature.
    /// </summary>
    private void GrantPlan(Feature feature)
    {
        var credentials = _host.Services.GetRequiredService<CredentialsConfig>();
        credentials.SetSession(EmailPasswordAuth.ProviderName, "id", "access", "refresh", DateTime.UtcNow.AddHours(1), null);
        credentials.SetFeatures([feature.ToString()]);
    }

    /// <summary>
    /// The game is a host: a process under the game's name stands for its window.
    /// </summary>
    private static GameProcess StartGameWindow()
    {
        var folder = Directory.CreateTempSubdirectory("mividex-game-").FullName;
        var executable = Path.Combine(folder, "League of Legends");
        // sleep runs under the game's executable name. 60 s outlives the test, and Dispose ends it
        // sooner.
        File.CreateSymbolicLink(executable, "/bin/sleep");
        return new GameProcess(Process.Start(executable, "60"), folder);
    }

    private sealed class GameProcess(Process process, string folder) : IDisposable
    {
        public void Dispose()
        {
            // The process is killed and awaited before its folder is deleted.
            process.Kill();
            process.WaitForExit();
            process.Dispose();
            Directory.Delete(folder, true);
        }
    }

    private static async Task<JsonElement> ReceiveUntil(ClientWebSocket socket, string type)
    {
        // Messages larger than 64 KiB arrive in several receives and are joined in the stream.
        var buffer = new byte[64 * 1024];
        while (true)
        {
            using var message = new MemoryStream();
            WebSocketReceiveResult result;
            do
            {
                // Each receive is bounded by Timeout; without that, a missing message type would
                // hang the test.
                result = await socket.ReceiveAsync(buffer, CancellationToken.None).WaitAsync(Timeout);
                message.Write(buffer, 0, result.Count);
            } while (!result.EndOfMessage);
            var json = JsonDocument.Parse(message.ToArray()).RootElement;
            // Messages of any other type, or with no type at all, are skipped.
            if (json.TryGetProperty("type", out var t) && t.GetString() == type)
                return json;
        }
    }
}
