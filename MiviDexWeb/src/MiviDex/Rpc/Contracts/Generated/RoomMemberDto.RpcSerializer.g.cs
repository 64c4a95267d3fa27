#nullable disable
namespace MiviDex.Rpc.Contracts.Generated
{
    public static class RoomMemberDto_RpcSerializer
    {
        public static RpcBuffer Serialize(RoomMemberDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(9);
        }

        public static void WriteFields(FlatBufferWriter writer, RoomMemberDto value)
        {
            writer.WriteString(0, value.MemberId);
            writer.WriteString(1, value.ClientId);
            writer.WriteString(2, value.ClientType);
            writer.WriteString(3, value.ClientName);
            writer.WriteString(4, value.State);
            writer.WriteBool(5, value.IsHost);
            writer.WriteBool(6, value.IsActiveHost);
            writer.WriteInt(7, value.Presence);
            writer.WriteInt(8, value.CameraBroadcast);
        }

        public static RoomMemberDto Deserialize(FlatBufferReader reader)
        {
            var value = new RoomMemberDto();
            value.MemberId = reader.ReadString(0);
            value.ClientId = reader.ReadString(1);
            value.ClientType = reader.ReadString(2);
            value.ClientName = reader.ReadString(3);
            value.State = reader.ReadString(4);
            value.IsHost = reader.ReadBool(5);
            value.IsActiveHost = reader.ReadBool(6);
            value.Presence = reader.ReadInt(7);
            value.CameraBroadcast = reader.ReadInt(8);
            return value;
        }
    }
}
