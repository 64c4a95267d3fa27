using System.Text.Json;

namespace MiviDex.Common.JsonConverters;

/// <summary>
/// Shared serializer options for JSON exchanged with web clients and web APIs: camelCase names,
/// read case-insensitively.
/// </summary>
public static class JsonSerializerOptionsExtensions
{
    public static JsonSerializerOptions Default { get; } = new(JsonSerializerDefaults.Web);
}
