namespace MiviDex.Common.Auth.Services.Login;

/// <summary>
/// Whether the gateway holds an account record for the signed-in identity. IsWrongProvider: the
/// email is registered with another sign-in method.
/// </summary>
public record AccountProvisionOutcome(bool Success, string? UserMessage = null, bool IsWrongProvider = false);
