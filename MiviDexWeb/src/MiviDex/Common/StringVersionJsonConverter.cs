using System.Text.Json;
using System.Text.Json.Serialization;

namespace MiviDex.Common;

/// <summary>
/// Writes a StringVersion as "major.minor.patch" and reads it back from that text.
/// </summary>
public class StringVersionJsonConverter : JsonConverter<StringVersion>
{
    public override StringVersion Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var text = reader.GetString();
        return StringVersion.TryParse(text, out var version) ? version : throw new JsonException($"'{text}' is not a version");
    }

    public override void Write(Utf8JsonWriter writer, StringVersion value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.ToString());
    }
}
