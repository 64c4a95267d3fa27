/*
 * Holds a full snapshot: a workspace sequence number plus nine lists covering teams, members,
 * seasons, team season scores, matches, games, draft events, post-game records and assets.
 * WriteFields writes the sequence in slot 0 and each list as a table vector in slots 1 through 9,
 * handing every element to its own type's WriteFields, so games carry their nested Teams vectors.
 * Deserialize reads each slot back with the matching type's Deserialize. A change to any element
 * type's layout changes this snapshot's layout too.
 */
using System.Collections.Generic;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>Full snapshot payload.</summary>
public class HostedSnapshotDto : IRpcSerializable<HostedSnapshotDto>
{
    public long WorkspaceSeq { get; set; }
    public IList<HostedTeamDto> Teams { get; set; } = new List<HostedTeamDto>();
    public IList<HostedMemberDto> Members { get; set; } = new List<HostedMemberDto>();
    public IList<HostedSeasonDto> Seasons { get; set; } = new List<HostedSeasonDto>();
    public IList<HostedTeamSeasonScoreDto> TeamSeasonScores { get; set; } = new List<HostedTeamSeasonScoreDto>();
    public IList<HostedMatchDto> Matches { get; set; } = new List<HostedMatchDto>();
    public IList<HostedGameDto> Games { get; set; } = new List<HostedGameDto>();
    public IList<HostedDraftEventDto> DraftEvents { get; set; } = new List<HostedDraftEventDto>();
    public IList<HostedPostGameDto> PostGames { get; set; } = new List<HostedPostGameDto>();
    public IList<HostedAssetDto> Assets { get; set; } = new List<HostedAssetDto>();

    private sealed class HostedSnapshotDto__Serializer : IRpcSerializer<HostedSnapshotDto>
    {
        public RpcBuffer Serialize(HostedSnapshotDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 10 counts the sequence slot plus the nine vector slots.
            return writer.Finish(10);
        }

        public void WriteFields(FlatBufferWriter writer, HostedSnapshotDto value)
        {
            // WorkspaceSeq is the only scalar in the snapshot; every other slot holds a vector.
            writer.WriteLong(0, value.WorkspaceSeq);
            // The vectors are written in declaration order, slots 1 to 9. Deserialize finds each
            // list by its slot number, so a slot index must stay the same on both sides.
            writer.WriteTableVector(1, value.Teams, (w, v) => HostedTeamDto.Serializer.WriteFields(w, v));
            writer.WriteTableVector(2, value.Members, (w, v) => HostedMemberDto.Serializer.WriteFields(w, v));
            writer.WriteTableVector(3, value.Seasons, (w, v) => HostedSeasonDto.Serializer.WriteFields(w, v));
            writer.WriteTableVector(4, value.TeamSeasonScores, (w, v) => HostedTeamSeasonScoreDto.Serializer.WriteFields(w, v));
            writer.WriteTableVector(5, value.Matches, (w, v) => HostedMatchDto.Serializer.WriteFields(w, v));
            writer.WriteTableVector(6, value.Games, (w, v) => HostedGameDto.Serializer.WriteFields(w, v));
            writer.WriteTableVector(7, value.DraftEvents, (w, v) => HostedDraftEventDto.Serializer.WriteFields(w, v));
            writer.WriteTableVector(8, value.PostGames, (w, v) => HostedPostGameDto.Serializer.WriteFields(w, v));
            writer.WriteTableVector(9, value.Assets, (w, v) => HostedAssetDto.Serializer.WriteFields(w, v));
        }

        /// <summary>
        /// Every list falls back to an empty list when the reader returns null for its slot, so all
        /// nine lists are non-null after reading.
        /// </summary>
        public HostedSnapshotDto Deserialize(FlatBufferReader reader) => new HostedSnapshotDto
        {
            WorkspaceSeq = reader.ReadLong(0),
            Teams = reader.ReadTableVector(1, r => HostedTeamDto.Serializer.Deserialize(r)) ?? new List<HostedTeamDto>(),
            Members = reader.ReadTableVector(2, r => HostedMemberDto.Serializer.Deserialize(r)) ?? new List<HostedMemberDto>(),
            Seasons = reader.ReadTableVector(3, r => HostedSeasonDto.Serializer.Deserialize(r)) ?? new List<HostedSeasonDto>(),
            TeamSeasonScores = reader.ReadTableVector(4, r => HostedTeamSeasonScoreDto.Serializer.Deserialize(r)) ?? new List<HostedTeamSeasonScoreDto>(),
            Matches = reader.ReadTableVector(5, r => HostedMatchDto.Serializer.Deserialize(r)) ?? new List<HostedMatchDto>(),
            Games = reader.ReadTableVector(6, r => HostedGameDto.Serializer.Deserialize(r)) ?? new List<HostedGameDto>(),
            DraftEvents = reader.ReadTableVector(7, r => HostedDraftEventDto.Serializer.Deserialize(r)) ?? new List<HostedDraftEventDto>(),
            PostGames = reader.ReadTableVector(8, r => HostedPostGameDto.Serializer.Deserialize(r)) ?? new List<HostedPostGameDto>(),
            Assets = reader.ReadTableVector(9, r => HostedAssetDto.Serializer.Deserialize(r)) ?? new List<HostedAssetDto>(),
        };
    }

    public static IRpcSerializer<HostedSnapshotDto> Serializer { get; } = new HostedSnapshotDto__Serializer();
}
