/*
 * Defines the wire contracts for hosted season, team, season-score and post-game state: read-model
 * records, the command and argument records that change them, list wrappers, and a mutation
 * result. Each class exposes a static Serializer. Its private DtoSerializer writes every property
 * into a numbered slot with FlatBufferWriter and reads the same slot numbers back with
 * FlatBufferReader. List wrappers nest their element tables by calling the element type's
 * Serializer.WriteFields and Deserialize inside a table vector, so each element layout is defined
 * in one place. Command records carry an IdempotencyKey, and most also carry an ExpectedRevision
 * that defaults to -1.
 */
using System.Buffers.Binary;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>
/// Wraps a vector of HostedPostGameDto tables in slot 0, and the element type's own serializer lays
/// out each entry.
/// </summary>
public class HostedPostGameListDto : IRpcSerializable<HostedPostGameListDto>
{
    /// <summary>
    /// One shared serializer instance per type; DtoSerializer holds no fields, so the same instance
    /// serves every Serialize and Deserialize call.
    /// </summary>
    public static IRpcSerializer<HostedPostGameListDto> Serializer { get; } = new DtoSerializer();

    public IList<HostedPostGameDto> PostGames { get; set; } = [];

    private sealed class DtoSerializer : IRpcSerializer<HostedPostGameListDto>
    {
        public RpcBuffer Serialize(HostedPostGameListDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Finish receives 1, the number of slots written (only slot 0); every class here keeps
            // this argument equal to its highest slot index plus one, so adding a field means
            // raising it.
            return writer.Finish(1);
        }

        /// <summary>
        /// Public so an enclosing table can embed this one: WriteFields fills the writer's current
        /// table without finishing it, while Serialize creates a fresh writer, calls this, then
        /// finishes.
        /// </summary>
        public void WriteFields(FlatBufferWriter writer, HostedPostGameListDto value)
        {
            writer.WriteTableVector(0, value.PostGames, (w, v) => HostedPostGameDto.Serializer.WriteFields(w, v));
        }

        /// <summary>
        /// A null result from ReadTableVector becomes an empty list, so PostGames is never null
        /// after reading, matching the property's initial value.
        /// </summary>
        public HostedPostGameListDto Deserialize(FlatBufferReader reader) => new()
        {
            PostGames = reader.ReadTableVector(0, r => HostedPostGameDto.Serializer.Deserialize(r)) ?? [],
        };
    }
}

/// <summary>
/// Read-model record of one team's wins and losses in one season of a workspace, plus a Revision.
/// Its slot layout differs from HostedTeamSeasonScoreCommandDto, where slot 1 holds IdempotencyKey,
/// so a buffer of one type cannot be read as the other.
/// </summary>
public class HostedTeamSeasonScoreDto : IRpcSerializable<HostedTeamSeasonScoreDto>
{
    public static IRpcSerializer<HostedTeamSeasonScoreDto> Serializer { get; } = new DtoSerializer();

    public string WorkspaceId { get; set; } = "";
    public long SeasonId { get; set; }
    public long TeamId { get; set; }
    public long Wins { get; set; }
    public long Losses { get; set; }
    public long Revision { get; set; }

    private sealed class DtoSerializer : IRpcSerializer<HostedTeamSeasonScoreDto>
    {
        public RpcBuffer Serialize(HostedTeamSeasonScoreDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 6 matches the six slots, 0 through 5, written below.
            return writer.Finish(6);
        }

        public void WriteFields(FlatBufferWriter writer, HostedTeamSeasonScoreDto value)
        {
            // Slot numbers are each field's identity on the wire, and Deserialize reads the same
            // indices. Renumbering one side without the other swaps values; for example, reading
            // Wins from slot 4 would pick up Losses.
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteLong(1, value.SeasonId);
            writer.WriteLong(2, value.TeamId);
            writer.WriteLong(3, value.Wins);
            writer.WriteLong(4, value.Losses);
            writer.WriteLong(5, value.Revision);
        }

        public HostedTeamSeasonScoreDto Deserialize(FlatBufferReader reader) => new()
        {
            WorkspaceId = reader.ReadString(0),
            SeasonId = reader.ReadLong(1),
            TeamId = reader.ReadLong(2),
            Wins = reader.ReadLong(3),
            Losses = reader.ReadLong(4),
            Revision = reader.ReadLong(5),
        };
    }
}

