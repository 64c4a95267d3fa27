/*
 * Carries one room member's ids, client details, a state string, two host flags and two int values
 * over RPC. Each property is written to a fixed slot with FlatBufferWriter, and the same slots are
 * read back with FlatBufferReader.
 */
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>
/// The serializer below lists nine slots, 0 to 8, and Deserialize reads them by the same indices.
/// </summary>
[RpcTable]
public class RoomMemberDto : IRpcSerializable<RoomMemberDto>
{
    public static IRpcSerializer<RoomMemberDto> Serializer { get; } = new DtoSerializer();

    public string MemberId { get; set; } = "";
    public string ClientId { get; set; } = "";
    public string ClientType { get; set; } = "";
    public string ClientName { get; set; } = "";
    /// <summary>
    /// State starts as "ready" on a new instance; Deserialize replaces it with whatever slot 4
    /// holds.
    /// </summary>
    public string State { get; set; } = "ready";
    public bool IsHost { get; set; }
    public bool IsActiveHost { get; set; }
    public int Presence { get; set; }
    public int CameraBroadcast { get; set; }

    private sealed class DtoSerializer : IRpcSerializer<RoomMemberDto>
    {
        public RpcBuffer Serialize(RoomMemberDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 9 matches the slot count; a new property would need slot 9 here, in WriteFields and
            // in Deserialize.
            return writer.Finish(9);
        }

        public void WriteFields(FlatBufferWriter writer, RoomMemberDto value)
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

        public RoomMemberDto Deserialize(FlatBufferReader reader) => new()
        {
            MemberId = reader.ReadString(0),
            ClientId = reader.ReadString(1),
            ClientType = reader.ReadString(2),
            ClientName = reader.ReadString(3),
            State = reader.ReadString(4),
            IsHost = reader.ReadBool(5),
            IsActiveHost = reader.ReadBool(6),
            Presence = reader.ReadInt(7),
            CameraBroadcast = reader.ReadInt(8),
        };
    }
}
