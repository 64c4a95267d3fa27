/*
 * Defines the wire contracts for hosted analytics RPCs: flat request records, a reconcile result,
 * and a nested post-game batch built from player, team, death and pick rows. Each type pairs its
 * properties with a private serializer, exposed through a static Serializer property. Serialize
 * creates a FlatBufferWriter, hands it to WriteFields, and finishes with the slot count.
 * Deserialize rebuilds the object from a FlatBufferReader by reading the same slot indices.
 * WriteFields is public so the batch types can write child rows inline through WriteTableVector
 * and read them back through each child's Deserialize. The slot numbers define the format, not the
 * order of the properties, so every write index must keep matching its read index.
 */
using System.Collections.Generic;

namespace MiviDex.Rpc.Contracts;

/*
 * Single-record analytics RPCs (reconcile, post-game batch). Requests
 * carry `workspaceId` + `idempotencyKey` to satisfy the host's
 * tenant + dedupe contract.
 */
public class HostedReconcilePlayerDto : IRpcSerializable<HostedReconcilePlayerDto>
{
    public string WorkspaceId { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    public long LeaseEpoch { get; set; }
    public long GameId { get; set; }
    /// <summary>
    /// Sent in slot 4 as a vector of 8-byte little-endian longs. An empty list round-trips as an
    /// empty list, because Deserialize swaps in a new list whenever the reader yields null.
    /// </summary>
    public IList<long> TeamIds { get; set; } = new List<long>();
    public int SideIndex { get; set; }
    public string Puuid { get; set; } = "";
    public string Alias { get; set; } = "";
    public string Tag { get; set; } = "";
    /// <summary>
    /// The true default applies only to objects built in code. Deserialize assigns whatever
    /// ReadBool(9) returns, so the default does not act as a fallback on the wire.
    /// </summary>
    public bool AllowInsert { get; set; } = true;

    /// <summary>
    /// Initialized once per type and shared by every caller. That works because the serializer
    /// keeps no per-call state: each Serialize call builds its own FlatBufferWriter.
    /// </summary>
    public static IRpcSerializer<HostedReconcilePlayerDto> Serializer { get; } = new HostedReconcilePlayerDto__Serializer();

    private sealed class HostedReconcilePlayerDto__Serializer : IRpcSerializer<HostedReconcilePlayerDto>
    {
        /// <summary>
        /// The argument to Finish equals the number of slots written, here 0 through 9. Adding a
        /// field means writing slot 10, reading slot 10 in Deserialize, and raising this to
        /// Finish(11).
        /// </summary>
        public RpcBuffer Serialize(HostedReconcilePlayerDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(10); }
        /// <summary>
        /// Kept public and separate from Serialize so that a parent type can write this table
        /// through the same field logic. The Hosted*Dto children below are written this way inside
        /// the post-game batches.
        /// </summary>
        public void WriteFields(FlatBufferWriter writer, HostedReconcilePlayerDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteString(1, value.IdempotencyKey);
            writer.WriteLong(2, value.LeaseEpoch);
            writer.WriteLong(3, value.GameId);
            // The element width of 8 must agree with the 8-byte Int64 callback, and Deserialize
            // uses the same width and byte order at slot 4. For example, TeamIds [5, 7] takes 16
            // bytes, and each value is stored least-significant byte first.
            writer.WriteScalarVector(4, value.TeamIds, 8, static (s, v) => System.Buffers.Binary.BinaryPrimitives.WriteInt64LittleEndian(s, v));
            writer.WriteInt(5, value.SideIndex);
            writer.WriteString(6, value.Puuid);
            writer.WriteString(7, value.Alias);
            writer.WriteString(8, value.Tag);
            writer.WriteBool(9, value.AllowInsert);
        }
        /// <summary>
        /// Reads are keyed by slot index, so the order of assignments inside the initializer does
        /// not affect the result. Only the index paired with each property matters.
        /// </summary>
        public HostedReconcilePlayerDto Deserialize(FlatBufferReader reader) => new()
        {
            WorkspaceId = reader.ReadString(0), IdempotencyKey = reader.ReadString(1), LeaseEpoch = reader.ReadLong(2),
            GameId = reader.ReadLong(3),
            TeamIds = reader.ReadScalarVector(4, 8, static s => System.Buffers.Binary.BinaryPrimitives.ReadInt64LittleEndian(s)) ?? new List<long>(),
            SideIndex = reader.ReadInt(5),
            Puuid = reader.ReadString(6), Alias = reader.ReadString(7), Tag = reader.ReadString(8), AllowInsert = reader.ReadBool(9),
        };
    }
}

/// <summary>
/// Holds only the tenant and dedupe fields, the team list and LeaseEpoch. Its layout is its own:
/// TeamIds sits in slot 2 and LeaseEpoch in slot 3. In HostedReconcilePlayerDto, LeaseEpoch is slot
/// 2 and TeamIds slot 4, so indices cannot be copied between the two types.
/// </summary>
public class HostedDedupeRosterDto : IRpcSerializable<HostedDedupeRosterDto>
{
    public string WorkspaceId { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    public IList<long> TeamIds { get; set; } = new List<long>();
    public long LeaseEpoch { get; set; }

    public static IRpcSerializer<HostedDedupeRosterDto> Serializer { get; } = new HostedDedupeRosterDto__Serializer();

    private sealed class HostedDedupeRosterDto__Serializer : IRpcSerializer<HostedDedupeRosterDto>
    {
        /// <summary>
        /// Four slots are written, 0 through 3, so Finish receives 4.
        /// </summary>
        public RpcBuffer Serialize(HostedDedupeRosterDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(4); }
        public void WriteFields(FlatBufferWriter writer, HostedDedupeRosterDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteString(1, value.IdempotencyKey);
            // Uses the same 8-byte little-endian element encoding as the reconcile request. A
            // reader that decodes TeamIds for either type can share one callback.
            writer.WriteScalarVector(2, value.TeamIds, 8, static (s, v) => System.Buffers.Binary.BinaryPrimitives.WriteInt64LittleEndian(s, v));
            writer.WriteLong(3, value.LeaseEpoch);
        }
        public HostedDedupeRosterDto Deserialize(FlatBufferReader reader) => new()
        {
            WorkspaceId = reader.ReadString(0), IdempotencyKey = reader.ReadString(1),
            TeamIds = reader.ReadScalarVector(2, 8, static s => System.Buffers.Binary.BinaryPrimitives.ReadInt64LittleEndian(s)) ?? new List<long>(),
            LeaseEpoch = reader.ReadLong(3),
        };
    }
}

/// <summary>
/// Unlike the request types, this one carries no WorkspaceId or IdempotencyKey. Success is a
/// separate bool from the Outcome and ConflictCode strings, and the serializer passes those strings
/// through without interpreting them.
/// </summary>
public class HostedReconcileResultDto : IRpcSerializable<HostedReconcileResultDto>
{
    public bool Success { get; set; }
    public string Outcome { get; set; } = "";
    public long MemberId { get; set; }
    public string ConflictCode { get; set; } = "";
    public string Message { get; set; } = "";