/// <summary>
/// Request that sets a team's wins and losses for a season. It has no Revision slot of its own,
/// unlike the read model, and instead sends ExpectedRevision alongside an IdempotencyKey.
/// </summary>
public class HostedTeamSeasonScoreCommandDto : IRpcSerializable<HostedTeamSeasonScoreCommandDto>
{
    public static IRpcSerializer<HostedTeamSeasonScoreCommandDto> Serializer { get; } = new DtoSerializer();

    public string WorkspaceId { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    public long ExpectedRevision { get; set; } = -1;
    public long SeasonId { get; set; }
    public long TeamId { get; set; }
    public long Wins { get; set; }
    public long Losses { get; set; }

    private sealed class DtoSerializer : IRpcSerializer<HostedTeamSeasonScoreCommandDto>
    {
        public RpcBuffer Serialize(HostedTeamSeasonScoreCommandDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Seven slots: WorkspaceId, IdempotencyKey, ExpectedRevision, SeasonId, TeamId, Wins
            // and Losses at indices 0 to 6.
            return writer.Finish(7);
        }

        public void WriteFields(FlatBufferWriter writer, HostedTeamSeasonScoreCommandDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteString(1, value.IdempotencyKey);
            // ExpectedRevision is written like any other long, so the -1 default goes out
            // unchanged when the caller leaves it unset.
            writer.WriteLong(2, value.ExpectedRevision);
            writer.WriteLong(3, value.SeasonId);
            writer.WriteLong(4, value.TeamId);
            writer.WriteLong(5, value.Wins);
            writer.WriteLong(6, value.Losses);
        }

        /// <summary>
        /// The object initializer assigns every property from its slot, so the -1 ExpectedRevision
        /// default and the empty-string defaults are replaced by whatever the reader returns.
        /// </summary>
        public HostedTeamSeasonScoreCommandDto Deserialize(FlatBufferReader reader) => new()
        {
            WorkspaceId = reader.ReadString(0),
            IdempotencyKey = reader.ReadString(1),
            ExpectedRevision = reader.ReadLong(2),
            SeasonId = reader.ReadLong(3),
            TeamId = reader.ReadLong(4),
            Wins = reader.ReadLong(5),
            Losses = reader.ReadLong(6),
        };
    }
}

/// <summary>
/// List wrapper for score read models, nested through
/// HostedTeamSeasonScoreDto.Serializer.WriteFields in slot 0, the same way the post-game list nests
/// its entries.
/// </summary>
public class HostedTeamSeasonScoreListDto : IRpcSerializable<HostedTeamSeasonScoreListDto>
{
    public static IRpcSerializer<HostedTeamSeasonScoreListDto> Serializer { get; } = new DtoSerializer();

    public IList<HostedTeamSeasonScoreDto> Scores { get; set; } = [];

    private sealed class DtoSerializer : IRpcSerializer<HostedTeamSeasonScoreListDto>
    {
        public RpcBuffer Serialize(HostedTeamSeasonScoreListDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, HostedTeamSeasonScoreListDto value)
        {
            writer.WriteTableVector(0, value.Scores, (w, v) => HostedTeamSeasonScoreDto.Serializer.WriteFields(w, v));
        }

        /// <summary>
        /// A null vector from the reader is replaced with an empty list.
        /// </summary>
        public HostedTeamSeasonScoreListDto Deserialize(FlatBufferReader reader) => new()
        {
            Scores = reader.ReadTableVector(0, r => HostedTeamSeasonScoreDto.Serializer.Deserialize(r)) ?? [],
        };
    }
}

/// <summary>
/// Read-model record for a season: workspace and id, name, active flag, start and end as tick
/// counts, icon asset id, member team ids, a revision and a deletion flag.
/// </summary>
public class HostedSeasonDto : IRpcSerializable<HostedSeasonDto>
{
    public static IRpcSerializer<HostedSeasonDto> Serializer { get; } = new DtoSerializer();

    public string WorkspaceId { get; set; } = "";
    public long SeasonId { get; set; }
    public string Name { get; set; } = "";
    public bool IsActive { get; set; }
    /// <summary>
    /// Start and end travel as raw long tick counts; nothing here converts them, so sender and
    /// receiver have to agree on what a tick count means.
    /// </summary>
    public long StartDateTicks { get; set; }
    public long EndDateTicks { get; set; }
    public string IconAssetId { get; set; } = "";
    public IList<long> TeamIds { get; set; } = [];
    public long Revision { get; set; }
    public bool IsDeleted { get; set; }

