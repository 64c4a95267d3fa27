using MiviDex.Common.Abstractions;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Providers;

namespace MiviDex.Common.Auth.Services.Login;

/// <summary>
/// One run of the sign-in flow: the login window asks for a provider, the user signs in (Google
/// here; email through the account endpoint, which reports back), then chooses a plan.
/// </summary>
public class UserLoginFlow
{
    private readonly ILoginUIProvider _loginUI;
    private readonly GoogleOAuth _googleOAuth;
    private readonly CredentialsConfig _credentials;
    private readonly ILogger<UserLoginFlow> _logger;

    private readonly TaskCompletionSource<AuthProvider> _authType = new(TaskCreationOptions.RunContinuationsAsynchronously);
    // Continues the flow at once, so the sign-in that completes it sees the plan step it reaches.
    private readonly TaskCompletionSource<bool> _loginCompleted = new();
    private readonly TaskCompletionSource<string> _selectedPlan = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public UserLoginFlow(ILoginUIProvider loginUI, GoogleOAuth googleOAuth, CredentialsConfig credentials, ILogger<UserLoginFlow> logger)
    {
        _loginUI = loginUI;
        _googleOAuth = googleOAuth;
        _credentials = credentials;
        _logger = logger;
    }

    public bool IsAwaitingPlanSelection { get; private set; }
    public string? Email { get; private set; }

    public bool SubmitAuthType(AuthProvider authProvider) => _authType.TrySetResult(authProvider);

    public void SubmitEmail(string email) => Email = email;

    public void SubmitLoginCompleted(bool success) => _loginCompleted.TrySetResult(success);

    public void SubmitSelectedPlan(string plan) => _selectedPlan.TrySetResult(plan);

    /// <summary>
    /// True when the user signed in and chose a plan.
    /// </summary>
    public async Task<bool> RunAsync(CancellationToken ct)
    {
        await _loginUI.ShowLoginWindowAsync(ct);

        var provider = await _authType.Task.WaitAsync(ct);
        _logger.LogInformation("Login flow: {Provider} selected", provider);
        if (provider == AuthProvider.Google)
            await _googleOAuth.RequestLogin(_credentials, ct);
        else if (!await _loginCompleted.Task.WaitAsync(ct))
            return false;

        if (!_credentials.IsValid())
        {
            _logger.LogWarning("Login flow: sign-in with {Provider} did not give a session", provider);
            return false;
        }

        IsAwaitingPlanSelection = true;
        await _loginUI.NavigateToPageAsync("plans", ct);
        var plan = await _selectedPlan.Task.WaitAsync(ct);
        IsAwaitingPlanSelection = false;
        _logger.LogInformation("Login flow: plan {Plan} selected", plan);

        await _loginUI.ShowLoginSuccessAsync(ct);
        _loginUI.CloseLoginWindow();
        return true;
    }
}
