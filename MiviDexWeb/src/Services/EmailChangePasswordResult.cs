namespace MiviDex.Web.Services;

/// <summary>
/// Result of a Cognito authenticated password change operation.
/// </summary>
public record EmailChangePasswordResult(bool Success, string? Error);
