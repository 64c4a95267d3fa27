/*
 * Records for a browser's overlay health report: a source, session and page identity, one metrics
 * snapshot and a list of issues. Reference-typed properties start as empty strings, objects or
 * lists, so fields missing from the JSON body stay non-null, except Url, Element and Detail.
 */
using System.Text.Json;

namespace MiviDex.Web.Services.OverlayHealth;

/// <summary>
/// Browser report body. Mirrors the OverlayHealthReport the JS layer assembles.
/// </summary>
public record OverlayHealthReportDto
{
	public OverlaySourceDto Source { get; init; } = new();
	public string SessionId { get; init; } = "";
	public string Url { get; init; } = "";
	public string UserAgent { get; init; } = "";
	public long Timestamp { get; init; }
	public OverlayHealthMetricsDto Metrics { get; init; } = new();
	public List<OverlayHealthIssueDto> Issues { get; init; } = new();
}

public record OverlaySourceDto
{
	/// <summary>
	/// A report that omits the source kind is treated as "custom".
	/// </summary>
	public string Kind { get; init; } = "custom";
	public string Name { get; init; } = "";
}

public record OverlayHealthMetricsDto
{
	public double Fps { get; init; }
	public double P95FrameMs { get; init; }
	public double LongestFrameMs { get; init; }
	public int LongTasksInWindow { get; init; }
	/// <summary>
	/// Both heap figures stay null when the report leaves them out.
	/// </summary>
	public double? JsHeapUsedMb { get; init; }
	public double? JsHeapLimitMb { get; init; }
	public int DomNodes { get; init; }
}

public record OverlayHealthIssueDto
{
	public string Kind { get; init; } = "";
	/// <summary>
	/// Issues without a severity default to "info".
	/// </summary>
	public string Severity { get; init; } = "info";
	public string Key { get; init; } = "";
	public string Message { get; init; } = "";
	public string? Url { get; init; }
	public string? Element { get; init; }
	/// <summary>
	/// Values are kept as raw JsonElement, so each issue can carry its own fields without a fixed
	/// schema.
	/// </summary>
	public Dictionary<string, JsonElement>? Detail { get; init; }
	public int Count { get; init; }
	public long FirstSeen { get; init; }
	public long LastSeen { get; init; }
}
