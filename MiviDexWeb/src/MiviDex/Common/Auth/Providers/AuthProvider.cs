namespace MiviDex.Common.Auth.Providers;

/// <summary>
/// The sign-in methods the login flow offers.
/// </summary>
public enum AuthProvider
{
    Google,
    Email,
}
