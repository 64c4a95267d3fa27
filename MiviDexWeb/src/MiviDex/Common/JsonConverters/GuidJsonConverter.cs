using System.Text.Json;
using System.Text.Json.Serialization;

namespace MiviDex.Common.JsonConverters;

/// <summary>
/// Writes a Guid as its string ("D" form); reads any form Guid.TryParse takes, and an empty
/// string as Guid.Empty.
/// </summary>
public class GuidJsonConverter : JsonConverter<Guid>
{
    public override Guid Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var text = reader.GetString();
        if (string.IsNullOrEmpty(text))
            return Guid.Empty;
        if (Guid.TryParse(text, out var guid))
            return guid;
        throw new JsonException($"'{text}' is not a Guid");
    }

    public override void Write(Utf8JsonWriter writer, Guid value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.ToString("D"));
    }
}
