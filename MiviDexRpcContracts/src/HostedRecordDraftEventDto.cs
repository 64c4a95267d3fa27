/*
 * Carries a request to record one draft event, including actor, target, action type, hero
 * identifier and number, time, team and lease epoch. WriteFields maps the eleven properties to
 * slots 0 through 10, and Deserialize reads them back the same way. Slots 2 through 9 hold the
 * same properties in the same order as in HostedDraftEventDto. Slots 1 and 10 hold the idempotency
 * key and lease epoch, where that class has the event id and revision.
 */
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>Record one draft event.</summary>
public class HostedRecordDraftEventDto : IRpcSerializable<HostedRecordDraftEventDto>
{
    public string WorkspaceId { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    public long GameId { get; set; }
    public string ActorPuuid { get; set; } = "";
    public string TargetActorId { get; set; } = "";
    public HostedPickBanAction EventType { get; set; }
    public string HeroIdentifier { get; set; } = "";
    public int HeroId { get; set; }
    public long EventTimeTicks { get; set; }
    public long TeamId { get; set; }
    public long LeaseEpoch { get; set; }

    private sealed class HostedRecordDraftEventDto__Serializer : IRpcSerializer<HostedRecordDraftEventDto>
    {
        public RpcBuffer Serialize(HostedRecordDraftEventDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 11 matches the slots 0 through 10 filled by WriteFields.
            return writer.Finish(11);
        }

        public void WriteFields(FlatBufferWriter writer, HostedRecordDraftEventDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteString(1, value.IdempotencyKey);
            writer.WriteLong(2, value.GameId);
            writer.WriteString(3, value.ActorPuuid);
            writer.WriteString(4, value.TargetActorId);
            // EventType goes out as its int value and comes back through an unchecked cast, so an
            // int with no named HostedPickBanAction member still deserializes.
            writer.WriteInt(5, (int)value.EventType);
            writer.WriteString(6, value.HeroIdentifier);
            writer.WriteInt(7, value.HeroId);
            writer.WriteLong(8, value.EventTimeTicks);
            writer.WriteLong(9, value.TeamId);
            writer.WriteLong(10, value.LeaseEpoch);
        }

        public HostedRecordDraftEventDto Deserialize(FlatBufferReader reader) => new HostedRecordDraftEventDto
        {
            WorkspaceId = reader.ReadString(0),
            IdempotencyKey = reader.ReadString(1),
            GameId = reader.ReadLong(2),
            ActorPuuid = reader.ReadString(3),
            TargetActorId = reader.ReadString(4),
            EventType = (HostedPickBanAction)reader.ReadInt(5),
            HeroIdentifier = reader.ReadString(6),
            HeroId = reader.ReadInt(7),
            EventTimeTicks = reader.ReadLong(8),
            TeamId = reader.ReadLong(9),
            LeaseEpoch = reader.ReadLong(10),
        };
    }

    public static IRpcSerializer<HostedRecordDraftEventDto> Serializer { get; } = new HostedRecordDraftEventDto__Serializer();
}
