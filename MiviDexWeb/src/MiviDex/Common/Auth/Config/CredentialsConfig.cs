using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using NordeTecIPC.LeagueBroadcast.Commands;
using Farsight.Auth;

namespace MiviDex.Common.Auth.Config;

/// <summary>
/// The sign-in session (identity provider, tokens, user) and the linked Twitch and Discord
/// accounts, kept in the Credentials config file. It is also the feature provider: the features
/// are the ones the gateway granted during this run and are never read from the file, so editing
/// the file grants nothing.
/// </summary>
[ConfigFile(FileName = "Credentials")]
[ConfigFileVersion("1.0")]
public class CredentialsConfig : IConfigFile, IFeatureProvider
{
    /// <summary>
    /// A session this close to its expiry counts as needing a refresh.
    /// </summary>
    private static readonly TimeSpan RefreshMargin = TimeSpan.FromMinutes(5);

    private FeatureSet _features = FeatureSet.Empty;

    public Version FileVersion { get; set; } = new(1, 0);

    /// <summary>
    /// The login provider key of the identity, e.g. "accounts.google.com" or the Cognito user pool.
    /// </summary>
    public string AuthProvider { get; set; } = string.Empty;
    public string? IdToken { get; set; }
    public string? AccessToken { get; set; }
    public string? RefreshToken { get; set; }
    public DateTime? ExpiresAtUtc { get; set; }
    public UserInfo? User { get; set; }

    public string TwitchClientId { get; set; } = string.Empty;
    public string DiscordClientId { get; set; } = string.Empty;
    public string DiscordClientSecret { get; set; } = string.Empty;
    public TwitchAuthToken? TwitchAuthToken { get; set; }
    public DiscordAuthToken? DiscordAuthToken { get; set; }

    /// <summary>
    /// True once AWS credentials were issued for the current session.
    /// </summary>
    [JsonIgnore]
    public bool AccessLoaded { get; private set; }

    public event EventHandler? OnCredentialsChanged;

    public void UpdateFileVersion(Version previous)
    {
    }

    public bool IsValid() =>
        !string.IsNullOrEmpty(AuthProvider)
        && !string.IsNullOrEmpty(IdToken)
        && (!string.IsNullOrEmpty(RefreshToken) || ExpiresAtUtc > DateTime.UtcNow);

    public bool NeedsRefresh() =>
        IsValid() && (ExpiresAtUtc is null || ExpiresAtUtc.Value - RefreshMargin <= DateTime.UtcNow);

    public FeatureSet GetCurrentFeatures() => IsValid() ? _features : FeatureSet.Empty;

    public bool HasFeature(Feature feature) => GetCurrentFeatures().Has(feature);

    /// <summary>
    /// Stores a new sign-in session; the features and AWS access of an earlier session are dropped.
    /// </summary>
    public void SetSession(string authProvider, string idToken, string? accessToken, string? refreshToken,
        DateTime expiresAtUtc, UserInfo? user)
    {
        AuthProvider = authProvider;
        IdToken = idToken;
        AccessToken = accessToken;
        RefreshToken = refreshToken;
        ExpiresAtUtc = expiresAtUtc;
        User = user ?? User;
        _features = FeatureSet.Empty;
        AccessLoaded = false;
        SaveConfig();
        OnCredentialsChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Keeps the identity and stores refreshed tokens.
    /// </summary>
    public void UpdateTokens(string idToken, string? accessToken, DateTime expiresAtUtc)
    {
        IdToken = idToken;
        AccessToken = accessToken ?? AccessToken;
        ExpiresAtUtc = expiresAtUtc;
        SaveConfig();
    }

    public void ClearSession()
    {
        AuthProvider = string.Empty;
        IdToken = null;
        AccessToken = null;
        RefreshToken = null;
        ExpiresAtUtc = null;
        User = null;
        _features = FeatureSet.Empty;
        AccessLoaded = false;
        OnCredentialsChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Sets the features the gateway granted; names this build does not know are skipped.
    /// </summary>
    public void SetFeatures(IEnumerable<string> featureNames)
    {
        var features = new List<Feature>();
        foreach (var name in featureNames)
        {
            if (Enum.TryParse<Feature>(name, out var feature))
                features.Add(feature);
        }

        _features = new FeatureSet(features);
        OnCredentialsChanged?.Invoke(this, EventArgs.Empty);
    }

    public void SetAccessLoaded(bool loaded)
    {
        if (AccessLoaded == loaded)
            return;
        AccessLoaded = loaded;
        OnCredentialsChanged?.Invoke(this, EventArgs.Empty);
    }

    public void UpdateTwitchCredentials(TwitchAuthToken token)
    {
        TwitchAuthToken = token;
        SaveConfig();
    }

    public void ClearTwitchCredentials()
    {
        TwitchAuthToken = null;
        SaveConfig();
    }

    public void UpdateDiscordCredentials(DiscordAuthToken token)
    {
        DiscordAuthToken = token;
        SaveConfig();
    }

    public void ClearDiscordCredentials()
    {
        DiscordAuthToken = null;
        SaveConfig();
    }

    public void SaveConfig() => ConfigUtils.SaveConfig(this);
}
