/*
 * Holds one overlay session's health as an init-only record; unset properties default to empty
 * values, with severity "ok".
 */
namespace MiviDex.Web.Services.OverlayHealth;

public record OverlayHealthSnapshot
{
    public string SessionId { get; init; } = "";
    public OverlaySourceDto Source { get; init; } = new();
    public string Url { get; init; } = "";
    public string Severity { get; init; } = "ok";
    /// <summary>
    /// Defaults to 0 when not set.
    /// </summary>
    public long LastSeen { get; init; }
    public OverlayHealthMetricsDto Metrics { get; init; } = new();
    public List<OverlayHealthIssueDto> Issues { get; init; } = [];
}
