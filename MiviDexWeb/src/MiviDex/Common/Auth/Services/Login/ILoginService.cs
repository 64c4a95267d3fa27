using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Providers;

namespace MiviDex.Common.Auth.Services.Login;

/// <summary>
/// Runs the sign-in flow (provider choice, sign-in, plan choice) and hands on the features the
/// gateway grants.
/// </summary>
public interface ILoginService
{
    bool IsLoginFlowActive { get; }
    bool IsAwaitingPlanSelection { get; }

    event EventHandler<CredentialsConfig>? OnLoginAuthCompleted;
    event EventHandler<UserFeaturesUpdatedEventArgs>? OnUserFeaturesUpdated;

    /// <summary>
    /// Ends a running flow and starts a new one; false when it could not be started.
    /// </summary>
    Task<bool> RestartLoginFlowAsync();

    /// <summary>
    /// False when no flow is waiting for a provider choice.
    /// </summary>
    bool SubmitAuthType(AuthProvider authProvider);

    void SubmitEmailCredentials(string email, string password);

    void SubmitLoginCompleted(bool success);

    void SubmitSelectedPlan(string plan);

    Task<AccountProvisionOutcome> EnsureAccountProvisionedAsync();

    void ApplyServerFeatures(string[]? features);
}
