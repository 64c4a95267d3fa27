namespace MiviDex.Common.Auth.Config;

/// <summary>
/// The linked Discord account's OAuth tokens and user; ValidUntil is kept a little before the real
/// expiry.
/// </summary>
public class DiscordAuthToken
{
    public string AccessToken { get; set; } = string.Empty;
    public string RefreshToken { get; set; } = string.Empty;
    public DateTime ValidUntil { get; set; }
    public List<string> Scopes { get; set; } = [];
    public string UserId { get; set; } = string.Empty;
    public string Username { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
    public string? Avatar { get; set; }
}
