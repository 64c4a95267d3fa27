using System.Drawing;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MiviDex.Common.JsonConverters;

/// <summary>
/// Writes a System.Drawing.Color as "#RRGGBBAA"; reads "#RRGGBB", "#RRGGBBAA" or a known colour
/// name.
/// </summary>
public class JsonColorConverter : JsonConverter<Color>
{
    public override Color Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var text = reader.GetString();
        // Null or empty text reads as Color.Empty, not as an error.
        if (string.IsNullOrEmpty(text))
            return Color.Empty;
        if (text[0] == '#')
        {
            var hex = text[1..];
            if ((hex.Length == 6 || hex.Length == 8) &&
                uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var rgba))
            {
                if (hex.Length == 6)
                    rgba = (rgba << 8) | 0xFF;
                // The value is laid out as 0xRRGGBBAA. For example, "#FF8000" becomes 0xFF8000FF,
                // giving A=255, R=255, G=128, B=0.
                return Color.FromArgb((int)(rgba & 0xFF), (int)(rgba >> 24), (int)((rgba >> 16) & 0xFF), (int)((rgba >> 8) & 0xFF));
            }
            throw new JsonException($"'{text}' is not a colour");
        }
        var named = Color.FromName(text);
        if (!named.IsKnownColor)
            throw new JsonException($"'{text}' is not a colour");
        return named;
    }

    public override void Write(Utf8JsonWriter writer, Color value, JsonSerializerOptions options)
    {
        // Always writes eight digits with alpha last. A named colour is written back as hex, not
        // by its name.
        writer.WriteStringValue($"#{value.R:X2}{value.G:X2}{value.B:X2}{value.A:X2}");
    }
}
