namespace MiviDex.Web.Services;

/// <summary>
/// Result of a Cognito verify-user-attribute operation.
/// </summary>
public record EmailVerifyAttributeResult(bool Success, string? Error);
