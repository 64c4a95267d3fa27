namespace MiviDex.Common.Auth.Services;

/// <summary>
/// Keeps the sign-in session and the AWS signing credentials made from it current.
/// </summary>
public interface ICredentialsValidationService
{
    /// <summary>
    /// Refreshes the session when it is about to expire and makes sure AWS credentials can be
    /// issued for it. False when there is no session or it cannot be renewed.
    /// </summary>
    Task<bool> ValidateAndRefreshAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Drops the session and the AWS credentials made from it (sign-out).
    /// </summary>
    void Invalidate();
}
