using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>
/// Binary serializer of <see cref="GameMirrorStateDto"/>; the slots follow the TypeScript client's
/// buildGameMirrorStateDto_Args, so both sides read the same layout.
/// </summary>
public partial class GameMirrorStateDto : IRpcSerializable<GameMirrorStateDto>
{
    public static IRpcSerializer<GameMirrorStateDto> Serializer { get; } = new GameMirrorStateDto__Serializer();

    private sealed class GameMirrorStateDto__Serializer : IRpcSerializer<GameMirrorStateDto>
    {
        public RpcBuffer Serialize(GameMirrorStateDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Six slots, 0 through 5, are written. This count must follow any change to
            // WriteFields.
            return writer.Finish(6);
        }

        public void WriteFields(FlatBufferWriter writer, GameMirrorStateDto value)
        {
            writer.WriteString(0, value.RoomName);
            writer.WriteString(1, value.SenderMemberId);
            writer.WriteFloat(2, value.GameTime);
            writer.WriteFloat(3, value.PlaybackSpeed);
            // GameState takes a single byte on the wire and is read back with ReadByte. Any value
            // must fit in 0–255.
            writer.WriteByte(4, value.GameState);
            writer.WriteULong(5, value.UtcTimestamp);
        }

        public GameMirrorStateDto Deserialize(FlatBufferReader reader) => new()
        {
                RoomName = reader.ReadString(0),
                SenderMemberId = reader.ReadString(1),
                GameTime = reader.ReadFloat(2),
                PlaybackSpeed = reader.ReadFloat(3),
                GameState = reader.ReadByte(4),
                UtcTimestamp = reader.ReadULong(5),
        };
    }
}
