using System.Drawing;
using System.Text.Json;
using System.Text.Json.Serialization;
using MiviDex.Common.JsonConverters;
using MiviDex.Web.Config;
using Serilog.Events;

namespace MiviDex.Tests.Config;

public class JsonConvertersTests
{
    private sealed class Sample
    {
        [JsonConverter(typeof(RGBAColorToColorStringJsonConverter))]
        public int? PrimaryColor { get; set; }

        [JsonConverter(typeof(GuidJsonConverter))]
        public Guid? Puuid { get; set; }

        [JsonConverter(typeof(LogLevelToIntJsonConverter))]
        public LogEventLevel Level { get; set; }

        [JsonConverter(typeof(JsonEnumToNumberConverter<AppTheme>))]
        public AppTheme Theme { get; set; }

        public Color Color { get; set; }
    }

    private static readonly JsonSerializerOptions Options = new() { Converters = { new JsonColorConverter() } };

    [Fact]
    public void Converters_write_what_their_names_say_and_read_it_back()
    {
        // A fixed id keeps the expected JSON text exact.
        var guid = Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e");
        var sample = new Sample
        {
            PrimaryColor = unchecked((int)0xFF8000C0),
            Puuid = guid,
            Level = LogEventLevel.Warning,
            Theme = AppTheme.Dark,
            Color = Color.FromArgb(0x80, 0x12, 0x34, 0x56),
        };

        var json = JsonSerializer.Serialize(sample, Options);

        // The int is written as eight hex digits in RRGGBBAA order, so 0xFF8000C0 becomes
        // "#FF8000C0".
        Assert.Contains("\"PrimaryColor\":\"#FF8000C0\"", json);
        Assert.Contains("\"Puuid\":\"0f8fad5b-d9cb-469f-a165-70867728950e\"", json);
        // LogEventLevel.Warning has the value 3, and it goes out as that number, not as its name.
        Assert.Contains("\"Level\":3", json);
        Assert.Contains("\"Theme\":1", json);
        // Color keeps alpha first, but the text puts it last: ARGB 80,12,34,56 becomes
        // "#12345680".
        Assert.Contains("\"Color\":\"#12345680\"", json);

        var back = JsonSerializer.Deserialize<Sample>(json, Options)!;
        Assert.Equal(sample.PrimaryColor, back.PrimaryColor);
        Assert.Equal(guid, back.Puuid);
        Assert.Equal(LogEventLevel.Warning, back.Level);
        Assert.Equal(AppTheme.Dark, back.Theme);
        // Colors are compared by ToArgb because Color equality also compares name and known-color
        // state.
        Assert.Equal(sample.Color.ToArgb(), back.Color.ToArgb());
    }

    [Fact]
    public void Readers_take_the_other_forms_the_clients_send()
    {
        // Six-digit colors, a JSON null and enum names are all accepted on read.
        var json = """{"PrimaryColor":"#FF8000","Puuid":null,"Level":"Error","Theme":"System","Color":"#FF8000"}""";

        var back = JsonSerializer.Deserialize<Sample>(json, Options)!;

        // A six-digit color is read with full alpha: "#FF8000" becomes 0xFF8000FF.
        Assert.Equal(unchecked((int)0xFF8000FF), back.PrimaryColor);
        Assert.Null(back.Puuid);
        Assert.Equal(LogEventLevel.Error, back.Level);
        Assert.Equal(AppTheme.System, back.Theme);
        Assert.Equal(Color.FromArgb(255, 255, 128, 0).ToArgb(), back.Color.ToArgb());
    }
}
