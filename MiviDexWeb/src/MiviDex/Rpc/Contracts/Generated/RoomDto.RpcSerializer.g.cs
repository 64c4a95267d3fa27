#nullable disable
using System.Collections.Generic;

namespace MiviDex.Rpc.Contracts.Generated
{
    public static class RoomDto_RpcSerializer
    {
        public static RpcBuffer Serialize(RoomDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(8);
        }

        public static void WriteFields(FlatBufferWriter writer, RoomDto value)
        {
            writer.WriteString(0, value.RoomName);
            writer.WriteString(1, value.RoomType);
            writer.WriteBool(2, value.HasPassword);
            writer.WriteString(3, value.CreatedAt);
            writer.WriteString(4, value.LastActivityAt);
            writer.WriteTableVector(5, value.Members, (w, v) => RoomMemberDto.Serializer.WriteFields(w, v));
            writer.WriteString(6, value.OwnMemberId);
            writer.WriteULong(7, value.Revision);
        }

        public static RoomDto Deserialize(FlatBufferReader reader)
        {
            var value = new RoomDto();
            value.RoomName = reader.ReadString(0);
            value.RoomType = reader.ReadString(1);
            value.HasPassword = reader.ReadBool(2);
            value.CreatedAt = reader.ReadString(3);
            value.LastActivityAt = reader.ReadString(4);
            value.Members = reader.ReadTableVector(5, r => RoomMemberDto.Serializer.Deserialize(r)) ?? new List<RoomMemberDto>();
            value.OwnMemberId = reader.ReadString(6);
            value.Revision = reader.ReadULong(7);
            return value;
        }
    }
}
