using MiviDex.Rpc;

namespace MiviDex.Web.Dtos;

// The table serializers of the game-data RPC shapes; field indices follow the order the properties are declared in.

public partial class GameDataMessageDto
{
    /// <summary>
    /// Each serializer here is a single shared instance, so nested tables can reuse WriteFields.
    /// </summary>
    public static IRpcSerializer<GameDataMessageDto> Serializer { get; } = new GameDataMessageDto__Serializer();

    private sealed class GameDataMessageDto__Serializer : IRpcSerializer<GameDataMessageDto>
    {
        public RpcBuffer Serialize(GameDataMessageDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The slot count is 7, for slots 0 to 6. Reordering or inserting properties shifts
            // every slot after them.
            return writer.Finish(7);
        }

        public void WriteFields(FlatBufferWriter writer, GameDataMessageDto value)
        {
            writer.WriteString(0, value.RoomName);
            writer.WriteString(1, value.Feed);
            writer.WriteString(2, value.MessageType);
            writer.WriteString(3, value.PayloadJson);
            writer.WriteBool(4, value.IsSnapshot);
            // Revision and UtcTimestamp are unsigned 64-bit values on the wire.
            writer.WriteULong(5, value.Revision);
            writer.WriteULong(6, value.UtcTimestamp);
        }

        /// <summary>
        /// Absent strings become "" rather than null. Absent numbers and flags read as zero and
        /// false.
        /// </summary>
        public GameDataMessageDto Deserialize(FlatBufferReader reader) => new()
        {
            RoomName = reader.ReadString(0) ?? "",
            Feed = reader.ReadString(1) ?? "",
            MessageType = reader.ReadString(2) ?? "",
            PayloadJson = reader.ReadString(3) ?? "",
            IsSnapshot = reader.ReadBool(4),
            Revision = reader.ReadULong(5),
            UtcTimestamp = reader.ReadULong(6),
        };
    }
}

public partial class GameDataPublishArgs
{
    public static IRpcSerializer<GameDataPublishArgs> Serializer { get; } = new GameDataPublishArgs__Serializer();

    private sealed class GameDataPublishArgs__Serializer : IRpcSerializer<GameDataPublishArgs>
    {
        public RpcBuffer Serialize(GameDataPublishArgs value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // There is a single slot, holding the nested message table.
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, GameDataPublishArgs value)
        {
            // The message is written inline as a nested table through its WriteFields, not as a
            // separate buffer.
            writer.WriteTable(0, value.Msg, (w, v) => GameDataMessageDto.Serializer.WriteFields(w, v));
        }

        public GameDataPublishArgs Deserialize(FlatBufferReader reader) => new()
        {
            Msg = reader.ReadTable(0, r => GameDataMessageDto.Serializer.Deserialize(r)),
        };
    }
}

public partial class GameDataClearArgs
{
    public static IRpcSerializer<GameDataClearArgs> Serializer { get; } = new GameDataClearArgs__Serializer();

    private sealed class GameDataClearArgs__Serializer : IRpcSerializer<GameDataClearArgs>
    {
        public RpcBuffer Serialize(GameDataClearArgs value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // There is one slot, for RoomName.
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, GameDataClearArgs value)
        {
            writer.WriteString(0, value.RoomName);
        }

        public GameDataClearArgs Deserialize(FlatBufferReader reader) => new()
        {
            RoomName = reader.ReadString(0) ?? "",
        };
    }
}

public partial class RoomKickArgs
{
    public static IRpcSerializer<RoomKickArgs> Serializer { get; } = new RoomKickArgs__Serializer();

    private sealed class RoomKickArgs__Serializer : IRpcSerializer<RoomKickArgs>
    {
        public RpcBuffer Serialize(RoomKickArgs value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // There are two slots, RoomName then MemberId. The order is part of the wire layout.
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, RoomKickArgs value)
        {
            writer.WriteString(0, value.RoomName);
            writer.WriteString(1, value.MemberId);
        }

        /// <summary>
        /// Missing strings become "", so callers never see null for either field.
        /// </summary>
        public RoomKickArgs Deserialize(FlatBufferReader reader) => new()
        {
            RoomName = reader.ReadString(0) ?? "",
            MemberId = reader.ReadString(1) ?? "",
        };
    }
}
