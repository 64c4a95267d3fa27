/*
 * Describes one draft event as sent over RPC and maps its twelve properties to slots 0 through 11
 * of a flat buffer table. WriteFields is public so HostedDraftEventListDto and HostedSnapshotDto
 * can write each event straight into their own vectors, while Serialize wraps it to make a
 * standalone buffer. Deserialize reads the slots back in the same order into a new object.
 */
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>Draft event payload.</summary>
public class HostedDraftEventDto : IRpcSerializable<HostedDraftEventDto>
{
    public string WorkspaceId { get; set; } = "";
    public long EventId { get; set; }
    public long GameId { get; set; }
    public string ActorPuuid { get; set; } = "";
    public string TargetActorId { get; set; } = "";
    public HostedPickBanAction EventType { get; set; }
    public string HeroIdentifier { get; set; } = "";
    public int HeroId { get; set; }
    public long EventTimeTicks { get; set; }
    public long TeamId { get; set; }
    public long Revision { get; set; }
    public bool IsDeleted { get; set; }

    private sealed class HostedDraftEventDto__Serializer : IRpcSerializer<HostedDraftEventDto>
    {
        public RpcBuffer Serialize(HostedDraftEventDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The 12 passed to Finish matches the number of slots WriteFields fills, 0 through 11;
            // keep the two in step when adding a property.
            return writer.Finish(12);
        }

        public void WriteFields(FlatBufferWriter writer, HostedDraftEventDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteLong(1, value.EventId);
            writer.WriteLong(2, value.GameId);
            writer.WriteString(3, value.ActorPuuid);
            writer.WriteString(4, value.TargetActorId);
            // The enum goes on the wire as its int value; the cast in Deserialize accepts any int,
            // so a value with no named member still yields an EventType without an error.
            writer.WriteInt(5, (int)value.EventType);
            writer.WriteString(6, value.HeroIdentifier);
            writer.WriteInt(7, value.HeroId);
            writer.WriteLong(8, value.EventTimeTicks);
            writer.WriteLong(9, value.TeamId);
            writer.WriteLong(10, value.Revision);
            writer.WriteBool(11, value.IsDeleted);
        }

        public HostedDraftEventDto Deserialize(FlatBufferReader reader) => new HostedDraftEventDto
        {
            WorkspaceId = reader.ReadString(0),
            EventId = reader.ReadLong(1),
            GameId = reader.ReadLong(2),
            ActorPuuid = reader.ReadString(3),
            TargetActorId = reader.ReadString(4),
            EventType = (HostedPickBanAction)reader.ReadInt(5),
            HeroIdentifier = reader.ReadString(6),
            HeroId = reader.ReadInt(7),
            EventTimeTicks = reader.ReadLong(8),
            TeamId = reader.ReadLong(9),
            Revision = reader.ReadLong(10),
            IsDeleted = reader.ReadBool(11),
        };
    }

    public static IRpcSerializer<HostedDraftEventDto> Serializer { get; } = new HostedDraftEventDto__Serializer();
}
