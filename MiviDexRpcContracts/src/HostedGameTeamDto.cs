/*
 * Describes one side of a game as a team id and an int position in slots 0 and 1. It is also
 * written as an element of other tables: HostedGameDto and HostedGameSidesDto call this
 * WriteFields for each entry of their Teams vectors.
 */
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>One side of a hosted game.</summary>
public class HostedGameTeamDto : IRpcSerializable<HostedGameTeamDto>
{
    public long TeamId { get; set; }
    public int Position { get; set; }

    private sealed class HostedGameTeamDto__Serializer : IRpcSerializer<HostedGameTeamDto>
    {
        public RpcBuffer Serialize(HostedGameTeamDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Two slots, so Finish gets 2.
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, HostedGameTeamDto value)
        {
            writer.WriteLong(0, value.TeamId);
            writer.WriteInt(1, value.Position);
        }

        public HostedGameTeamDto Deserialize(FlatBufferReader reader) => new HostedGameTeamDto
        {
            TeamId = reader.ReadLong(0),
            Position = reader.ReadInt(1),
        };
    }

    public static IRpcSerializer<HostedGameTeamDto> Serializer { get; } = new HostedGameTeamDto__Serializer();
}
