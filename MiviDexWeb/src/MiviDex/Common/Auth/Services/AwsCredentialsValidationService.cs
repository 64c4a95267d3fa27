using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Providers;

namespace MiviDex.Common.Auth.Services;

/// <summary>
/// Renews a user pool session that is about to expire, hands its id token to the identity pool
/// and checks that AWS credentials are issued for it.
/// </summary>
public class AwsCredentialsValidationService : ICredentialsValidationService
{
    private readonly CredentialsConfig _credentials;
    private readonly FederatedCognitoCredentials _awsCredentials;
    private readonly EmailPasswordAuth _emailPasswordAuth;
    private readonly ILogger<AwsCredentialsValidationService> _logger;
    /// <summary>
    /// One validation at a time, so the heartbeat, sign-in completion and provisioning do not
    /// redeem the same refresh token twice.
    /// </summary>
    private readonly SemaphoreSlim _lock = new(1, 1);

    public AwsCredentialsValidationService(CredentialsConfig credentials, FederatedCognitoCredentials awsCredentials,
        EmailPasswordAuth emailPasswordAuth, ILogger<AwsCredentialsValidationService> logger)
    {
        _credentials = credentials;
        _awsCredentials = awsCredentials;
        _emailPasswordAuth = emailPasswordAuth;
        _logger = logger;
    }

    public async Task<bool> ValidateAndRefreshAsync(CancellationToken cancellationToken = default)
    {
        await _lock.WaitAsync(cancellationToken);
        try
        {
            if (!_credentials.IsValid())
                return false;

            if (_credentials.NeedsRefresh())
            {
                // Only user pool sessions carry a refresh token this program can redeem.
                var refreshed = _credentials.AuthProvider == EmailPasswordAuth.ProviderName
                                && await _emailPasswordAuth.RefreshSession(_credentials, cancellationToken);
                // A session that could not be renewed is still used until it actually expires.
                // Only once it has expired is it rejected.
                if (!refreshed && _credentials.ExpiresAtUtc <= DateTime.UtcNow)
                {
                    _logger.LogInformation("Session of {Provider} expired and could not be renewed", _credentials.AuthProvider);
                    return false;
                }
            }

            // IsValid having passed is taken to mean the id token is set.
            _awsCredentials.SetLogin(_credentials.AuthProvider, _credentials.IdToken!);
            await _awsCredentials.GetCredentialsAsync();
            // Marks access as loaded only after AWS credentials were actually issued.
            _credentials.SetAccessLoaded(true);
            return true;
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            _logger.LogWarning(ex, "AWS credentials could not be issued for the session");
            _credentials.SetAccessLoaded(false);
            return false;
        }
        finally
        {
            _lock.Release();
        }
    }

    /// <summary>
    /// Clears the cached AWS credentials and the stored session, then persists the cleared config.
    /// </summary>
    public void Invalidate()
    {
        _awsCredentials.Clear();
        _credentials.ClearSession();
        _credentials.SaveConfig();
    }
}
