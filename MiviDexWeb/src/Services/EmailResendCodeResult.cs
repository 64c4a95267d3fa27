namespace MiviDex.Web.Services;

/// <summary>
/// Result of a Cognito resend-code operation.
/// </summary>
public record EmailResendCodeResult(bool Success, string? Error);
