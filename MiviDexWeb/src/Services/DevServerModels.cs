/*
 * Severity levels for development-server log entries and the lifecycle states of the server
 * itself.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.JsonConverters;

namespace MiviDex.Web.Services;

/// <summary>
/// Uses a custom JSON converter in place of the default enum handling.
/// </summary>
[JsonConverter(typeof(JsonEnumToNumberConverter<DevServerLogLevel>))]
public enum DevServerLogLevel
{
    Info,
    Warn,
    Error
}

public enum DevServerStatus
{
    Stopped,
    Starting,
    Running,
    Error
}
