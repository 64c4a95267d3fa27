using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Services.Login;
using MiviDex.Web.Services;
using Microsoft.Extensions.Hosting;

namespace MiviDex.Common.Auth.Services;

/// <summary>
/// At start, resumes a stored session or starts the login flow; then, while signed in, fetches the
/// features of the subscription from the gateway every few minutes (the heartbeat) and after each
/// sign-in.
/// </summary>
public class CognitoLoginFederationService : BackgroundService
{
    private static readonly TimeSpan HeartbeatInterval = TimeSpan.FromMinutes(5);

    private readonly CredentialsConfig _credentials;
    private readonly ICredentialsValidationService _validation;
    private readonly IAuthApiGateway _gateway;
    private readonly ILoginService _loginService;
    private readonly ILogger<CognitoLoginFederationService> _logger;

    public CognitoLoginFederationService(CredentialsConfig credentials, ICredentialsValidationService validation,
        IAuthApiGateway gateway, ILoginService loginService, ILogger<CognitoLoginFederationService> logger)
    {
        _credentials = credentials;
        _validation = validation;
        _gateway = gateway;
        _loginService = loginService;
        _logger = logger;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // Subscribed before any login flow starts, so a sign-in that completes early still
        // triggers a feature fetch.
        _loginService.OnLoginAuthCompleted += OnLoginAuthCompleted;
        try
        {
            if (!_credentials.IsValid())
                await _loginService.RestartLoginFlowAsync();

            using var timer = new PeriodicTimer(HeartbeatInterval);
            // The do-while fetches once at once, then every five minutes. On stop the wait throws,
            // and that is swallowed below.
            do
            {
                if (_credentials.IsValid())
                    await RefreshFeaturesAsync(stoppingToken);
            } while (await timer.WaitForNextTickAsync(stoppingToken));
        }
        catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
        {
        }
        finally
        {
            // Unsubscribed even on failure, so a stopped service no longer reacts to sign-ins.
            _loginService.OnLoginAuthCompleted -= OnLoginAuthCompleted;
        }
    }

    /// <summary>
    /// The task is discarded and not tied to the stopping token. Failures other than cancellation
    /// are logged inside RefreshFeaturesAsync.
    /// </summary>
    private void OnLoginAuthCompleted(object? sender, CredentialsConfig credentials) => _ = RefreshFeaturesAsync(CancellationToken.None);

    private async Task RefreshFeaturesAsync(CancellationToken ct)
    {
        try
        {
            // The gateway is called only after AWS credentials were issued. False means there is
            // no usable session, and the fetch is skipped.
            if (!await _validation.ValidateAndRefreshAsync(ct))
                return;
            var status = await _gateway.GetSubscriptionStatus(ct);
            // Null features from the server clear the stored set (see ApplyServerFeatures).
            _loginService.ApplyServerFeatures(status.Features);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogWarning(ex, "Could not fetch the subscription features");
        }
    }
}
