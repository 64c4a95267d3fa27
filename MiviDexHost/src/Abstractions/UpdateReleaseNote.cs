/*
 * Carries one update's version string with its release notes as HTML.
 */
using System;
using System.Text.Json.Serialization;

namespace MiviDex.Host.Abstractions;

/// <summary>
/// Record equality compares both values, so matching notes compare equal.
/// </summary>
public sealed record UpdateReleaseNote(string Version, string NotesHtml);
