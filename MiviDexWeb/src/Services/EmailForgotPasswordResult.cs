namespace MiviDex.Web.Services;

/// <summary>
/// Result of initiating a Cognito password reset (forgot password) flow.
/// </summary>
public record EmailForgotPasswordResult(bool Success, string? Error);