    public static IRpcSerializer<HostedReconcileResultDto> Serializer { get; } = new HostedReconcileResultDto__Serializer();

    private sealed class HostedReconcileResultDto__Serializer : IRpcSerializer<HostedReconcileResultDto>
    {
        /// <summary>
        /// Slots 0 through 4 are written, matching Finish(5).
        /// </summary>
        public RpcBuffer Serialize(HostedReconcileResultDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(5); }
        public void WriteFields(FlatBufferWriter writer, HostedReconcileResultDto value)
        {
            writer.WriteBool(0, value.Success);
            writer.WriteString(1, value.Outcome);
            writer.WriteLong(2, value.MemberId);
            writer.WriteString(3, value.ConflictCode);
            writer.WriteString(4, value.Message);
        }
        public HostedReconcileResultDto Deserialize(FlatBufferReader reader) => new()
        {
            Success = reader.ReadBool(0), Outcome = reader.ReadString(1), MemberId = reader.ReadLong(2),
            ConflictCode = reader.ReadString(3), Message = reader.ReadString(4),
        };
    }
}

/// <summary>
/// Per-player stat row with 28 slots. Within this file it is written only as a child element of
/// HostedPostGameDto and HostedStorePostGameDto, through WriteFields and WriteTableVector.
/// </summary>
public class HostedPostGamePlayerDto : IRpcSerializable<HostedPostGamePlayerDto>
{
    public string Puuid { get; set; } = "";
    public string ChampionIdentifier { get; set; } = "";
    public int TeamSide { get; set; }
    public int LaneIndex { get; set; }
    public int Kills { get; set; }
    public int Deaths { get; set; }
    public int Assists { get; set; }
    /// <summary>
    /// The score, gold and damage figures are floats and go through WriteFloat and ReadFloat.
    /// Changing one of these properties to int means changing both the write call and the read call
    /// at its slot.
    /// </summary>
    public float CreepScore { get; set; }
    public float VisionScore { get; set; }
    public float Gold { get; set; }
    public float DamageDealt { get; set; }
    public float PhysicalDamageDealt { get; set; }
    public float MagicDamageDealt { get; set; }
    public float TrueDamageDealt { get; set; }
    public float DamageTaken { get; set; }
    public float PhysicalDamageTaken { get; set; }
    public float MagicDamageTaken { get; set; }
    public float TrueDamageTaken { get; set; }
    public int WardsPlaced { get; set; }
    public int WardsKilled { get; set; }
    public int ControlWardsPlaced { get; set; }
    /// <summary>
    /// Unlike the neighbouring ward counters, this one is a float. Slot 21 is therefore written
    /// with WriteFloat and read with ReadFloat, even though slots 18 to 20 and 22 to 23 use
    /// WriteInt.
    /// </summary>
    public float DeepWardsPlaced { get; set; }
    public int TurretPlatesTaken { get; set; }
    public int TowersTaken { get; set; }
    /// <summary>
    /// The two spell ids are longs in slots 24 and 25, read back with ReadLong.
    /// </summary>
    public long SummonerSpell1Id { get; set; }
    public long SummonerSpell2Id { get; set; }
    /// <summary>
    /// Both blobs are raw bytes that this code neither parses nor checks. They travel as byte
    /// vectors in slots 26 and 27, and a null from the reader becomes an empty list.
    /// </summary>
    public IList<byte> RuneBlob { get; set; } = new List<byte>();
    public IList<byte> HistoricBlob { get; set; } = new List<byte>();

