using System.Text.Json;
using System.Text.Json.Serialization;

namespace MiviDex.GameLib.Ingame.State.Serialization;

/// <summary>
/// Writes an overlay's setting as its plain show flag (<c>"scoreboard": true</c>) and reads either
/// that flag or an object with a "show" member.
/// </summary>
public class IngameStateSettingsWrapperJsonConverter : JsonConverter<IngameStateSerializationData.IngameStateSettingsWrapper>
{
    public override IngameStateSerializationData.IngameStateSettingsWrapper? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.True:
            case JsonTokenType.False:
                return new IngameStateSerializationData.IngameStateSettingsWrapper { Show = reader.GetBoolean() };
            case JsonTokenType.StartObject:
                var wrapper = new IngameStateSerializationData.IngameStateSettingsWrapper();
                // Stops at this object's own EndObject, because Skip moves past nested objects and
                // arrays whole.
                while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
                {
                    var name = reader.GetString();
                    // Moves from the property name to its value.
                    reader.Read();
                    // The name matches case-insensitively. A non-boolean "show" is skipped and
                    // leaves Show at its default; with several boolean "show" members the last one
                    // wins.
                    if (string.Equals(name, nameof(wrapper.Show), StringComparison.OrdinalIgnoreCase)
                        && reader.TokenType is JsonTokenType.True or JsonTokenType.False)
                        wrapper.Show = reader.GetBoolean();
                    else
                        reader.Skip();
                }
                return wrapper;
            default:
                // Strings, numbers and arrays are rejected rather than read as hidden.
                throw new JsonException($"Expected a boolean or an object for an overlay setting, got {reader.TokenType}.");
        }
    }

    /// <summary>
    /// Only the flag is written, so the object form never survives a round trip.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, IngameStateSerializationData.IngameStateSettingsWrapper value, JsonSerializerOptions options) =>
        writer.WriteBooleanValue(value.Show);
}