    private sealed class DtoSerializer : IRpcSerializer<HostedSeasonDto>
    {
        public RpcBuffer Serialize(HostedSeasonDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Ten slots, 0 through 9; TeamIds occupies slot 7 and Revision slot 8.
            return writer.Finish(10);
        }

        public void WriteFields(FlatBufferWriter writer, HostedSeasonDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteLong(1, value.SeasonId);
            writer.WriteString(2, value.Name);
            writer.WriteBool(3, value.IsActive);
            writer.WriteLong(4, value.StartDateTicks);
            writer.WriteLong(5, value.EndDateTicks);
            writer.WriteString(6, value.IconAssetId);
            // TeamIds goes out as a scalar vector with 8-byte elements, each encoded by
            // WriteInt64LittleEndian into its span. Three ids therefore take 24 bytes of element
            // data in the same byte order on any host.
            writer.WriteScalarVector(7, value.TeamIds, 8, (s, v) => BinaryPrimitives.WriteInt64LittleEndian(s, v));
            writer.WriteLong(8, value.Revision);
            writer.WriteBool(9, value.IsDeleted);
        }

        /// <summary>
        /// Deserialize passes ReadScalarVector the same element size of 8 and little-endian
        /// decoding as the writer. A null vector becomes an empty list, so TeamIds is never null
        /// after reading.
        /// </summary>
        public HostedSeasonDto Deserialize(FlatBufferReader reader) => new()
        {
            WorkspaceId = reader.ReadString(0),
            SeasonId = reader.ReadLong(1),
            Name = reader.ReadString(2),
            IsActive = reader.ReadBool(3),
            StartDateTicks = reader.ReadLong(4),
            EndDateTicks = reader.ReadLong(5),
            IconAssetId = reader.ReadString(6),
            TeamIds = reader.ReadScalarVector(7, 8, s => BinaryPrimitives.ReadInt64LittleEndian(s)) ?? [],
            Revision = reader.ReadLong(8),
            IsDeleted = reader.ReadBool(9),
        };
    }
}

/// <summary>
/// Request carrying a season's editable fields, but without IsActive, Revision or IsDeleted. Its
/// slots also shift: Name sits at 4 here and at 2 in HostedSeasonDto, so the two buffers are not
/// interchangeable.
/// </summary>
public class HostedSeasonCommandDto : IRpcSerializable<HostedSeasonCommandDto>
{
    public static IRpcSerializer<HostedSeasonCommandDto> Serializer { get; } = new DtoSerializer();

    public string WorkspaceId { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    public long ExpectedRevision { get; set; } = -1;
    public long SeasonId { get; set; }
    public string Name { get; set; } = "";
    public long StartDateTicks { get; set; }
    public long EndDateTicks { get; set; }
    public string IconAssetId { get; set; } = "";
    public IList<long> TeamIds { get; set; } = [];

    private sealed class DtoSerializer : IRpcSerializer<HostedSeasonCommandDto>
    {
        public RpcBuffer Serialize(HostedSeasonCommandDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Nine slots, 0 through 8, with TeamIds last at slot 8.
            return writer.Finish(9);
        }

        public void WriteFields(FlatBufferWriter writer, HostedSeasonCommandDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteString(1, value.IdempotencyKey);
            writer.WriteLong(2, value.ExpectedRevision);
            writer.WriteLong(3, value.SeasonId);
            writer.WriteString(4, value.Name);
            writer.WriteLong(5, value.StartDateTicks);
            writer.WriteLong(6, value.EndDateTicks);
            writer.WriteString(7, value.IconAssetId);
            // Uses the same 8-byte little-endian element encoding as HostedSeasonDto.TeamIds,
            // though here the vector sits at slot 8, not 7.
            writer.WriteScalarVector(8, value.TeamIds, 8, (s, v) => BinaryPrimitives.WriteInt64LittleEndian(s, v));
        }

        public HostedSeasonCommandDto Deserialize(FlatBufferReader reader) => new()
        {
            WorkspaceId = reader.ReadString(0),
            IdempotencyKey = reader.ReadString(1),
            ExpectedRevision = reader.ReadLong(2),
            SeasonId = reader.ReadLong(3),
            Name = reader.ReadString(4),
            StartDateTicks = reader.ReadLong(5),
            EndDateTicks = reader.ReadLong(6),
            IconAssetId = reader.ReadString(7),
            TeamIds = reader.ReadScalarVector(8, 8, s => BinaryPrimitives.ReadInt64LittleEndian(s)) ?? [],
        };
    }
}

/// <summary>
/// Identifies one season by WorkspaceId and SeasonId, with an IdempotencyKey and ExpectedRevision.
/// Its four-slot layout matches HostedTeamDeleteArgsDto except that slot 3 holds a SeasonId instead
/// of a TeamId.
/// </summary>
public class HostedSeasonDeleteArgsDto : IRpcSerializable<HostedSeasonDeleteArgsDto>
{
    public static IRpcSerializer<HostedSeasonDeleteArgsDto> Serializer { get; } = new DtoSerializer();

