using System.Text.Json;
using System.Text.Json.Serialization;

namespace MiviDex.Common.JsonConverters;

/// <summary>
/// Writes an enum as its number; reads a number or the member's name.
/// </summary>
public class JsonEnumToNumberConverter<T> : JsonConverter<T> where T : struct, Enum
{
    public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.Number)
            return (T)Enum.ToObject(typeof(T), reader.GetInt64());
        // Names match case-insensitively. Enum.TryParse also accepts numeric strings such as "3".
        if (reader.TokenType == JsonTokenType.String && Enum.TryParse<T>(reader.GetString(), true, out var value))
            return value;
        throw new JsonException($"Cannot read {typeof(T).Name} from {reader.TokenType}");
    }

    public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
    {
        // Convert.ToInt64 throws OverflowException for a ulong-based value above long.MaxValue.
        writer.WriteNumberValue(Convert.ToInt64(value));
    }
}
