using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MiviDex.Common.JsonConverters;

/// <summary>
/// A colour kept as an int packed RGBA (red in the high byte) is written as "#RRGGBBAA"; reads that
/// string ("#RRGGBB" means opaque) or a plain number.
/// </summary>
public class RGBAColorToColorStringJsonConverter : JsonConverter<int>
{
    public override int Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.Number)
            return reader.GetInt32();
        var text = reader.GetString()?.TrimStart('#');
        if (text != null && (text.Length == 6 || text.Length == 8) &&
            uint.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var rgba))
        {
            return text.Length == 6 ? (int)((rgba << 8) | 0xFF) : (int)rgba;
        }
        throw new JsonException($"'{text}' is not a colour");
    }

    public override void Write(Utf8JsonWriter writer, int value, JsonSerializerOptions options)
    {
        writer.WriteStringValue($"#{(uint)value:X8}");
    }
}
