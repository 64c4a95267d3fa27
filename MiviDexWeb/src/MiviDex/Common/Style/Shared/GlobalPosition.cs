using System.Text.Json.Serialization;
using MiviDex.Common.JsonConverters;

namespace MiviDex.Common.Style.Shared;

/// <summary>
/// Where an overlay element sits on the screen: an anchor and the offsets from it.
/// </summary>
public class GlobalPosition
{
    [JsonConverter(typeof(JsonEnumToNumberConverter<ContentAlign>))]
    public ContentAlign ContentAlign { get; set; }
    public string OffsetX { get; set; } = "";
    public string OffsetY { get; set; } = "";

    public GlobalPosition()
    {
    }

    public GlobalPosition(ContentAlign contentAlign, string offsetX, string offsetY)
    {
        ContentAlign = contentAlign;
        OffsetX = offsetX;
        OffsetY = offsetY;
    }
}