    public string WorkspaceId { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    public long ExpectedRevision { get; set; } = -1;
    public long SeasonId { get; set; }

    private sealed class DtoSerializer : IRpcSerializer<HostedSeasonDeleteArgsDto>
    {
        public RpcBuffer Serialize(HostedSeasonDeleteArgsDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Four slots, 0 through 3.
            return writer.Finish(4);
        }

        public void WriteFields(FlatBufferWriter writer, HostedSeasonDeleteArgsDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteString(1, value.IdempotencyKey);
            writer.WriteLong(2, value.ExpectedRevision);
            writer.WriteLong(3, value.SeasonId);
        }

        public HostedSeasonDeleteArgsDto Deserialize(FlatBufferReader reader) => new()
        {
            WorkspaceId = reader.ReadString(0),
            IdempotencyKey = reader.ReadString(1),
            ExpectedRevision = reader.ReadLong(2),
            SeasonId = reader.ReadLong(3),
        };
    }
}

/// <summary>
/// Unlike the other season requests, this carries no ExpectedRevision, so only WorkspaceId,
/// IdempotencyKey and SeasonId go on the wire, in slots 0 to 2.
/// </summary>
public class HostedSeasonActivateDto : IRpcSerializable<HostedSeasonActivateDto>
{
    public static IRpcSerializer<HostedSeasonActivateDto> Serializer { get; } = new DtoSerializer();

    public string WorkspaceId { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    public long SeasonId { get; set; }

    private sealed class DtoSerializer : IRpcSerializer<HostedSeasonActivateDto>
    {
        public RpcBuffer Serialize(HostedSeasonActivateDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(3);
        }

        public void WriteFields(FlatBufferWriter writer, HostedSeasonActivateDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteString(1, value.IdempotencyKey);
            writer.WriteLong(2, value.SeasonId);
        }

        public HostedSeasonActivateDto Deserialize(FlatBufferReader reader) => new()
        {
            WorkspaceId = reader.ReadString(0),
            IdempotencyKey = reader.ReadString(1),
            SeasonId = reader.ReadLong(2),
        };
    }
}

/// <summary>
/// List wrapper for HostedSeasonDto entries; each entry is written through the element serializer,
/// including its TeamIds vector.
/// </summary>
public class HostedSeasonListDto : IRpcSerializable<HostedSeasonListDto>
{
    public static IRpcSerializer<HostedSeasonListDto> Serializer { get; } = new DtoSerializer();

    public IList<HostedSeasonDto> Seasons { get; set; } = [];

    private sealed class DtoSerializer : IRpcSerializer<HostedSeasonListDto>
    {
        public RpcBuffer Serialize(HostedSeasonListDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, HostedSeasonListDto value)
        {
            writer.WriteTableVector(0, value.Seasons, (w, v) => HostedSeasonDto.Serializer.WriteFields(w, v));
        }

        /// <summary>
        /// An empty list replaces a null vector, so Seasons is never null after reading.
        /// </summary>
        public HostedSeasonListDto Deserialize(FlatBufferReader reader) => new()
        {
            Seasons = reader.ReadTableVector(0, r => HostedSeasonDto.Serializer.Deserialize(r)) ?? [],
        };
    }
}

/// <summary>
/// Read-model record for a team: workspace and id, name, tag, description, icon asset id, an active
/// flag, four colors as 32-bit ints, a revision and a deletion flag.
/// </summary>
public class HostedTeamDto : IRpcSerializable<HostedTeamDto>
{
    public static IRpcSerializer<HostedTeamDto> Serializer { get; } = new DtoSerializer();