    public static IRpcSerializer<HostedPostGamePlayerDto> Serializer { get; } = new HostedPostGamePlayerDto__Serializer();

    private sealed class HostedPostGamePlayerDto__Serializer : IRpcSerializer<HostedPostGamePlayerDto>
    {
        /// <summary>
        /// Slots 0 through 27 are written, so Finish receives 28. Any added stat must take slot 28
        /// and bump this value.
        /// </summary>
        public RpcBuffer Serialize(HostedPostGamePlayerDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(28); }
        public void WriteFields(FlatBufferWriter writer, HostedPostGamePlayerDto value)
        {
            writer.WriteString(0, value.Puuid);
            writer.WriteString(1, value.ChampionIdentifier);
            writer.WriteInt(2, value.TeamSide);
            writer.WriteInt(3, value.LaneIndex);
            writer.WriteInt(4, value.Kills);
            writer.WriteInt(5, value.Deaths);
            writer.WriteInt(6, value.Assists);
            writer.WriteFloat(7, value.CreepScore);
            writer.WriteFloat(8, value.VisionScore);
            writer.WriteFloat(9, value.Gold);
            writer.WriteFloat(10, value.DamageDealt);
            writer.WriteFloat(11, value.PhysicalDamageDealt);
            writer.WriteFloat(12, value.MagicDamageDealt);
            writer.WriteFloat(13, value.TrueDamageDealt);
            writer.WriteFloat(14, value.DamageTaken);
            writer.WriteFloat(15, value.PhysicalDamageTaken);
            writer.WriteFloat(16, value.MagicDamageTaken);
            writer.WriteFloat(17, value.TrueDamageTaken);
            writer.WriteInt(18, value.WardsPlaced);
            writer.WriteInt(19, value.WardsKilled);
            writer.WriteInt(20, value.ControlWardsPlaced);
            writer.WriteFloat(21, value.DeepWardsPlaced);
            writer.WriteInt(22, value.TurretPlatesTaken);
            writer.WriteInt(23, value.TowersTaken);
            writer.WriteLong(24, value.SummonerSpell1Id);
            writer.WriteLong(25, value.SummonerSpell2Id);
            writer.WriteByteVector(26, value.RuneBlob);
            writer.WriteByteVector(27, value.HistoricBlob);
        }
        /// <summary>
        /// Each property is read at the same index it was written at. Kills, Deaths and Assists,
        /// for example, are slots 4 to 6 in both methods.
        /// </summary>
        public HostedPostGamePlayerDto Deserialize(FlatBufferReader reader) => new()
        {
            Puuid = reader.ReadString(0), ChampionIdentifier = reader.ReadString(1),
            TeamSide = reader.ReadInt(2), LaneIndex = reader.ReadInt(3),
            Kills = reader.ReadInt(4), Deaths = reader.ReadInt(5), Assists = reader.ReadInt(6),
            CreepScore = reader.ReadFloat(7), VisionScore = reader.ReadFloat(8), Gold = reader.ReadFloat(9),
            DamageDealt = reader.ReadFloat(10), PhysicalDamageDealt = reader.ReadFloat(11),
            MagicDamageDealt = reader.ReadFloat(12), TrueDamageDealt = reader.ReadFloat(13),
            DamageTaken = reader.ReadFloat(14), PhysicalDamageTaken = reader.ReadFloat(15),
            MagicDamageTaken = reader.ReadFloat(16), TrueDamageTaken = reader.ReadFloat(17),
            WardsPlaced = reader.ReadInt(18), WardsKilled = reader.ReadInt(19),
            ControlWardsPlaced = reader.ReadInt(20), DeepWardsPlaced = reader.ReadFloat(21),
            TurretPlatesTaken = reader.ReadInt(22), TowersTaken = reader.ReadInt(23),
            SummonerSpell1Id = reader.ReadLong(24), SummonerSpell2Id = reader.ReadLong(25),
            RuneBlob = reader.ReadByteVector(26) ?? new List<byte>(),
            HistoricBlob = reader.ReadByteVector(27) ?? new List<byte>(),
        };
    }
}

/// <summary>
/// Team-level totals keyed by TeamId in slot 0. Gold is the only float here; the objective and kill
/// counters are ints.
/// </summary>
public class HostedPostGameTeamDto : IRpcSerializable<HostedPostGameTeamDto>
{
    public long TeamId { get; set; }
    public int TeamSide { get; set; }
    public int Towers { get; set; }
    public int TurretPlates { get; set; }
    public int Grubs { get; set; }
    public int RiftHeralds { get; set; }
    public float Gold { get; set; }
    public int Kills { get; set; }
    public int Deaths { get; set; }
    public int Assists { get; set; }
    /// <summary>
    /// Opaque bytes in slot 10. This is a separate field from the player row's HistoricBlob and
    /// uses a different slot number.
    /// </summary>
    public IList<byte> HistoricBlob { get; set; } = new List<byte>();

