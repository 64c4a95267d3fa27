// Stand-in for the maker's NordeTec.Telemetry client library (not served by any registry): the
// settings the program hands the client.
namespace NordeTec.Telemetry;

public class TelemetryOptions
{
    public string AppId { get; set; } = string.Empty;
    public string AppKey { get; set; } = string.Empty;

    /// <summary>
    /// Base address of the ingest server; events are posted to "{IngestUrl}/track".
    /// </summary>
    public string IngestUrl { get; set; } = string.Empty;

    public Func<bool> ConsentEnabled { get; set; } = () => false;
    public Func<CancellationToken, Task<string?>> GetTokenAsync { get; set; } = _ => Task.FromResult<string?>(null);

    /// <summary>
    /// Called when the ingest server refuses the token.
    /// </summary>
    public Action? OnUnauthorized { get; set; }
}