    public string WorkspaceId { get; set; } = "";
    public long TeamId { get; set; }
    public string Name { get; set; } = "";
    public string Tag { get; set; } = "";
    public string Description { get; set; } = "";
    public string IconAssetId { get; set; } = "";
    /// <summary>
    /// IsActive starts as true on a new instance, but Deserialize always assigns the value read
    /// from slot 6.
    /// </summary>
    public bool IsActive { get; set; } = true;
    /// <summary>
    /// Each color is a plain int written with WriteInt; no channel packing or range check happens
    /// here.
    /// </summary>
    public int PrimaryColor { get; set; }
    public int SecondaryColor { get; set; }
    public int TertiaryColor { get; set; }
    public int BackgroundColor { get; set; }
    public long Revision { get; set; }
    public bool IsDeleted { get; set; }

    private sealed class DtoSerializer : IRpcSerializer<HostedTeamDto>
    {
        public RpcBuffer Serialize(HostedTeamDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Thirteen slots, 0 through 12, ending with IsDeleted.
            return writer.Finish(13);
        }

        public void WriteFields(FlatBufferWriter writer, HostedTeamDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteLong(1, value.TeamId);
            writer.WriteString(2, value.Name);
            writer.WriteString(3, value.Tag);
            writer.WriteString(4, value.Description);
            writer.WriteString(5, value.IconAssetId);
            writer.WriteBool(6, value.IsActive);
            writer.WriteInt(7, value.PrimaryColor);
            writer.WriteInt(8, value.SecondaryColor);
            writer.WriteInt(9, value.TertiaryColor);
            writer.WriteInt(10, value.BackgroundColor);
            writer.WriteLong(11, value.Revision);
            writer.WriteBool(12, value.IsDeleted);
        }

        public HostedTeamDto Deserialize(FlatBufferReader reader) => new()
        {
            WorkspaceId = reader.ReadString(0),
            TeamId = reader.ReadLong(1),
            Name = reader.ReadString(2),
            Tag = reader.ReadString(3),
            Description = reader.ReadString(4),
            IconAssetId = reader.ReadString(5),
            IsActive = reader.ReadBool(6),
            PrimaryColor = reader.ReadInt(7),
            SecondaryColor = reader.ReadInt(8),
            TertiaryColor = reader.ReadInt(9),
            BackgroundColor = reader.ReadInt(10),
            Revision = reader.ReadLong(11),
            IsDeleted = reader.ReadBool(12),
        };
    }
}

/// <summary>
/// Team request that mirrors HostedTeamDto's editable fields. After WorkspaceId every field moves
/// two slots later to make room for IdempotencyKey and ExpectedRevision, and Revision and IsDeleted
/// are dropped.
/// </summary>
public class HostedTeamCommandDto : IRpcSerializable<HostedTeamCommandDto>
{
    public static IRpcSerializer<HostedTeamCommandDto> Serializer { get; } = new DtoSerializer();

    public string WorkspaceId { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    public long ExpectedRevision { get; set; } = -1;
    public long TeamId { get; set; }
    public string Name { get; set; } = "";
    public string Tag { get; set; } = "";
    public string Description { get; set; } = "";
    public string IconAssetId { get; set; } = "";
    public bool IsActive { get; set; } = true;
    public int PrimaryColor { get; set; }
    public int SecondaryColor { get; set; }
    public int TertiaryColor { get; set; }
    public int BackgroundColor { get; set; }

    private sealed class DtoSerializer : IRpcSerializer<HostedTeamCommandDto>
    {
        public RpcBuffer Serialize(HostedTeamCommandDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Also thirteen slots, like HostedTeamDto, but each index holds different content; for
            // example, slot 2 is Name there and ExpectedRevision here.
            return writer.Finish(13);
        }

        public void WriteFields(FlatBufferWriter writer, HostedTeamCommandDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteString(1, value.IdempotencyKey);
            writer.WriteLong(2, value.ExpectedRevision);
            writer.WriteLong(3, value.TeamId);
            writer.WriteString(4, value.Name);
            writer.WriteString(5, value.Tag);
            writer.WriteString(6, value.Description);
            writer.WriteString(7, value.IconAssetId);
            writer.WriteBool(8, value.IsActive);
            writer.WriteInt(9, value.PrimaryColor);
            writer.WriteInt(10, value.SecondaryColor);
            writer.WriteInt(11, value.TertiaryColor);
            writer.WriteInt(12, value.BackgroundColor);
        }

        public HostedTeamCommandDto Deserialize(FlatBufferReader reader) => new()
        {
            WorkspaceId = reader.ReadString(0),
            IdempotencyKey = reader.ReadString(1),
            ExpectedRevision = reader.ReadLong(2),
            TeamId = reader.ReadLong(3),
            Name = reader.ReadString(4),
            Tag = reader.ReadString(5),
            Description = reader.ReadString(6),
            IconAssetId = reader.ReadString(7),
            IsActive = reader.ReadBool(8),
            PrimaryColor = reader.ReadInt(9),
            SecondaryColor = reader.ReadInt(10),
            TertiaryColor = reader.ReadInt(11),
            BackgroundColor = reader.ReadInt(12),
        };
    }
}

/// <summary>
/// Four-slot team arguments: workspace, IdempotencyKey, ExpectedRevision (default -1, as in the
/// other requests) and TeamId.
/// </summary>
public class HostedTeamDeleteArgsDto : IRpcSerializable<HostedTeamDeleteArgsDto>
{
    public static IRpcSerializer<HostedTeamDeleteArgsDto> Serializer { get; } = new DtoSerializer();

