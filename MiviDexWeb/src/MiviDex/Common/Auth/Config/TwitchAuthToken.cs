namespace MiviDex.Common.Auth.Config;

/// <summary>
/// The linked Twitch account's OAuth tokens; ValidUntil is kept a little before the real expiry.
/// </summary>
public class TwitchAuthToken
{
    public string AccessToken { get; set; } = string.Empty;
    public string RefreshToken { get; set; } = string.Empty;
    public DateTime ValidUntil { get; set; }
    public List<string> Scopes { get; set; } = [];
    public string DisplayName { get; set; } = string.Empty;
    public string BroadcasterId { get; set; } = string.Empty;
}
