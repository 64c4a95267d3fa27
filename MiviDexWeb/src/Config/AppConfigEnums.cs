/*
 * Enumerations for app configuration: how a League UI element is shown, serialized by member name
 * through the generic string-enum converter, and which colour theme the app uses.
 */
using System.Buffers;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.FileProviders;
using System.Runtime.CompilerServices;

namespace MiviDex.Web.Config;

[JsonConverter(typeof(JsonStringEnumConverter<LeagueUiElementMode>))]
public enum LeagueUiElementMode
{
    /// <summary>League decides</summary>
    Auto,
    Hide,
    Show,
}

public enum AppTheme
{
    Light,
    Dark,
    System,
}
