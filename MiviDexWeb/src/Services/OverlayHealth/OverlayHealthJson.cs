using System.Text.Json;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Services.OverlayHealth;

/// <summary>
/// JSON deserialization options shared by overlay health endpoints that accept JSON bodies.
/// </summary>
internal static class OverlayHealthJson
{
    /// <summary>
    /// Case-insensitive properties, with numeric members that arrived as strings
    /// (<c>"fps":"61.42"</c>) and named floating-point literals accepted.
    /// </summary>
    public static readonly JsonSerializerOptions Options = new()
    {
        PropertyNameCaseInsensitive = true,
        NumberHandling = JsonNumberHandling.AllowReadingFromString | JsonNumberHandling.AllowNamedFloatingPointLiterals,
    };
}
