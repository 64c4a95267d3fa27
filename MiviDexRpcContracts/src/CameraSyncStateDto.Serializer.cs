using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>
/// Binary serializer of <see cref="CameraSyncStateDto"/>; the slots follow the TypeScript client's
/// buildCameraSyncStateDto_Args, so both sides read the same layout.
/// </summary>
public partial class CameraSyncStateDto : IRpcSerializable<CameraSyncStateDto>
{
    public static IRpcSerializer<CameraSyncStateDto> Serializer { get; } = new CameraSyncStateDto__Serializer();

    private sealed class CameraSyncStateDto__Serializer : IRpcSerializer<CameraSyncStateDto>
    {
        public RpcBuffer Serialize(CameraSyncStateDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The argument equals the number of slots WriteFields uses (0 through 14). A new field
            // takes slot 15, and this becomes 16.
            return writer.Finish(15);
        }

        /// <summary>
        /// Slot indexes are the wire layout shared with the TypeScript client. Renumbering or
        /// reusing a slot makes the other side read the wrong field, so a new field goes at the
        /// next free index.
        /// </summary>
        public void WriteFields(FlatBufferWriter writer, CameraSyncStateDto value)
        {
            writer.WriteString(0, value.RoomName);
            writer.WriteString(1, value.SenderMemberId);
            writer.WriteUShort(2, value.SchemaVersion);
            writer.WriteFloat(3, value.PosX);
            writer.WriteFloat(4, value.PosY);
            writer.WriteFloat(5, value.PosZ);
            writer.WriteFloat(6, value.RotYaw);
            writer.WriteFloat(7, value.RotPitch);
            writer.WriteFloat(8, value.RotRoll);
            writer.WriteFloat(9, value.VelX);
            writer.WriteFloat(10, value.VelY);
            writer.WriteFloat(11, value.VelZ);
            writer.WriteBool(12, value.IsTeleport);
            writer.WriteULong(13, value.UtcTimestamp);
            writer.WriteUInt(14, value.Sequence);
        }

        /// <summary>
        /// Each slot must be read with the type it was written with. For example, slot 2 is a
        /// ushort and slot 13 a ulong; reading either with another width gives a wrong value.
        /// </summary>
        public CameraSyncStateDto Deserialize(FlatBufferReader reader) => new()
        {
                RoomName = reader.ReadString(0),
                SenderMemberId = reader.ReadString(1),
                SchemaVersion = reader.ReadUShort(2),
                PosX = reader.ReadFloat(3),
                PosY = reader.ReadFloat(4),
                PosZ = reader.ReadFloat(5),
                RotYaw = reader.ReadFloat(6),
                RotPitch = reader.ReadFloat(7),
                RotRoll = reader.ReadFloat(8),
                VelX = reader.ReadFloat(9),
                VelY = reader.ReadFloat(10),
                VelZ = reader.ReadFloat(11),
                IsTeleport = reader.ReadBool(12),
                UtcTimestamp = reader.ReadULong(13),
                Sequence = reader.ReadUInt(14),
        };
    }
}
