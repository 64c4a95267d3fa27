using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>The rooms of one room type, as room.list returns them.</summary>
public class RoomListDto : IRpcSerializable<RoomListDto>
{
    public static IRpcSerializer<RoomListDto> Serializer { get; } = new DtoSerializer();

    public IList<RoomDto> Rooms { get; set; } = new List<RoomDto>();

    private sealed class DtoSerializer : IRpcSerializer<RoomListDto>
    {
        public RpcBuffer Serialize(RoomListDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // One slot is filled, holding the rooms vector.
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, RoomListDto value)
        {
            writer.WriteTableVector(0, value.Rooms, (w, v) => RoomDto.Serializer.WriteFields(w, v));
        }

        public RoomListDto Deserialize(FlatBufferReader reader) => new()
        {
            Rooms = reader.ReadTableVector(0, r => RoomDto.Serializer.Deserialize(r)) ?? new List<RoomDto>(),
        };
    }
}
