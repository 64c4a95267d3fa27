/*
 * Defines three RPC message tables for a companion's status and its slower-changing state, each
 * paired with a private serializer reached through its static Serializer property. Serialize
 * creates a fresh FlatBufferWriter, fills it through WriteFields and finishes it, while
 * Deserialize rebuilds the DTO from a FlatBufferReader using the same numeric slots.
 * CompanionSlowStateDto embeds a vector of CompanionSeriesSummaryDto by calling that type's
 * WriteFields and Deserialize for each element. The slot numbers in each WriteFields and
 * Deserialize pair must therefore stay in step.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

[RpcTable]
public class CompanionStatusDto : IRpcSerializable<CompanionStatusDto>
{
    public string Version { get; set; } = "";
    public bool ChampionSelectMock { get; set; }
    public bool IngameMock { get; set; }
    public bool PostgameMock { get; set; }
    public bool HotkeysEnabled { get; set; }
    public string PostgameActiveComponent { get; set; } = "";

    public static IRpcSerializer<CompanionStatusDto> Serializer { get; } = new CompanionStatusDtoSerializer();

    private sealed class CompanionStatusDtoSerializer : IRpcSerializer<CompanionStatusDto>
    {
        public RpcBuffer Serialize(CompanionStatusDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The 6 passed to Finish matches the six slots, 0 through 5, that WriteFields fills.
            return writer.Finish(6);
        }

        public void WriteFields(FlatBufferWriter writer, CompanionStatusDto value)
        {
            writer.WriteString(0, value.Version);
            writer.WriteBool(1, value.ChampionSelectMock);
            writer.WriteBool(2, value.IngameMock);
            writer.WriteBool(3, value.PostgameMock);
            // Slots follow wire order, not declaration order: PostgameActiveComponent is slot 4
            // and HotkeysEnabled is slot 5, and Deserialize reads them at the same numbers, so
            // changing one side alone would read a string slot as a bool and the reverse.
            writer.WriteString(4, value.PostgameActiveComponent);
            writer.WriteBool(5, value.HotkeysEnabled);
        }

        public CompanionStatusDto Deserialize(FlatBufferReader reader)
        {
            var dto = new CompanionStatusDto();
            dto.Version = reader.ReadString(0);
            dto.ChampionSelectMock = reader.ReadBool(1);
            dto.IngameMock = reader.ReadBool(2);
            dto.PostgameMock = reader.ReadBool(3);
            dto.PostgameActiveComponent = reader.ReadString(4);
            dto.HotkeysEnabled = reader.ReadBool(5);
            return dto;
        }
    }
}

[RpcTable]
public class CompanionSlowStateDto : IRpcSerializable<CompanionSlowStateDto>
{
    /// <summary>
    /// Null stands for no current series; in that case slot 0 is left unwritten rather than stored
    /// as 0.
    /// </summary>
    public uint? CurrentSeriesId { get; set; }
    public IList<CompanionSeriesSummaryDto> Series { get; set; } = new List<CompanionSeriesSummaryDto>();
    public IList<string> PregameStyleSets { get; set; } = new List<string>();
    public IList<string> IngameStyleSets { get; set; } = new List<string>();
    public IList<string> PostgameStyleSets { get; set; } = new List<string>();

    public static IRpcSerializer<CompanionSlowStateDto> Serializer { get; } = new CompanionSlowStateDtoSerializer();

    private sealed class CompanionSlowStateDtoSerializer : IRpcSerializer<CompanionSlowStateDto>
    {
        public RpcBuffer Serialize(CompanionSlowStateDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(5);
        }

        public void WriteFields(FlatBufferWriter writer, CompanionSlowStateDto value)
        {
            // Writing only when a value is present lets the reader tell an absent id from an id of
            // 0 through HasField.
            if (value.CurrentSeriesId.HasValue) writer.WriteUInt(0, value.CurrentSeriesId.Value);
            // Each series is written inline through the summary serializer's WriteFields, not its
            // Serialize, so no separate buffer is finished for each element.
            writer.WriteTableVector(1, value.Series, (w, v) => CompanionSeriesSummaryDto.Serializer.WriteFields(w, v));
            writer.WriteStringVector(2, value.PregameStyleSets);
            writer.WriteStringVector(3, value.IngameStyleSets);
            writer.WriteStringVector(4, value.PostgameStyleSets);
        }

        public CompanionSlowStateDto Deserialize(FlatBufferReader reader)
        {
            var dto = new CompanionSlowStateDto();
            // For example, an id stored as 0 comes back as 0, while an omitted slot comes back as
            // null, keeping the nullable meaning across the round trip.
            dto.CurrentSeriesId = reader.HasField(0) ? reader.ReadUInt(0) : null;
            // A vector the reader returns as null becomes an empty list, so Series and the three
            // style-set lists are never null after decoding, just as with the property defaults.
            dto.Series = reader.ReadTableVector(1, r => CompanionSeriesSummaryDto.Serializer.Deserialize(r)) ?? new List<CompanionSeriesSummaryDto>();
            dto.PregameStyleSets = reader.ReadStringVector(2) ?? new List<string>();
            dto.IngameStyleSets = reader.ReadStringVector(3) ?? new List<string>();
            dto.PostgameStyleSets = reader.ReadStringVector(4) ?? new List<string>();
            return dto;
        }
    }
}

[RpcTable]
public class CompanionSeriesSummaryDto : IRpcSerializable<CompanionSeriesSummaryDto>
{
    public uint Id { get; set; }
    public string Label { get; set; } = "";
    public bool Completed { get; set; }

    public static IRpcSerializer<CompanionSeriesSummaryDto> Serializer { get; } = new CompanionSeriesSummaryDtoSerializer();

    private sealed class CompanionSeriesSummaryDtoSerializer : IRpcSerializer<CompanionSeriesSummaryDto>
    {
        public RpcBuffer Serialize(CompanionSeriesSummaryDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The 3 matches slots 0 through 2; when summaries are nested in CompanionSlowStateDto,
            // only WriteFields runs, so this Finish is reached only through a direct Serialize
            // call.
            return writer.Finish(3);
        }

        public void WriteFields(FlatBufferWriter writer, CompanionSeriesSummaryDto value)
        {
            writer.WriteUInt(0, value.Id);
            writer.WriteString(1, value.Label);
            writer.WriteBool(2, value.Completed);
        }

        public CompanionSeriesSummaryDto Deserialize(FlatBufferReader reader)
        {
            var dto = new CompanionSeriesSummaryDto();
            dto.Id = reader.ReadUInt(0);
            dto.Label = reader.ReadString(1);
            dto.Completed = reader.ReadBool(2);
            return dto;
        }
    }
}
