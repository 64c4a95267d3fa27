using MiviDex.Common.Config;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Services.Webhooks;

/// <summary>
/// Persisted configuration for outbound webhook endpoints (<c>webhooks.json</c>).
/// </summary>
[ConfigFile("webhooks")]
[ConfigFileVersion("1.0")]
public class WebhooksConfig : IConfigFile
{
    /// <summary>
    /// Kept out of the file; callers lock on it while reading or changing Endpoints.
    /// </summary>
    [JsonIgnore]
    public object SyncRoot { get; } = new();

    public Version FileVersion { get; set; } = new(1, 0);

    public List<WebhookEndpointEntry> Endpoints { get; set; } = [];

    public bool SendMockEvents { get; set; }

    public void UpdateFileVersion(Version previous)
    {
        // No migrations yet — this is the first version of the file.
    }
}

/// <summary>
/// A saved delivery endpoint.
/// </summary>
public class WebhookEndpointEntry
{
    /// <summary>
    /// A new entry gets a 32-character hex id with no dashes; a value loaded from the file replaces
    /// it.
    /// </summary>
    public string Id { get; set; } = Guid.NewGuid().ToString("N");
    public string Name { get; set; } = "";
    public string Url { get; set; } = "";
    /// <summary>
    /// Used as the HMAC key for the signature header, so changing it breaks verification until
    /// receivers are updated.
    /// </summary>
    public string Secret { get; set; } = "";
    public bool Enabled { get; set; } = true;

    /// <summary>Event types to forward.</summary>
    public List<string> Events { get; set; } = [];

    public string CreatedAtUtc { get; set; } = "";
}
