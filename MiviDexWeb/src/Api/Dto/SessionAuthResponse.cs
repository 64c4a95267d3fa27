namespace MiviDex.Web.Api.Dto;

/// <summary>
/// A short-lived session token issued by the gateway for the signed-in identity.
/// </summary>
public class SessionAuthResponse
{
    public string? Token { get; set; }
    public int ExpiresIn { get; set; }
}
