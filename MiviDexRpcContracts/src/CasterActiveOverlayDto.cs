/*
 * Carries one active overlay's settings and its picked players as an RPC table of five slots.
 * Serialize creates a writer, WriteFields puts each property at a fixed slot and Finish seals the
 * buffer. Deserialize reads the same slots back, so the slot numbers must match on both sides.
 */
using System.Linq;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

[RpcTable]
public class CasterActiveOverlayDto : IRpcSerializable<CasterActiveOverlayDto>
{
    public string                    OverlayName { get; set; } = "";
    public string                    ButtonId    { get; set; } = "";
    /// <summary>
    /// TimePeriod and Team start at -1 rather than 0, so an instance whose values are never set
    /// still sends -1.
    /// </summary>
    public int                       TimePeriod  { get; set; } = -1;
    public int                       Team        { get; set; } = -1;
    public CasterPlayerPickDto[]     Players     { get; set; } = System.Array.Empty<CasterPlayerPickDto>();

    public static IRpcSerializer<CasterActiveOverlayDto> Serializer { get; } = new CasterActiveOverlayDto__Serializer();

    private sealed class CasterActiveOverlayDto__Serializer : IRpcSerializer<CasterActiveOverlayDto>
    {
        public RpcBuffer Serialize(CasterActiveOverlayDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(5);
        }

        public void WriteFields(FlatBufferWriter writer, CasterActiveOverlayDto value)
        {
            writer.WriteString(0, value.OverlayName);
            writer.WriteString(1, value.ButtonId);
            writer.WriteInt(2, value.TimePeriod);
            writer.WriteInt(3, value.Team);
            // Each player is written through the nested serializer's WriteFields into this same
            // writer, not as a separately finished buffer.
            writer.WriteTableVector(4, value.Players, static (w, v) => CasterPlayerPickDto.Serializer.WriteFields(w, v));
        }

        public CasterActiveOverlayDto Deserialize(FlatBufferReader reader) => new()
        {
            OverlayName = reader.ReadString(0),
            ButtonId    = reader.ReadString(1),
            TimePeriod  = reader.ReadInt(2),
            Team        = reader.ReadInt(3),
            Players     = (reader.ReadTableVector(4, static r => CasterPlayerPickDto.Serializer.Deserialize(r)) ?? []).ToArray(),
        };
    }
}
