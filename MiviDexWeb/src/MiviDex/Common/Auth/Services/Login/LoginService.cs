using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Providers;
using MiviDex.Web.Services;
using Microsoft.Extensions.DependencyInjection;

namespace MiviDex.Common.Auth.Services.Login;

/// <summary>
/// Holds the one running <see cref="UserLoginFlow"/> and makes sure the gateway has an account
/// record for the identity before it is billed.
/// </summary>
public class LoginService : ILoginService
{
    private readonly IServiceProvider _services;
    private readonly CredentialsConfig _credentials;
    private readonly ICredentialsValidationService _validation;
    private readonly IAuthApiGateway _gateway;
    private readonly PendingReferralCodeService _pendingReferral;
    private readonly ILogger<LoginService> _logger;
    /// <summary>
    /// Guards swapping the flow, its run task and its cancellation together, so the three always
    /// belong to one flow.
    /// </summary>
    private readonly Lock _gate = new();

    private UserLoginFlow? _flow;
    private Task? _flowRun;
    private CancellationTokenSource? _flowCancellation;

    public LoginService(IServiceProvider services, CredentialsConfig credentials, ICredentialsValidationService validation,
        IAuthApiGateway gateway, PendingReferralCodeService pendingReferral, ILogger<LoginService> logger)
    {
        _services = services;
        _credentials = credentials;
        _validation = validation;
        _gateway = gateway;
        _pendingReferral = pendingReferral;
        _logger = logger;
    }

    public event EventHandler<CredentialsConfig>? OnLoginAuthCompleted;
    public event EventHandler<UserFeaturesUpdatedEventArgs>? OnUserFeaturesUpdated;

    /// <summary>
    /// True only while the most recently started flow is still running.
    /// </summary>
    public bool IsLoginFlowActive => _flowRun is { IsCompleted: false };

    public bool IsAwaitingPlanSelection => IsLoginFlowActive && _flow?.IsAwaitingPlanSelection == true;

    public Task<bool> RestartLoginFlowAsync()
    {
        try
        {
            // Resolved again on every restart.
            var flow = _services.GetRequiredService<UserLoginFlow>();
            var cancellation = new CancellationTokenSource();
            CancellationTokenSource? previous;
            using (_gate.EnterScope())
            {
                previous = _flowCancellation;
                _flow = flow;
                _flowCancellation = cancellation;
                // Started inside the lock, but RunFlowAsync yields at once, so the flow body never
                // runs under the lock.
                _flowRun = RunFlowAsync(flow, cancellation.Token);
            }

            // The old flow is cancelled only after the new one is installed, and outside the lock.
            // Its cancellation is swallowed in RunFlowAsync.
            previous?.Cancel();
            // Answers synchronously. False only when the flow could not be resolved or started.
            return Task.FromResult(true);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Could not start the login flow");
            return Task.FromResult(false);
        }
    }

    private async Task RunFlowAsync(UserLoginFlow flow, CancellationToken ct)
    {
        // Yield first, so the caller holds the new flow before it runs.
        await Task.Yield();
        try
        {
            // Sign-in completion is raised only when the flow reports success, never on
            // cancellation or failure.
            if (await flow.RunAsync(ct))
                OnLoginAuthCompleted?.Invoke(this, _credentials);
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested)
        {
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Login flow failed");
        }
    }

    /// <summary>
    /// Refused once the current flow's run has finished.
    /// </summary>
    public bool SubmitAuthType(AuthProvider authProvider) =>
        IsLoginFlowActive && _flow?.SubmitAuthType(authProvider) == true;

    public void SubmitEmailCredentials(string email, string password) => _flow?.SubmitEmail(email);

    public void SubmitLoginCompleted(bool success) => _flow?.SubmitLoginCompleted(success);

    public void SubmitSelectedPlan(string plan) => _flow?.SubmitSelectedPlan(plan);

    public async Task<AccountProvisionOutcome> EnsureAccountProvisionedAsync()
    {
        // Provisioning needs issued AWS credentials; without them the gateway is not called at
        // all.
        if (!await _validation.ValidateAndRefreshAsync())
            return new AccountProvisionOutcome(false, "You are not signed in. Please sign in again.");

        try
        {
            var lookup = await _gateway.GetSubscriptionLookupAsync();
            if (lookup.Found)
            {
                // An account found under another provider is refused and the outcome flag set. An
                // account with no recorded provider is accepted for any.
                if (!string.IsNullOrEmpty(lookup.AuthProvider)
                    && !string.Equals(lookup.AuthProvider, _credentials.AuthProvider, StringComparison.Ordinal))
                {
                    return new AccountProvisionOutcome(false,
                        "This email is registered with another sign-in method. Please sign in with that method.", true);
                }

                return new AccountProvisionOutcome(true);
            }

            var user = _credentials.User;
            // Email falls back from the stored user to the one typed into the flow, then to empty.
            // The pending referral code is consumed on every sign-up attempt, whatever the result.
            var result = await _gateway.SignUpAsync(user?.Email ?? _flow?.Email ?? string.Empty, user?.FirstName ?? string.Empty,
                user?.LastName ?? string.Empty, _pendingReferral.ConsumePending());
            return result.Success
                ? new AccountProvisionOutcome(true)
                : new AccountProvisionOutcome(false, result.Error);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Could not provision the account");
            // Any gateway failure answers a failed outcome without a message.
            return new AccountProvisionOutcome(false);
        }
    }

    public void ApplyServerFeatures(string[]? features)
    {
        // Null from the server clears the features rather than keeping the old ones.
        _credentials.SetFeatures(features ?? []);
        // IsStartup is false: these features come from the server.
        OnUserFeaturesUpdated?.Invoke(this, new UserFeaturesUpdatedEventArgs(false, _credentials.GetCurrentFeatures()));
    }
}
