using System.Text.Json;
using System.Text.Json.Serialization;

namespace MiviDex.Common.Style.Set;

/// <summary>
/// Writes a StyleSet as an object with its name, phase, global properties, entries ("variants")
/// and, when loaded, the variant values ("style"); reads the same shape.
/// </summary>
public class StyleSetJsonConverter : JsonConverter<StyleSet>
{
    /// <summary>
    /// The JSON shape of a StyleSet. Deserialising this class instead of StyleSet keeps the
    /// converter from calling itself.
    /// </summary>
    private class StyleSetData
    {
        public string? Name { get; set; }
        public SetPhaseType Phase { get; set; }
        public Dictionary<string, string>? GlobalProperties { get; set; }
        public Dictionary<string, StyleSetEntry>? Variants { get; set; }
        public Dictionary<string, object>? Style { get; set; }
    }

    public override StyleSet? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var data = JsonSerializer.Deserialize<StyleSetData>(ref reader, options);
        if (data == null)
        {
            return null;
        }

        // The set has no manager. A missing name becomes "" and missing global properties become
        // an empty dictionary.
        var styleSet = new StyleSet(null, data.Phase, data.Name ?? "")
        {
            GlobalProperties = data.GlobalProperties ?? new(),
            Style = data.Style
        };
        // Entries are added one by one through the indexer. A missing "variants" object gives a
        // set with no entries.
        foreach (var (identifier, entry) in data.Variants ?? new())
        {
            styleSet[identifier] = entry;
        }

        return styleSet;
    }

    public override void Write(Utf8JsonWriter writer, StyleSet value, JsonSerializerOptions options)
    {
        // The entries are copied into a plain dictionary so they serialise as one JSON object
        // keyed by identifier.
        JsonSerializer.Serialize(writer, new StyleSetData
        {
            Name = value.Name,
            Phase = value.Phase,
            GlobalProperties = value.GlobalProperties,
            Variants = new Dictionary<string, StyleSetEntry>(value),
            Style = value.Style
        }, options);
    }
}
