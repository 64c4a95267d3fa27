namespace MiviDex.Web.Services.Advisories;

using System.Collections.Generic;
using System.Text.Json.Serialization;

/// <summary>
/// The advisory feed file: <c>{ "advisories": [ ... ] }</c>.
/// </summary>
public sealed class AdvisoryFeed
{
	[JsonPropertyName("advisories")] public List<AdvisoryFeedEntry> Advisories { get; set; } = new();
}
