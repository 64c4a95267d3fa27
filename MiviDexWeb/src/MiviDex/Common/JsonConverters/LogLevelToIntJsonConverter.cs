using System.Text.Json;
using System.Text.Json.Serialization;
using Serilog.Events;

namespace MiviDex.Common.JsonConverters;

/// <summary>
/// Writes a Serilog LogEventLevel as its number (Verbose 0 ... Fatal 5); reads a number or a name.
/// </summary>
public class LogLevelToIntJsonConverter : JsonConverter<LogEventLevel>
{
    public override LogEventLevel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.Number)
            return (LogEventLevel)reader.GetInt32();
        // Case-insensitive, so "warning" reads as Warning.
        if (reader.TokenType == JsonTokenType.String && Enum.TryParse<LogEventLevel>(reader.GetString(), true, out var level))
            return level;
        throw new JsonException($"Cannot read a log level from {reader.TokenType}");
    }

    public override void Write(Utf8JsonWriter writer, LogEventLevel value, JsonSerializerOptions options)
    {
        writer.WriteNumberValue((int)value);
    }
}
