/*
 * Represents one hosted game with its match link, number, winner, flags, timing, rule set, patch
 * and the teams on each side. WriteFields lays the fourteen properties into slots 0 through 13 and
 * writes Teams as a nested vector through HostedGameTeamDto's serializer. Deserialize reads them
 * back from the same slots. HostedGameListDto and HostedSnapshotDto embed games by calling this
 * WriteFields on their own writer.
 */
using System.Collections.Generic;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>Hosted single game.</summary>
public class HostedGameDto : IRpcSerializable<HostedGameDto>
{
    public string WorkspaceId { get; set; } = "";
    public long GameId { get; set; }
    public long MatchId { get; set; }
    public int GameNumber { get; set; }
    public long GameWinnerId { get; set; }
    public bool IsActive { get; set; }
    public bool IsComplete { get; set; }
    public float GameTimeSeconds { get; set; }
    public long GameDateTicks { get; set; }
    public HostedRuleSet RuleSet { get; set; }
    public string Patch { get; set; } = "";
    public IList<HostedGameTeamDto> Teams { get; set; } = new List<HostedGameTeamDto>();
    public long Revision { get; set; }
    public bool IsDeleted { get; set; }

    private sealed class HostedGameDto__Serializer : IRpcSerializer<HostedGameDto>
    {
        public RpcBuffer Serialize(HostedGameDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 14 equals the count of slots WriteFields uses, 0 through 13.
            return writer.Finish(14);
        }

        public void WriteFields(FlatBufferWriter writer, HostedGameDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteLong(1, value.GameId);
            writer.WriteLong(2, value.MatchId);
            writer.WriteInt(3, value.GameNumber);
            writer.WriteLong(4, value.GameWinnerId);
            writer.WriteBool(5, value.IsActive);
            writer.WriteBool(6, value.IsComplete);
            writer.WriteFloat(7, value.GameTimeSeconds);
            writer.WriteLong(8, value.GameDateTicks);
            // RuleSet travels as an int; the cast back in Deserialize does not check that the
            // number names a HostedRuleSet member.
            writer.WriteInt(9, (int)value.RuleSet);
            writer.WriteString(10, value.Patch);
            // Teams is written in list order, and each team is a nested table with its own slots
            // rather than a pair of slots in this table.
            writer.WriteTableVector(11, value.Teams, (w, v) => HostedGameTeamDto.Serializer.WriteFields(w, v));
            writer.WriteLong(12, value.Revision);
            writer.WriteBool(13, value.IsDeleted);
        }

        /// <summary>
        /// Teams falls back to an empty list when the reader returns null for slot 11, so it is
        /// never null after reading; the scalar slots take whatever the reader returns.
        /// </summary>
        public HostedGameDto Deserialize(FlatBufferReader reader) => new HostedGameDto
        {
            WorkspaceId = reader.ReadString(0),
            GameId = reader.ReadLong(1),
            MatchId = reader.ReadLong(2),
            GameNumber = reader.ReadInt(3),
            GameWinnerId = reader.ReadLong(4),
            IsActive = reader.ReadBool(5),
            IsComplete = reader.ReadBool(6),
            GameTimeSeconds = reader.ReadFloat(7),
            GameDateTicks = reader.ReadLong(8),
            RuleSet = (HostedRuleSet)reader.ReadInt(9),
            Patch = reader.ReadString(10),
            Teams = reader.ReadTableVector(11, r => HostedGameTeamDto.Serializer.Deserialize(r)) ?? new List<HostedGameTeamDto>(),
            Revision = reader.ReadLong(12),
            IsDeleted = reader.ReadBool(13),
        };
    }

    public static IRpcSerializer<HostedGameDto> Serializer { get; } = new HostedGameDto__Serializer();
}
