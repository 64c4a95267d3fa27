using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;

namespace MiviDex.Common.Utils;

public static class JsonUtils
{
    /// <summary>
    /// Serializes with the given options; when that fails (a reference cycle, or a NaN or
    /// infinite number), it logs the failure and serializes again with cycles left out and such
    /// numbers written as strings.
    /// </summary>
    public static string SerializeResilient<T>(T value, JsonSerializerOptions options, ILogger logger)
    {
        try
        {
            return JsonSerializer.Serialize(value, options);
        }
        catch (Exception e) when (e is JsonException or ArgumentException or NotSupportedException)
        {
            logger.LogWarning(e, "Serializing {Type} failed; retrying without cycles and with named floating point values", typeof(T).Name);
            var fallback = new JsonSerializerOptions(options)
            {
                ReferenceHandler = ReferenceHandler.IgnoreCycles,
                NumberHandling = options.NumberHandling | JsonNumberHandling.AllowNamedFloatingPointLiterals,
            };
            return JsonSerializer.Serialize(value, fallback);
        }
    }
}
