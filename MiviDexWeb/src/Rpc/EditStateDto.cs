/*
 * Carries two flags, edit mode and cursor linking, as a two-slot RPC table, written and read in
 * the same slot order.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

public class EditStateDto : IRpcSerializable<EditStateDto>
{
    public bool EditMode { get; set; }
    public bool LinkedToCursor { get; set; }

    private sealed class EditStateDto__Serializer : IRpcSerializer<EditStateDto>
    {
        public RpcBuffer Serialize(EditStateDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 2 covers the two boolean slots, 0 and 1.
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, EditStateDto value)
        {
            writer.WriteBool(0, value.EditMode);
            writer.WriteBool(1, value.LinkedToCursor);
        }

        public EditStateDto Deserialize(FlatBufferReader reader)
        {
            var value = new EditStateDto();
            value.EditMode = reader.ReadBool(0);
            value.LinkedToCursor = reader.ReadBool(1);
            return value;
        }
    }

    public static IRpcSerializer<EditStateDto> Serializer { get; } = new EditStateDto__Serializer();
}
