namespace MiviDex.Web.Services.Advisories;

using System;
using System.Collections.Generic;
using MiviDex.Common;

/// <summary>
/// Snapshot of the inputs used to decide whether a single advisory
/// configuration applies right now.
/// </summary>
/// <param name="AppId">
/// The caller's client-app identifier.
/// </param>
/// <param name="Channel">
/// The caller's release channel.
/// </param>
/// <param name="Version">
/// The caller's reported client version.
/// </param>
/// <param name="ActiveSignals">
/// The set of capability-signal identifiers the caller currently reports.
/// </param>
/// <param name="Now">
/// The current time, resolved once by the caller.
/// </param>
public sealed record AdvisoryTargetingContext(
	string AppId,
	string Channel,
	StringVersion Version,
	IReadOnlySet<string> ActiveSignals,
	DateTimeOffset Now);
