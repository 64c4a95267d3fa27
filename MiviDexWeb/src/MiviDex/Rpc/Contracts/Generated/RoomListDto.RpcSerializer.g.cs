#nullable disable
using System.Collections.Generic;

namespace MiviDex.Rpc.Contracts.Generated
{
    public static class RoomListDto_RpcSerializer
    {
        public static RpcBuffer Serialize(RoomListDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public static void WriteFields(FlatBufferWriter writer, RoomListDto value)
        {
            writer.WriteTableVector(0, value.Rooms, (w, v) => RoomDto.Serializer.WriteFields(w, v));
        }

        public static RoomListDto Deserialize(FlatBufferReader reader)
        {
            var value = new RoomListDto();
            value.Rooms = reader.ReadTableVector(0, r => RoomDto.Serializer.Deserialize(r)) ?? new List<RoomDto>();
            return value;
        }
    }
}
