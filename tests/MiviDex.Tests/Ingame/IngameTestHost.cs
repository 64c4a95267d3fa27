using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Common.Data.AppState;
using MiviDex.Common.GameDataSource;
using MiviDex.Common.Runtime;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.Config;
using MiviDex.GameLib.Ingame.State;
using MiviDex.GameLib.Ingame.State.Serialization;
using MiviDex.Web.Api.Dto.TwitchApiModels;
using MiviDex.Web.Controllers.InGame;
using MiviDex.Web.Services;

namespace MiviDex.Tests.Ingame;

/// <summary>
/// The web API on a test server with the in-game and runtime services registered the way
/// HostServiceExtensions registers them.
/// </summary>
public sealed class IngameTestHost : IAsyncDisposable
{
    private readonly WebApplication _app;

    private IngameTestHost(WebApplication app)
    {
        _app = app;
        Client = app.GetTestClient();
    }

    public HttpClient Client { get; }

    public IServiceProvider Services => _app.Services;

    public static async Task<IngameTestHost> StartAsync(IGameSessionService? gameSession = null)
    {
        // The test server needs no real port; Client talks to it in memory.
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseTestServer();
        // Adds the controllers' assembly, so their routes are found even though the test assembly
        // is the entry.
        builder.Services.AddControllers().AddApplicationPart(typeof(IngameMockingController).Assembly);
        builder.Services.AddSingleton<AppStateContext>();
        // The 60-second state update interval is far longer than any test runs.
        builder.Services.AddSingleton(new IngameConfigFile { StateUpdateIntervalInMilliseconds = 60_000, PollingIntervalInMilliseconds = 20 });
        builder.Services.AddSingleton<BroadcastRuntimeContext>();
        builder.Services.AddSingleton<BroadcastRuntimeModeService>();
        builder.Services.AddSingleton<IBroadcastCaptureActivity, BroadcastCaptureActivity>();
        builder.Services.AddSingleton<IGameDataSource, LocalFarsightDataSource>();
        // Registered only when a test passes one; the other tests run without an
        // IGameSessionService.
        if (gameSession != null)
            builder.Services.AddSingleton(gameSession);
        builder.Services.AddSingleton<ITwitchApiService, NoTwitch>();
        builder.Services.AddSingleton<IngameController>();
        builder.Services.AddHostedService<IngameRuntimeModeService>();
        builder.Services.AddSingleton<IngameSerializationManager>();
        // Resolving the singleton makes the hosted service the same manager instance that tests
        // get from Services.
        builder.Services.AddHostedService(sp => sp.GetRequiredService<IngameSerializationManager>());
        builder.Services.AddTransient<IngameState>();
        builder.Services.AddTransient<IngameStateMocking>();
        var app = builder.Build();
        app.MapControllers();
        await app.StartAsync();
        return new IngameTestHost(app);
    }

    public ValueTask DisposeAsync() => _app.DisposeAsync();

    /// <summary>The scene editor's game session, whose owned game a test starts and stops.</summary>
    public sealed class GameSession : IGameSessionService
    {
        public bool OwnedGameRunning { get; set; }
        public IReadOnlyList<SceneEditorLaunchOptionDto> GetLaunchOptions() => [];
        public Task<ReplayImportResult> ImportReplayAsync(string fileName, Stream stream, CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task<GameSessionActionResult> LaunchAsync(string installId, string replayId, CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task<GameSessionActionResult> StopOwnedGameAsync(CancellationToken cancellationToken) => throw new NotSupportedException();
        /// <summary>
        /// Reports the owned game as running straight from the flag the test sets.
        /// </summary>
        public GameSessionStatusDto GetStatus() => new(OwnedGameRunning, false, OwnedGameRunning, null);
    }

    /// <summary>No Twitch account: the mocking endpoints only pass their flags on.</summary>
    private sealed class NoTwitch : ITwitchApiService
    {
        public Task<TwitchPollDto> GetActivePollAsync(int first = 20, string? after = null) => throw new NotSupportedException();
        public Task<TwitchPollDto> CreatePollAsync(CreatePollDto request) => throw new NotSupportedException();
        public Task<TwitchPollDto> EndPollAsync(EndPollDto request) => throw new NotSupportedException();
        public Task<TwitchPredictionDto> CreatePredictionAsync(CreatePredictionDto request) => throw new NotSupportedException();
        public Task<TwitchPredictionDto> EndPredictionAsync(EndPredictionDto request) => throw new NotSupportedException();
        public Task<TwitchPredictionDto> GetActivePredictionAsync() => throw new NotSupportedException();
        public Task StartChatVoteAsync(Dictionary<string, string> options) => throw new NotSupportedException();
        public Task<ChatVoteResultDto> EndChatVoteAsync() => throw new NotSupportedException();
        public ChatVoteResultDto GetActiveChatVote() => throw new NotSupportedException();
        public void SetMockPollEnabled(bool enabled) { }
        public void SetMockPredictionEnabled(bool enabled) { }
        public void SetMockChatVoteEnabled(bool enabled) { }
    }
}
