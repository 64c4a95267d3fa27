/*
 * Carries a request to update a game's patch, game time, completion flag and date, together with
 * its workspace, idempotency key, expected revision and lease epoch. WriteFields puts the nine
 * properties in slots 0 through 8, and Deserialize reads the same slots back. The metadata fields
 * sit at other slot numbers than the same-named fields in HostedGameDto, so the two tables cannot
 * be read with each other's serializer.
 */
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>Update game metadata fields.</summary>
public class HostedGameUpdateDto : IRpcSerializable<HostedGameUpdateDto>
{
    public string WorkspaceId { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    /// <summary>
    /// Defaults to -1 rather than 0 when left unset.
    /// </summary>
    public long ExpectedRevision { get; set; } = -1L;
    public long GameId { get; set; }
    public string Patch { get; set; } = "";
    public float GameTimeSeconds { get; set; }
    public bool IsComplete { get; set; }
    public long GameDateTicks { get; set; }
    public long LeaseEpoch { get; set; }

    private sealed class HostedGameUpdateDto__Serializer : IRpcSerializer<HostedGameUpdateDto>
    {
        public RpcBuffer Serialize(HostedGameUpdateDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(9);
        }

        public void WriteFields(FlatBufferWriter writer, HostedGameUpdateDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteString(1, value.IdempotencyKey);
            writer.WriteLong(2, value.ExpectedRevision);
            writer.WriteLong(3, value.GameId);
            writer.WriteString(4, value.Patch);
            writer.WriteFloat(5, value.GameTimeSeconds);
            // WriteFields passes every property, so one left unset is handed to the writer with
            // its default: false for IsComplete, an empty string for Patch, 0 for GameTimeSeconds.
            writer.WriteBool(6, value.IsComplete);
            writer.WriteLong(7, value.GameDateTicks);
            writer.WriteLong(8, value.LeaseEpoch);
        }

        public HostedGameUpdateDto Deserialize(FlatBufferReader reader) => new HostedGameUpdateDto
        {
            WorkspaceId = reader.ReadString(0),
            IdempotencyKey = reader.ReadString(1),
            ExpectedRevision = reader.ReadLong(2),
            GameId = reader.ReadLong(3),
            Patch = reader.ReadString(4),
            GameTimeSeconds = reader.ReadFloat(5),
            IsComplete = reader.ReadBool(6),
            GameDateTicks = reader.ReadLong(7),
            LeaseEpoch = reader.ReadLong(8),
        };
    }

    public static IRpcSerializer<HostedGameUpdateDto> Serializer { get; } = new HostedGameUpdateDto__Serializer();
}
