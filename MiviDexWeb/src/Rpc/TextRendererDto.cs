/*
 * Carries text to render, a font name and an RGBA color as four byte channels. They go in a
 * six-slot RPC table, written and read in matching slot order.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

public class TextRendererDto : IRpcSerializable<TextRendererDto>
{
    /// <summary>
    /// Text and FontName default to empty strings, so WriteFields writes them without a null check.
    /// </summary>
    public string Text { get; set; } = "";
    public string FontName { get; set; } = "";
    /// <summary>
    /// The color channels are bytes from 0 to 255 in slots 2–5 in R, G, B, A order. An unset
    /// instance has all four at 0.
    /// </summary>
    public byte ColorR { get; set; }
    public byte ColorG { get; set; }
    public byte ColorB { get; set; }
    public byte ColorA { get; set; }

    private sealed class TextRendererDto__Serializer : IRpcSerializer<TextRendererDto>
    {
        public RpcBuffer Serialize(TextRendererDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 6 matches slots 0–5 written below.
            return writer.Finish(6);
        }

        public void WriteFields(FlatBufferWriter writer, TextRendererDto value)
        {
            writer.WriteString(0, value.Text);
            writer.WriteString(1, value.FontName);
            writer.WriteByte(2, value.ColorR);
            writer.WriteByte(3, value.ColorG);
            writer.WriteByte(4, value.ColorB);
            writer.WriteByte(5, value.ColorA);
        }

        public TextRendererDto Deserialize(FlatBufferReader reader)
        {
            var value = new TextRendererDto();
            value.Text = reader.ReadString(0);
            value.FontName = reader.ReadString(1);
            value.ColorR = reader.ReadByte(2);
            value.ColorG = reader.ReadByte(3);
            value.ColorB = reader.ReadByte(4);
            value.ColorA = reader.ReadByte(5);
            return value;
        }
    }

    public static IRpcSerializer<TextRendererDto> Serializer { get; } = new TextRendererDto__Serializer();
}
