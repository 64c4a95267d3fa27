/*
 * Holds a page's id, display name and order as a three-slot RPC table. It is used on its own and
 * as the element type of the page vectors in CasterPanelStateDto.
 */
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

[RpcTable]
public class CasterPageStateDto : IRpcSerializable<CasterPageStateDto>
{
    public string PageId { get; set; } = "";
    public string Name   { get; set; } = "";
    public int    Order  { get; set; }

    public static IRpcSerializer<CasterPageStateDto> Serializer { get; } = new CasterPageStateDto__Serializer();

    private sealed class CasterPageStateDto__Serializer : IRpcSerializer<CasterPageStateDto>
    {
        public RpcBuffer Serialize(CasterPageStateDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 3 matches the slots 0 to 2 written below.
            return writer.Finish(3);
        }

        public void WriteFields(FlatBufferWriter writer, CasterPageStateDto value)
        {
            writer.WriteString(0, value.PageId);
            writer.WriteString(1, value.Name);
            // Order is written as a plain int; this serializer neither sorts nor validates it.
            writer.WriteInt(2, value.Order);
        }

        public CasterPageStateDto Deserialize(FlatBufferReader reader) => new()
        {
            PageId = reader.ReadString(0),
            Name   = reader.ReadString(1),
            Order  = reader.ReadInt(2),
        };
    }
}
