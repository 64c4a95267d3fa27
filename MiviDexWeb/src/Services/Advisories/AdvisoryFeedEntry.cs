namespace MiviDex.Web.Services.Advisories;

using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using MiviDex.Common;

/// <summary>
/// One advisory as the feed file holds it: what is shown, keyed by locale, and whom it targets. An empty
/// target list, an empty signal or a missing bound matches everyone.
/// </summary>
public sealed class AdvisoryFeedEntry
{
	[JsonPropertyName("id")] public string Id { get; set; } = "";
	[JsonPropertyName("revision")] public int Revision { get; set; }
	[JsonPropertyName("severity")] public string Severity { get; set; } = "info";
	[JsonPropertyName("dismissible")] public bool Dismissible { get; set; } = true;
	[JsonPropertyName("title")] public Dictionary<string, string> Title { get; set; } = new();
	[JsonPropertyName("body")] public Dictionary<string, string> Body { get; set; } = new();
	[JsonPropertyName("linkUrl")] public string LinkUrl { get; set; } = "";
	[JsonPropertyName("linkLabel")] public Dictionary<string, string> LinkLabel { get; set; } = new();
	[JsonPropertyName("signal")] public string Signal { get; set; } = "";
	[JsonPropertyName("updatedAt")] public long UpdatedAt { get; set; }
	[JsonPropertyName("apps")] public List<string> Apps { get; set; } = new();
	[JsonPropertyName("channels")] public List<string> Channels { get; set; } = new();
	[JsonPropertyName("minVersion")] public string? MinVersion { get; set; }
	[JsonPropertyName("maxVersion")] public string? MaxVersion { get; set; }
	[JsonPropertyName("startsAt")] public DateTimeOffset? StartsAt { get; set; }
	[JsonPropertyName("endsAt")] public DateTimeOffset? EndsAt { get; set; }

	/// <summary>Whether this advisory applies to the caller described by <paramref name="context"/>.</summary>
	public bool AppliesTo(AdvisoryTargetingContext context)
	{
		if (Apps.Count > 0 && !Apps.Contains(context.AppId, StringComparer.OrdinalIgnoreCase)) return false;
		if (Channels.Count > 0 && !Channels.Contains(context.Channel, StringComparer.OrdinalIgnoreCase)) return false;
		if (StringVersion.TryParse(MinVersion, out var min) && context.Version < min) return false;
		if (StringVersion.TryParse(MaxVersion, out var max) && context.Version > max) return false;
		if (Signal.Length > 0 && !context.ActiveSignals.Contains(Signal)) return false;
		if (StartsAt is { } start && context.Now < start) return false;
		if (EndsAt is { } end && context.Now >= end) return false;
		return true;
	}
}