    public static IRpcSerializer<HostedPostGameTeamDto> Serializer { get; } = new HostedPostGameTeamDto__Serializer();

    private sealed class HostedPostGameTeamDto__Serializer : IRpcSerializer<HostedPostGameTeamDto>
    {
        /// <summary>
        /// Eleven slots, 0 through 10, match Finish(11).
        /// </summary>
        public RpcBuffer Serialize(HostedPostGameTeamDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(11); }
        public void WriteFields(FlatBufferWriter writer, HostedPostGameTeamDto value)
        {
            writer.WriteLong(0, value.TeamId);
            writer.WriteInt(1, value.TeamSide);
            writer.WriteInt(2, value.Towers);
            writer.WriteInt(3, value.TurretPlates);
            writer.WriteInt(4, value.Grubs);
            writer.WriteInt(5, value.RiftHeralds);
            writer.WriteFloat(6, value.Gold);
            writer.WriteInt(7, value.Kills);
            writer.WriteInt(8, value.Deaths);
            writer.WriteInt(9, value.Assists);
            writer.WriteByteVector(10, value.HistoricBlob);
        }
        public HostedPostGameTeamDto Deserialize(FlatBufferReader reader) => new()
        {
            TeamId = reader.ReadLong(0), TeamSide = reader.ReadInt(1),
            Towers = reader.ReadInt(2), TurretPlates = reader.ReadInt(3),
            Grubs = reader.ReadInt(4), RiftHeralds = reader.ReadInt(5), Gold = reader.ReadFloat(6),
            Kills = reader.ReadInt(7), Deaths = reader.ReadInt(8), Assists = reader.ReadInt(9),
            HistoricBlob = reader.ReadByteVector(10) ?? new List<byte>(),
        };
    }
}

/// <summary>
/// One death event. Position and assisters are opaque byte vectors, while killer and victim are
/// plain strings. GameTime is a float in slot 1.
/// </summary>
public class HostedPlayerDeathDto : IRpcSerializable<HostedPlayerDeathDto>
{
    public IList<byte> PositionBlob { get; set; } = new List<byte>();
    public float GameTime { get; set; }
    public string KillerId { get; set; } = "";
    public string VictimId { get; set; } = "";
    public IList<byte> AssisterBlob { get; set; } = new List<byte>();

