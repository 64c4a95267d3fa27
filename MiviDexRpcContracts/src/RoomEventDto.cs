using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>
/// One change of a room pushed on room.subscribe_events: EventType names it (such as
/// "room-snapshot", "room-closed" or "host-changed"), Member is the member it concerns and
/// Members the whole list where the event carries it.
/// </summary>
public class RoomEventDto : IRpcSerializable<RoomEventDto>
{
    public static IRpcSerializer<RoomEventDto> Serializer { get; } = new DtoSerializer();

    public string EventType { get; set; } = "";
    public string RoomName { get; set; } = "";
    public RoomMemberDto? Member { get; set; }
    public ulong Revision { get; set; }
    public IList<RoomMemberDto> Members { get; set; } = new List<RoomMemberDto>();

    private sealed class DtoSerializer : IRpcSerializer<RoomEventDto>
    {
        public RpcBuffer Serialize(RoomEventDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(5);
        }

        public void WriteFields(FlatBufferWriter writer, RoomEventDto value)
        {
            writer.WriteString(0, value.EventType);
            writer.WriteString(1, value.RoomName);
            writer.WriteTable(2, value.Member, (w, v) => RoomMemberDto.Serializer.WriteFields(w, v));
            writer.WriteULong(3, value.Revision);
            writer.WriteTableVector(4, value.Members, (w, v) => RoomMemberDto.Serializer.WriteFields(w, v));
        }

        public RoomEventDto Deserialize(FlatBufferReader reader) => new()
        {
            EventType = reader.ReadString(0) ?? "",
            RoomName = reader.ReadString(1) ?? "",
            Member = reader.ReadTable(2, r => RoomMemberDto.Serializer.Deserialize(r)),
            Revision = reader.ReadULong(3),
            Members = reader.ReadTableVector(4, r => RoomMemberDto.Serializer.Deserialize(r)) ?? new List<RoomMemberDto>(),
        };
    }
}
