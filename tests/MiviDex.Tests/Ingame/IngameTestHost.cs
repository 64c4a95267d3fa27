using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Common.Data.AppState;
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

    public static async Task<IngameTestHost> StartAsync(IBroadcastCaptureActivity? captureActivity = null)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseTestServer();
        builder.Services.AddControllers().AddApplicationPart(typeof(IngameMockingController).Assembly);
        builder.Services.AddSingleton<AppStateContext>();
        builder.Services.AddSingleton(new IngameConfigFile { StateUpdateIntervalInMilliseconds = 60_000 });
        builder.Services.AddSingleton<BroadcastRuntimeContext>();
        builder.Services.AddSingleton<BroadcastRuntimeModeService>();
        builder.Services.AddSingleton(captureActivity ?? new CaptureActivity());
        builder.Services.AddSingleton<ITwitchApiService, NoTwitch>();
        builder.Services.AddSingleton<IngameController>();
        builder.Services.AddSingleton<IngameSerializationManager>();
        builder.Services.AddHostedService(sp => sp.GetRequiredService<IngameSerializationManager>());
        builder.Services.AddTransient<IngameState>();
        builder.Services.AddTransient<IngameStateMocking>();
        var app = builder.Build();
        app.MapControllers();
        await app.StartAsync();
        return new IngameTestHost(app);
    }

    public ValueTask DisposeAsync() => _app.DisposeAsync();

    /// <summary>Capture activity a test sets.</summary>
    public sealed class CaptureActivity : IBroadcastCaptureActivity
    {
        public bool IsActive { get; set; }
        public bool IsAuthoringGameRunning { get; set; }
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