    public static IRpcSerializer<HostedPlayerDeathDto> Serializer { get; } = new HostedPlayerDeathDto__Serializer();

    private sealed class HostedPlayerDeathDto__Serializer : IRpcSerializer<HostedPlayerDeathDto>
    {
        /// <summary>
        /// Slots 0 through 4 are written, matching Finish(5).
        /// </summary>
        public RpcBuffer Serialize(HostedPlayerDeathDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(5); }
        public void WriteFields(FlatBufferWriter writer, HostedPlayerDeathDto value)
        {
            writer.WriteByteVector(0, value.PositionBlob);
            writer.WriteFloat(1, value.GameTime);
            writer.WriteString(2, value.KillerId);
            writer.WriteString(3, value.VictimId);
            writer.WriteByteVector(4, value.AssisterBlob);
        }
        public HostedPlayerDeathDto Deserialize(FlatBufferReader reader) => new()
        {
            PositionBlob = reader.ReadByteVector(0) ?? new List<byte>(),
            GameTime = reader.ReadFloat(1), KillerId = reader.ReadString(2), VictimId = reader.ReadString(3),
            AssisterBlob = reader.ReadByteVector(4) ?? new List<byte>(),
        };
    }
}

/// <summary>
/// One pick or ban entry together with the player's game result and K/D/A. EventType is the only
/// enum-typed field in these row types.
/// </summary>
public class HostedPickInGameDto : IRpcSerializable<HostedPickInGameDto>
{
    public string Puuid { get; set; } = "";
    public HostedPickBanAction EventType { get; set; }
    public string HeroIdentifier { get; set; } = "";
    public long HeroId { get; set; }
    public bool GameWon { get; set; }
    public int LaneIndex { get; set; }
    public int Kills { get; set; }
    public int Deaths { get; set; }
    public int Assists { get; set; }

    public static IRpcSerializer<HostedPickInGameDto> Serializer { get; } = new HostedPickInGameDto__Serializer();

    private sealed class HostedPickInGameDto__Serializer : IRpcSerializer<HostedPickInGameDto>
    {
        public RpcBuffer Serialize(HostedPickInGameDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(9); }
        public void WriteFields(FlatBufferWriter writer, HostedPickInGameDto value)
        {
            writer.WriteString(0, value.Puuid);
            // The enum is stored as its int value. Deserialize casts the int back without
            // validation, so a number with no named member comes back as that raw enum value
            // rather than causing an error.
            writer.WriteInt(1, (int)value.EventType);
            writer.WriteString(2, value.HeroIdentifier);
            writer.WriteLong(3, value.HeroId);
            writer.WriteBool(4, value.GameWon);
            writer.WriteInt(5, value.LaneIndex);
            writer.WriteInt(6, value.Kills);
            writer.WriteInt(7, value.Deaths);
            writer.WriteInt(8, value.Assists);
        }
        public HostedPickInGameDto Deserialize(FlatBufferReader reader) => new()
        {
            Puuid = reader.ReadString(0), EventType = (HostedPickBanAction)reader.ReadInt(1),
            HeroIdentifier = reader.ReadString(2), HeroId = reader.ReadLong(3),
            GameWon = reader.ReadBool(4), LaneIndex = reader.ReadInt(5),
            Kills = reader.ReadInt(6), Deaths = reader.ReadInt(7), Assists = reader.ReadInt(8),
        };
    }
}

/// <summary>
/// Full post-game record carrying PostGameId, Revision and IsDeleted in place of the IdempotencyKey
/// and LeaseEpoch of the store request. Its slots 2 through 7 match HostedStorePostGameDto in type
/// and content.
/// </summary>
public class HostedPostGameDto : IRpcSerializable<HostedPostGameDto>
{
    public long PostGameId { get; set; }
    public string WorkspaceId { get; set; } = "";
    public long GameId { get; set; }
    public HostedPostGameDataType DataType { get; set; }
    public IList<HostedPostGamePlayerDto> Players { get; set; } = new List<HostedPostGamePlayerDto>();
    public IList<HostedPostGameTeamDto> Teams { get; set; } = new List<HostedPostGameTeamDto>();
    public IList<HostedPlayerDeathDto> Deaths { get; set; } = new List<HostedPlayerDeathDto>();
    public IList<HostedPickInGameDto> Picks { get; set; } = new List<HostedPickInGameDto>();
    public long Revision { get; set; }
    public bool IsDeleted { get; set; }

