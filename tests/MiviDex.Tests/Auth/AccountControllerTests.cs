using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Amazon;
using Amazon.CognitoIdentityProvider;
using Amazon.CognitoIdentityProvider.Model;
using Amazon.Runtime;
using Farsight.Auth;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MiviDex.Common.Abstractions;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Providers;
using MiviDex.Common.Auth.Services;
using MiviDex.Common.Auth.Services.Login;
using MiviDex.Common.Config;
using MiviDex.Common.Window;
using MiviDex.Web.Api.Dto;
using MiviDex.Web.Controllers;
using MiviDex.Web.Services;
using MiviDex.Web.Services.Login;

namespace MiviDex.Tests.Auth;

/// <summary>
/// /api/account with the sign-in services registered the way AddHostCoreServices registers them;
/// the user pool, identity pool and gateway are the stand-ins, the windows the host's.
/// </summary>
public sealed class AccountControllerTests : IAsyncLifetime
{
    private WebApplication _app = null!;
    private HttpClient _client = null!;

    public async Task InitializeAsync()
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseTestServer();
        var services = builder.Services;
        services.AddControllers().AddApplicationPart(typeof(AppAccountController).Assembly);
        ConfigUtils.RegisterAllConfigs(services);
        services.AddHttpClient();
        services.AddSingleton<GoogleOAuth>();
        services.AddSingleton<EmailPasswordAuth>();
        services.AddSingleton<ICredentialsValidationService, AwsCredentialsValidationService>();
        services.AddSingleton(sp => new FederatedCognitoCredentials("identity-pool", RegionEndpoint.EUCentral1,
            sp.GetRequiredService<ILogger<FederatedCognitoCredentials>>()));
        services.AddSingleton<AWSCredentials>(sp => sp.GetRequiredService<FederatedCognitoCredentials>());
        services.AddTransient<IFeatureProvider>(sp => sp.GetRequiredService<CredentialsConfig>());
        services.AddScoped<IFeatureEntitlementService, FeatureEntitlementService>();
        services.AddSingleton<IAuthApiGateway>(sp => new AuthApiGatewayClient(
            () => sp.GetRequiredService<IHttpClientFactory>().CreateClient(ApiGatewayService.API_SERVICE_NAME),
            sp.GetRequiredService<AWSCredentials>(),
            ct => sp.GetRequiredService<ICredentialsValidationService>().ValidateAndRefreshAsync(ct),
            sp.GetRequiredService<ILogger<AuthApiGatewayClient>>(),
            "http://localhost:9/"));
        services.AddSingleton<ApiGatewayServiceOptions>();
        services.AddSingleton(new AppIdentity(AppIdentity.LeagueBroadcast));
        services.AddTransient<ApiGatewayService>();
        services.AddSingleton<PendingReferralCodeService>();
        services.AddSingleton<ILoginService, LoginService>();
        services.AddTransient<UserLoginFlow>();
        services.AddSingleton<HostWindows>();
        services.AddSingleton<IWindowService>(sp => sp.GetRequiredService<HostWindows>());
        services.AddSingleton<ILoginUIProvider>(sp => sp.GetRequiredService<HostWindows>());
        services.AddSingleton<ITwitchAuthService, NoLinkedAccount>();
        services.AddSingleton<IDiscordAuthService, NoLinkedAccount>();
        _app = builder.Build();
        _app.MapControllers();
        await _app.StartAsync();
        _client = _app.GetTestClient();
        // The data folder is shared by the test run; each test starts signed out.
        _app.Services.GetRequiredService<CredentialsConfig>().ClearSession();
    }

    public async Task DisposeAsync() => await _app.DisposeAsync();

    private static async Task<(string Email, string Password)> RegisterUser(bool confirmed)
    {
        var pool = new AmazonCognitoIdentityProviderClient();
        var email = $"user-{Guid.NewGuid():N}@example.com";
        const string password = "Correct-Horse-7";
        await pool.SignUpAsync(new SignUpRequest { Username = email, Password = password });
        if (confirmed)
            await pool.AdminConfirmSignUpAsync(new AdminConfirmSignUpRequest { Username = email });
        return (email, password);
    }

    private Task<HttpResponseMessage> Login(string email, string password) =>
        _client.PostAsJsonAsync("/api/account/email/login", new { email, password });

    [Fact]
    public async Task EmailSignInAsFreeUserHoldsNoFeatureAndMeetsTheGates()
    {
        var (email, password) = await RegisterUser(confirmed: true);

        var login = await Login(email, password);
        Assert.Equal(HttpStatusCode.OK, login.StatusCode);
        using var body = JsonDocument.Parse(await login.Content.ReadAsStringAsync());
        Assert.True(body.RootElement.GetProperty("ok").GetBoolean());

        using var status = JsonDocument.Parse(await _client.GetStringAsync("/api/account/status"));
        Assert.True(status.RootElement.GetProperty("isAuthenticated").GetBoolean());
        Assert.Equal(email, status.RootElement.GetProperty("email").GetString());
        Assert.Equal(0, status.RootElement.GetProperty("features").GetArrayLength());
        Assert.Empty(await _client.GetFromJsonAsync<string[]>("/api/account/features") ?? ["missing"]);

        var gated = await _client.PostAsync("/api/scripting/console/open", null);
        Assert.Equal(HttpStatusCode.Forbidden, gated.StatusCode);
    }

    [Fact]
    public async Task EmptyFieldsWrongPasswordAndUnconfirmedAccountAreRefused()
    {
        var (email, password) = await RegisterUser(confirmed: true);

        var empty = await Login(email, " ");
        Assert.Equal(HttpStatusCode.BadRequest, empty.StatusCode);
        Assert.Equal("Email and password are required.", await empty.Content.ReadAsStringAsync());

        var wrong = await Login(email, password + "x");
        Assert.Equal(HttpStatusCode.Unauthorized, wrong.StatusCode);
        Assert.Equal("Incorrect email or password.", await wrong.Content.ReadAsStringAsync());

        var (unconfirmed, unconfirmedPassword) = await RegisterUser(confirmed: false);
        var notConfirmed = await Login(unconfirmed, unconfirmedPassword);
        Assert.Equal(HttpStatusCode.Conflict, notConfirmed.StatusCode);

        using var status = JsonDocument.Parse(await _client.GetStringAsync("/api/account/status"));
        Assert.False(status.RootElement.GetProperty("isAuthenticated").GetBoolean());
        Assert.Equal(HttpStatusCode.Unauthorized, (await _client.GetAsync("/api/account/profile")).StatusCode);
    }

    /// <summary>
    /// The host's windows: every window opens; the login window takes the pages it is sent to.
    /// </summary>
    private sealed class HostWindows : IWindowService, ILoginUIProvider
    {
        private sealed class Page : INavigatableWindow
        {
            public void Navigate(string url) { }
        }

        public object FocusWindow(WindowType windowType) => new Page();
        public object OpenWindow(WindowType windowType, WindowType? parentWindow = null) => new Page();
        public INavigatableWindow OpenWebWindow(WindowType windowType, WindowType? parentWindow = null, string? url = null) => new Page();
        public void CloseWindow(WindowType windowType) { }
        public void RegisterWindow(WindowType windowType, object window) { }
        public void MinimizeWindow(WindowType windowType) { }
        public bool? MaximizeWindow(WindowType windowType) => null;
        public object? GetWindow(WindowType windowType) => null;
        public bool IsRestarting => false;
        public void BeginRestart() { }
        public void Restart() { }

        public bool IsLoginWindowOpen { get; private set; }
        public Task ShowLoginWindowAsync(CancellationToken ct) { IsLoginWindowOpen = true; return Task.CompletedTask; }
        public Task NavigateToPageAsync(string page, CancellationToken ct) => Task.CompletedTask;
        public Task ShowLoginSuccessAsync(CancellationToken ct) => Task.CompletedTask;
        public void CloseLoginWindow() => IsLoginWindowOpen = false;
        public void FocusLoginWindow() { }
    }

    /// <summary>
    /// The host's Twitch and Discord links, with no account linked.
    /// </summary>
    private sealed class NoLinkedAccount : ITwitchAuthService, IDiscordAuthService
    {
        public Task<string?> GetClientId() => Task.FromResult<string?>(null);
        public Task<bool> StartCodeExchange(string? code) => Task.FromResult(false);
        public Task<string?> GetAuthToken() => Task.FromResult<string?>(null);
        Task<TwitchStatusDTO?> ITwitchAuthService.GetConnectedStatus() => Task.FromResult<TwitchStatusDTO?>(null);
        Task<DiscordStatusDTO?> IDiscordAuthService.GetConnectedStatus() => Task.FromResult<DiscordStatusDTO?>(null);
        public Task<bool> Disconnect() => Task.FromResult(false);
        public Task<string?> GetBroadcasterId() => Task.FromResult<string?>(null);
        public Task<string?> GetBroadcasterUsername() => Task.FromResult<string?>(null);
    }
}
