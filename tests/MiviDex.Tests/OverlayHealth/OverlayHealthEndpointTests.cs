using System.Net;
using System.Net.Http.Json;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Web.Controllers;
using MiviDex.Web.Services.OverlayHealth;

namespace MiviDex.Tests.OverlayHealth;

/// <summary>
/// /api/overlay/health on a test server with the overlay health service the way Startup
/// registers it (a hosted service); the UI socket it broadcasts to is not part of this test.
/// </summary>
public sealed class OverlayHealthEndpointTests : IAsyncLifetime
{
    private WebApplication _app = null!;
    private HttpClient _client = null!;

    public async Task InitializeAsync()
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseTestServer();
        builder.Services.AddControllers().AddApplicationPart(typeof(OverlayHealthController).Assembly);
        // The socket the service broadcasts to is passed as null!, because broadcasting is outside
        // this test.
        builder.Services.AddSingleton(sp => new OverlayHealthService(NullLogger<OverlayHealthService>.Instance, null!, sp));
        // The hosted service is the same singleton the controller uses, so stopping it below stops
        // the instance that handles reports.
        builder.Services.AddHostedService(sp => sp.GetRequiredService<OverlayHealthService>());
        _app = builder.Build();
        _app.MapControllers();
        await _app.StartAsync();
        _client = _app.GetTestClient();
    }

    public async Task DisposeAsync() => await _app.DisposeAsync();

    private Task<HttpResponseMessage> Post(string json) =>
        _client.PostAsync("api/overlay/health", new StringContent(json, Encoding.UTF8, "application/json"));

    [Fact]
    public async Task OverlayReportsAreListedWithTheirWorstSeverityAndMalformedOnesRefused()
    {
        var report = """
            {"source":{"kind":"ingame","name":"Scoreboard"},"sessionId":"s-1","url":"/ingame",
             "metrics":{"fps":"59.5"},"issues":[{"kind":"asset","severity":"warning","key":"a"},{"kind":"js","severity":"error","key":"b"}]}
            """;
        Assert.Equal(HttpStatusCode.Accepted, (await Post(report)).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await Post("{not json")).StatusCode);
        // "null" parses as JSON but holds no report, so it is refused like a parse failure.
        Assert.Equal(HttpStatusCode.BadRequest, (await Post("null")).StatusCode);

        var sessions = await _client.GetFromJsonAsync<List<OverlayHealthSnapshot>>("api/overlay/health");
        var session = Assert.Single(sessions!);
        // Severity is the worst among the issues: a warning and an error give "error". The fps
        // string "59.5" comes back as the number 59.5.
        Assert.Equal(("s-1", "ingame", "error", 59.5), (session.SessionId, session.Source.Kind, session.Severity, session.Metrics.Fps));

        // Once the host stops, reports are turned away unread.
        await _app.Services.GetRequiredService<OverlayHealthService>().StopAsync(CancellationToken.None);
        // After the service stops, even an unparseable body gets 202, which shows the body is no
        // longer read.
        Assert.Equal(HttpStatusCode.Accepted, (await Post("{not json")).StatusCode);
    }
}