    public static IRpcSerializer<HostedPostGameDto> Serializer { get; } = new HostedPostGameDto__Serializer();

    private sealed class HostedPostGameDto__Serializer : IRpcSerializer<HostedPostGameDto>
    {
        public RpcBuffer Serialize(HostedPostGameDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(10); }
        public void WriteFields(FlatBufferWriter writer, HostedPostGameDto value)
        {
            // WorkspaceId takes slot 0 even though PostGameId is declared first. The slot indices,
            // not the declaration order, are what the reader must match.
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteLong(1, value.PostGameId);
            writer.WriteLong(2, value.GameId);
            writer.WriteInt(3, (int)value.DataType);
            // Each child list is written as a vector of tables by calling the child's own
            // WriteFields. The static lambdas capture nothing, so no per-call closure is
            // allocated.
            writer.WriteTableVector(4, value.Players, static (w, v) => HostedPostGamePlayerDto.Serializer.WriteFields(w, v));
            writer.WriteTableVector(5, value.Teams, static (w, v) => HostedPostGameTeamDto.Serializer.WriteFields(w, v));
            writer.WriteTableVector(6, value.Deaths, static (w, v) => HostedPlayerDeathDto.Serializer.WriteFields(w, v));
            writer.WriteTableVector(7, value.Picks, static (w, v) => HostedPickInGameDto.Serializer.WriteFields(w, v));
            writer.WriteLong(8, value.Revision);
            writer.WriteBool(9, value.IsDeleted);
        }
        /// <summary>
        /// Each child vector is read element by element through the child serializer's Deserialize.
        /// A null from ReadTableVector becomes an empty list, so Players, Teams, Deaths and Picks
        /// are never null after deserialization.
        /// </summary>
        public HostedPostGameDto Deserialize(FlatBufferReader reader) => new()
        {
            WorkspaceId = reader.ReadString(0), PostGameId = reader.ReadLong(1), GameId = reader.ReadLong(2),
            DataType = (HostedPostGameDataType)reader.ReadInt(3),
            Players = reader.ReadTableVector(4, static r => HostedPostGamePlayerDto.Serializer.Deserialize(r)) ?? new List<HostedPostGamePlayerDto>(),
            Teams = reader.ReadTableVector(5, static r => HostedPostGameTeamDto.Serializer.Deserialize(r)) ?? new List<HostedPostGameTeamDto>(),
            Deaths = reader.ReadTableVector(6, static r => HostedPlayerDeathDto.Serializer.Deserialize(r)) ?? new List<HostedPlayerDeathDto>(),
            Picks = reader.ReadTableVector(7, static r => HostedPickInGameDto.Serializer.Deserialize(r)) ?? new List<HostedPickInGameDto>(),
            Revision = reader.ReadLong(8), IsDeleted = reader.ReadBool(9),
        };
    }
}

/// <summary>
/// Request that uploads one game's batch under the tenant and dedupe fields. It uses the same four
/// child row types as HostedPostGameDto.
/// </summary>
public class HostedStorePostGameDto : IRpcSerializable<HostedStorePostGameDto>
{
    public string WorkspaceId { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    public long GameId { get; set; }
    public HostedPostGameDataType DataType { get; set; }
    public IList<HostedPostGamePlayerDto> Players { get; set; } = new List<HostedPostGamePlayerDto>();
    public IList<HostedPostGameTeamDto> Teams { get; set; } = new List<HostedPostGameTeamDto>();
    public IList<HostedPlayerDeathDto> Deaths { get; set; } = new List<HostedPlayerDeathDto>();
    public IList<HostedPickInGameDto> Picks { get; set; } = new List<HostedPickInGameDto>();
    public long LeaseEpoch { get; set; }

    public static IRpcSerializer<HostedStorePostGameDto> Serializer { get; } = new HostedStorePostGameDto__Serializer();

    private sealed class HostedStorePostGameDto__Serializer : IRpcSerializer<HostedStorePostGameDto>
    {
        /// <summary>
        /// Slots 0 through 8 are written, so Finish receives 9. That is one fewer than
        /// HostedPostGameDto, which also writes Revision and IsDeleted.
        /// </summary>
        public RpcBuffer Serialize(HostedStorePostGameDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(9); }
        public void WriteFields(FlatBufferWriter writer, HostedStorePostGameDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteString(1, value.IdempotencyKey);
            writer.WriteLong(2, value.GameId);
            writer.WriteInt(3, (int)value.DataType);
            // These four vectors use the same child serializers at the same slots 4 through 7 as
            // HostedPostGameDto. Any change to a child row type changes the wire format of both
            // batch types.
            writer.WriteTableVector(4, value.Players, static (w, v) => HostedPostGamePlayerDto.Serializer.WriteFields(w, v));
            writer.WriteTableVector(5, value.Teams, static (w, v) => HostedPostGameTeamDto.Serializer.WriteFields(w, v));
            writer.WriteTableVector(6, value.Deaths, static (w, v) => HostedPlayerDeathDto.Serializer.WriteFields(w, v));
            writer.WriteTableVector(7, value.Picks, static (w, v) => HostedPickInGameDto.Serializer.WriteFields(w, v));
            // Slot 8 holds LeaseEpoch here, where HostedPostGameDto keeps Revision. The two types
            // share no slot meaning beyond slot 7.
            writer.WriteLong(8, value.LeaseEpoch);
        }
        public HostedStorePostGameDto Deserialize(FlatBufferReader reader) => new()
        {
            WorkspaceId = reader.ReadString(0), IdempotencyKey = reader.ReadString(1),
            GameId = reader.ReadLong(2), DataType = (HostedPostGameDataType)reader.ReadInt(3),
            Players = reader.ReadTableVector(4, static r => HostedPostGamePlayerDto.Serializer.Deserialize(r)) ?? new List<HostedPostGamePlayerDto>(),
            Teams = reader.ReadTableVector(5, static r => HostedPostGameTeamDto.Serializer.Deserialize(r)) ?? new List<HostedPostGameTeamDto>(),
            Deaths = reader.ReadTableVector(6, static r => HostedPlayerDeathDto.Serializer.Deserialize(r)) ?? new List<HostedPlayerDeathDto>(),
            Picks = reader.ReadTableVector(7, static r => HostedPickInGameDto.Serializer.Deserialize(r)) ?? new List<HostedPickInGameDto>(),
            LeaseEpoch = reader.ReadLong(8),
        };
    }
}

/// <summary>
/// Identifies a game only by GameId under the tenant, dedupe and LeaseEpoch fields. It carries no
/// row data.
/// </summary>
public class HostedClearPostGameDto : IRpcSerializable<HostedClearPostGameDto>
{
    public string WorkspaceId { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    public long GameId { get; set; }
    public long LeaseEpoch { get; set; }

    public static IRpcSerializer<HostedClearPostGameDto> Serializer { get; } = new HostedClearPostGameDto__Serializer();

    private sealed class HostedClearPostGameDto__Serializer : IRpcSerializer<HostedClearPostGameDto>
    {
        /// <summary>
        /// Four slots, 0 through 3, match Finish(4).
        /// </summary>
        public RpcBuffer Serialize(HostedClearPostGameDto value) { var w = new FlatBufferWriter(); WriteFields(w, value); return w.Finish(4); }
        public void WriteFields(FlatBufferWriter writer, HostedClearPostGameDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteString(1, value.IdempotencyKey);
            writer.WriteLong(2, value.GameId);
            writer.WriteLong(3, value.LeaseEpoch);
        }
        /// <summary>
        /// The two longs are read from slots 2 and 3, matching the order in which WriteFields wrote
        /// them.
        /// </summary>
        public HostedClearPostGameDto Deserialize(FlatBufferReader reader) => new()
        {
            WorkspaceId = reader.ReadString(0), IdempotencyKey = reader.ReadString(1),
            GameId = reader.ReadLong(2), LeaseEpoch = reader.ReadLong(3),
        };
    }
}
