using System.Net;
using Farsight.Auth;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Providers;
using MiviDex.Common.Auth.Services;
using MiviDex.Common.Window;
using MiviDex.Web.Controllers;
using MiviDex.Web.Filters;
using MiviDex.Web.Middleware;
using MiviDex.Web.Services;
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.Swagger;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace MiviDex.Tests.Auth;

/// <summary>
/// A signed-in user and the feature gates of the
/// controllers, registered the way HostServiceExtensions registers the feature provider.
/// </summary>
public sealed class FeatureGateTests : IAsyncLifetime
{
    private WebApplication _app = null!;
    private HttpClient _client = null!;
    private CredentialsConfig _credentials = null!;

    public async Task InitializeAsync()
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseTestServer();
        builder.Services.AddControllers().AddApplicationPart(typeof(SceneConsoleWindowController).Assembly);
        builder.Services.AddSingleton(new CredentialsConfig());
        // Resolves to the singleton, so every gate reads the same CredentialsConfig instance that
        // the tests change through _credentials.
        builder.Services.AddTransient<IFeatureProvider>(sp => sp.GetRequiredService<CredentialsConfig>());
        builder.Services.AddScoped<IFeatureEntitlementService, FeatureEntitlementService>();
        builder.Services.AddSingleton<IWindowService, OpenedWindows>();
        // As Startup documents the API.
        builder.Services.AddTransient<SwaggerTierOperationFilter>();
        builder.Services.AddSwaggerGen(c => c.SwaggerDoc("v1", new OpenApiInfo { Title = "Api", Version = "v1" }));
        // The second test expects the summary to change between two GetSwagger calls. So this
        // filter has to read the features each time the document is generated, not once at start.
        builder.Services.Configure<SwaggerGenOptions>(c =>
            c.OperationFilterDescriptors.Add(new FilterDescriptor { Type = typeof(SwaggerTierOperationFilter), Arguments = [] }));
        _app = builder.Build();
        _app.UseTierContext();
        _app.MapControllers();
        // Throws on every request so the third test can check the JSON body the host returns for
        // an unhandled exception.
        _app.MapGet("/fails", string () => throw new InvalidOperationException("store unreadable"));
        await _app.StartAsync();
        _client = _app.GetTestClient();
        // Taken from the built app's provider, not created anew, so SetSession and SetFeatures
        // reach the instance the gates and the filter resolve.
        _credentials = _app.Services.GetRequiredService<CredentialsConfig>();
    }

    public async Task DisposeAsync() => await _app.DisposeAsync();

    [Fact]
    public async Task AFreeSessionHoldsNoPlanFeatureAndIsRefusedByTheGates()
    {
        // Signed in (the sign-in itself runs through the program's start in ServerStartTests).
        _credentials.SetSession(EmailPasswordAuth.ProviderName, "id", "access", "refresh", DateTime.UtcNow.AddHours(1), null);
        // A session on its own carries no plan feature. Features arrive only through SetFeatures.
        Assert.Empty(_credentials.GetCurrentFeatures());

        var console = await _client.PostAsync("/api/scripting/console/open", null);
        Assert.Equal(HttpStatusCode.Forbidden, console.StatusCode);
        var telestrator = await _client.PostAsync("/api/drawing/telestrator/open", null);
        Assert.Equal(HttpStatusCode.Forbidden, telestrator.StatusCode);

        // Only a feature the gateway grants opens a gate, and only its own.
        _credentials.SetFeatures(["SceneEditorOperator"]);
        console = await _client.PostAsync("/api/scripting/console/open", null);
        Assert.Equal(HttpStatusCode.OK, console.StatusCode);
        telestrator = await _client.PostAsync("/api/drawing/telestrator/open", null);
        Assert.Equal(HttpStatusCode.Forbidden, telestrator.StatusCode);

        // Features granted to a session do not outlive it.
        _credentials.ClearSession();
        // With no session, SetFeatures has no effect: the list stays empty, as asserted next.
        _credentials.SetFeatures(["SceneEditorOperator"]);
        Assert.Empty(_credentials.GetCurrentFeatures());
    }

    [Fact]
    public void SwaggerDocumentsALockedEndpointAsForbiddenUntilTheFeatureIsGranted()
    {
        // Regenerates the document on each call, so every read reflects the features held at that
        // moment.
        OpenApiOperation TelestratorOpen() => _app.Services.GetRequiredService<ISwaggerProvider>().GetSwagger("v1")
            .Paths["/api/drawing/telestrator/open"].Operations![HttpMethod.Post];

        var locked = TelestratorOpen();
        // While the endpoint is locked, 403 is its only documented response.
        Assert.Equal(["403"], locked.Responses!.Keys);
        Assert.StartsWith("🔒", locked.Summary);

        _credentials.SetSession(EmailPasswordAuth.ProviderName, "id", "access", "refresh", DateTime.UtcNow.AddHours(1), null);
        _credentials.SetFeatures(["TelestratorDrawing"]);
        var open = TelestratorOpen();
        Assert.StartsWith("🔓", open.Summary);
        Assert.Contains("200", open.Responses!.Keys);
    }

    [Fact]
    public async Task AnUnhandledFailureBecomesAJson500()
    {
        var response = await _client.GetAsync("/fails");
        // The exception message "store unreadable" must not reach the body; only the fixed error
        // and message strings below are expected.
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        using var body = System.Text.Json.JsonDocument.Parse(await response.Content.ReadAsStringAsync());
        Assert.Equal("Internal server error", body.RootElement.GetProperty("error").GetString());
        Assert.Equal("An unexpected error occurred.", body.RootElement.GetProperty("message").GetString());
    }

    /// <summary>
    /// The host's window service: every window opens and records the pages it is sent to.
    /// </summary>
    private sealed class OpenedWindows : IWindowService
    {
        private sealed class Page : INavigatableWindow
        {
            public string? Url { get; private set; }
            public void Navigate(string url) => Url = url;
        }

        /// <summary>
        /// Focus and both opens hand back a new Page, never null, so callers always get something
        /// to navigate.
        /// </summary>
        public object FocusWindow(WindowType windowType) => new Page();
        public object OpenWindow(WindowType windowType, WindowType? parentWindow = null) => new Page();
        public INavigatableWindow OpenWebWindow(WindowType windowType, WindowType? parentWindow = null, string? url = null) => new Page();
        public void CloseWindow(WindowType windowType) { }
        public void RegisterWindow(WindowType windowType, object window) { }
        public void MinimizeWindow(WindowType windowType) { }
        /// <summary>
        /// No window is ever held, so maximize and lookup report nothing.
        /// </summary>
        public bool? MaximizeWindow(WindowType windowType) => null;
        public object? GetWindow(WindowType windowType) => null;
        public bool IsRestarting => false;
        public void BeginRestart() { }
        public void Restart() { }
    }
}
