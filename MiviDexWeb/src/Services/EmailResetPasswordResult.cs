namespace MiviDex.Web.Services;

/// <summary>
/// Result of a Cognito password reset confirmation (code + new password).
/// </summary>
public record EmailResetPasswordResult(bool Success, string? Error);
