/*
 * Carries a visible flag and an opacity float as a two-slot RPC table, written and read in the
 * same slot order.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

public class VisibilityDto : IRpcSerializable<VisibilityDto>
{
    public bool Visible { get; set; }
    public float Opacity { get; set; }

    private sealed class VisibilityDto__Serializer : IRpcSerializer<VisibilityDto>
    {
        public RpcBuffer Serialize(VisibilityDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 2 covers the flag in slot 0 and the opacity in slot 1.
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, VisibilityDto value)
        {
            writer.WriteBool(0, value.Visible);
            writer.WriteFloat(1, value.Opacity);
        }

        public VisibilityDto Deserialize(FlatBufferReader reader)
        {
            var value = new VisibilityDto();
            value.Visible = reader.ReadBool(0);
            value.Opacity = reader.ReadFloat(1);
            return value;
        }
    }

    public static IRpcSerializer<VisibilityDto> Serializer { get; } = new VisibilityDto__Serializer();
}