    public string WorkspaceId { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    public long ExpectedRevision { get; set; } = -1;
    public long TeamId { get; set; }

    private sealed class DtoSerializer : IRpcSerializer<HostedTeamDeleteArgsDto>
    {
        public RpcBuffer Serialize(HostedTeamDeleteArgsDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(4);
        }

        public void WriteFields(FlatBufferWriter writer, HostedTeamDeleteArgsDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteString(1, value.IdempotencyKey);
            writer.WriteLong(2, value.ExpectedRevision);
            writer.WriteLong(3, value.TeamId);
        }

        public HostedTeamDeleteArgsDto Deserialize(FlatBufferReader reader) => new()
        {
            WorkspaceId = reader.ReadString(0),
            IdempotencyKey = reader.ReadString(1),
            ExpectedRevision = reader.ReadLong(2),
            TeamId = reader.ReadLong(3),
        };
    }
}

/// <summary>
/// List wrapper for HostedTeamDto entries in slot 0; a null vector reads back as an empty list.
/// </summary>
public class HostedTeamListDto : IRpcSerializable<HostedTeamListDto>
{
    public static IRpcSerializer<HostedTeamListDto> Serializer { get; } = new DtoSerializer();

    public IList<HostedTeamDto> Teams { get; set; } = [];

    private sealed class DtoSerializer : IRpcSerializer<HostedTeamListDto>
    {
        public RpcBuffer Serialize(HostedTeamListDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, HostedTeamListDto value)
        {
            writer.WriteTableVector(0, value.Teams, (w, v) => HostedTeamDto.Serializer.WriteFields(w, v));
        }

        public HostedTeamListDto Deserialize(FlatBufferReader reader) => new()
        {
            Teams = reader.ReadTableVector(0, r => HostedTeamDto.Serializer.Deserialize(r)) ?? [],
        };
    }
}

/// <summary>
/// Result record for a mutation: a success flag, a workspace sequence number, the affected entity
/// id and its revision, and ConflictCode and Message strings that start empty.
/// </summary>
public class HostedMutationResultDto : IRpcSerializable<HostedMutationResultDto>
{
    public static IRpcSerializer<HostedMutationResultDto> Serializer { get; } = new DtoSerializer();

    public bool Success { get; set; }
    public long WorkspaceSeq { get; set; }
    public long EntityId { get; set; }
    public long EntityRevision { get; set; }
    public string ConflictCode { get; set; } = "";
    public string Message { get; set; } = "";

    private sealed class DtoSerializer : IRpcSerializer<HostedMutationResultDto>
    {
        public RpcBuffer Serialize(HostedMutationResultDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Six slots, with Success first at slot 0 and the two strings last at 4 and 5.
            return writer.Finish(6);
        }

        public void WriteFields(FlatBufferWriter writer, HostedMutationResultDto value)
        {
            writer.WriteBool(0, value.Success);
            writer.WriteLong(1, value.WorkspaceSeq);
            writer.WriteLong(2, value.EntityId);
            writer.WriteLong(3, value.EntityRevision);
            writer.WriteString(4, value.ConflictCode);
            writer.WriteString(5, value.Message);
        }

        public HostedMutationResultDto Deserialize(FlatBufferReader reader) => new()
        {
            Success = reader.ReadBool(0),
            WorkspaceSeq = reader.ReadLong(1),
            EntityId = reader.ReadLong(2),
            EntityRevision = reader.ReadLong(3),
            ConflictCode = reader.ReadString(4),
            Message = reader.ReadString(5),
        };
    }
}
