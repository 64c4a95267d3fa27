using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// The mirror-sync state as the "server" service reports it: hosting/receiving, the host's game
/// clock and the camera follow state, in fifteen slots (the order of the generated client's decoder).
/// </summary>
public class MirrorStatusDto : IRpcSerializable<MirrorStatusDto>
{
    public bool IsHosting { get; set; }
    public bool IsReceiving { get; set; }
    public string? CurrentRoomName { get; set; }
    public bool HasGameTime { get; set; }
    public float GameTime { get; set; }
    public float PlaybackSpeed { get; set; }
    public int GameState { get; set; }
    public bool Paused { get; set; }
    public double LastSyncAgeMs { get; set; }
    public double LatencyMs { get; set; }
    public bool BroadcastCamera { get; set; }
    public bool CameraFollowing { get; set; }
    public double CameraLastUpdateAgeMs { get; set; }
    public bool CameraFollowRequested { get; set; }
    public int HostCameraBroadcast { get; set; }

    /// <summary>
    /// Slot numbers are the wire identity. Serialize, Deserialize and the generated client's
    /// decoder must agree on every index, so a new field takes the next free slot and no slot is
    /// renumbered.
    /// </summary>
    private sealed class MirrorStatusDto__Serializer : IRpcSerializer<MirrorStatusDto>
    {
        public RpcBuffer Serialize(MirrorStatusDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The count given to Finish is the number of slots, 0 to 14 here, so it rises with any
            // new field.
            return writer.Finish(15);
        }

        public void WriteFields(FlatBufferWriter writer, MirrorStatusDto value)
        {
            writer.WriteBool(0, value.IsHosting);
            writer.WriteBool(1, value.IsReceiving);
            // Unlike the other DTOs, the read side does not coalesce this to an empty string, so a
            // room name absent from the buffer stays null.
            writer.WriteString(2, value.CurrentRoomName);
            writer.WriteBool(3, value.HasGameTime);
            writer.WriteFloat(4, value.GameTime);
            writer.WriteFloat(5, value.PlaybackSpeed);
            writer.WriteInt(6, value.GameState);
            writer.WriteBool(7, value.Paused);
            writer.WriteDouble(8, value.LastSyncAgeMs);
            writer.WriteDouble(9, value.LatencyMs);
            writer.WriteBool(10, value.BroadcastCamera);
            writer.WriteBool(11, value.CameraFollowing);
            writer.WriteDouble(12, value.CameraLastUpdateAgeMs);
            writer.WriteBool(13, value.CameraFollowRequested);
            writer.WriteInt(14, value.HostCameraBroadcast);
        }

        /// <summary>
        /// Fields are read by slot index, so the initializer order is free; only the indices must
        /// match WriteFields.
        /// </summary>
        public MirrorStatusDto Deserialize(FlatBufferReader reader)
        {
            return new MirrorStatusDto
            {
                IsHosting = reader.ReadBool(0),
                IsReceiving = reader.ReadBool(1),
                CurrentRoomName = reader.ReadString(2),
                HasGameTime = reader.ReadBool(3),
                GameTime = reader.ReadFloat(4),
                PlaybackSpeed = reader.ReadFloat(5),
                GameState = reader.ReadInt(6),
                Paused = reader.ReadBool(7),
                LastSyncAgeMs = reader.ReadDouble(8),
                LatencyMs = reader.ReadDouble(9),
                BroadcastCamera = reader.ReadBool(10),
                CameraFollowing = reader.ReadBool(11),
                CameraLastUpdateAgeMs = reader.ReadDouble(12),
                CameraFollowRequested = reader.ReadBool(13),
                HostCameraBroadcast = reader.ReadInt(14)
            };
        }
    }

    public static IRpcSerializer<MirrorStatusDto> Serializer { get; } = new MirrorStatusDto__Serializer();
}
