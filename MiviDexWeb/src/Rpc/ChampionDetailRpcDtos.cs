/*
 * Defines the RPC wire shapes for champion detail state and for the roster, each with a
 * hand-written flat-buffer serializer reached through a static Serializer property. Serialize
 * creates a writer, hands it to WriteFields and finishes the buffer. Deserialize reads the same
 * numbered slots back. The roster nests its entries by calling the entry serializer's WriteFields
 * and Deserialize for each element, so a change to the entry layout also changes roster payloads.
 * Slot numbers are the contract between writer and reader and must stay aligned on both sides.
 */
using System.Collections.Generic;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc
{
    public class ChampionDetailStateDto : IRpcSerializable<ChampionDetailStateDto>
    {
        /// <summary>
        /// These defaults apply only to freshly constructed instances, because Deserialize assigns
        /// every property from the reader's value for its slot.
        /// </summary>
        public string Mode { get; set; } = "Hidden";
        /// <summary>
        /// Both index properties start at -1 rather than 0, so a default instance does not point at
        /// index 0.
        /// </summary>
        public int ManualPlayerIndex { get; set; } = -1;
        public int ResolvedPlayerIndex { get; set; } = -1;
        public string ActiveRule { get; set; } = "";
        public bool OverlayVisible { get; set; }
        public int RosterVersion { get; set; }

        public static IRpcSerializer<ChampionDetailStateDto> Serializer { get; } = new ChampionDetailStateDto__Serializer();

        private sealed class ChampionDetailStateDto__Serializer : IRpcSerializer<ChampionDetailStateDto>
        {
            public RpcBuffer Serialize(ChampionDetailStateDto value)
            {
                FlatBufferWriter writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // The 6 equals the number of slots WriteFields writes (0 through 5), so adding a
                // field means a new slot here, in WriteFields and in Deserialize.
                return writer.Finish(6);
            }

            public void WriteFields(FlatBufferWriter writer, ChampionDetailStateDto value)
            {
                // Slot numbers define the layout, not the order of the properties, and Deserialize
                // must read each slot with the same type it was written with.
                writer.WriteString(0, value.Mode);
                writer.WriteInt(1, value.ManualPlayerIndex);
                writer.WriteInt(2, value.ResolvedPlayerIndex);
                writer.WriteString(3, value.ActiveRule);
                writer.WriteBool(4, value.OverlayVisible);
                writer.WriteInt(5, value.RosterVersion);
            }

            public ChampionDetailStateDto Deserialize(FlatBufferReader reader)
            {
                ChampionDetailStateDto dto = new ChampionDetailStateDto();
                dto.Mode = reader.ReadString(0);
                dto.ManualPlayerIndex = reader.ReadInt(1);
                dto.ResolvedPlayerIndex = reader.ReadInt(2);
                dto.ActiveRule = reader.ReadString(3);
                dto.OverlayVisible = reader.ReadBool(4);
                dto.RosterVersion = reader.ReadInt(5);
                return dto;
            }
        }
    }

    public class ChampionDetailRosterDto : IRpcSerializable<ChampionDetailRosterDto>
    {
        public IList<ChampionDetailRosterEntryDto> Players { get; set; } = new List<ChampionDetailRosterEntryDto>();

        public static IRpcSerializer<ChampionDetailRosterDto> Serializer { get; } = new ChampionDetailRosterDto__Serializer();

        private sealed class ChampionDetailRosterDto__Serializer : IRpcSerializer<ChampionDetailRosterDto>
        {
            public RpcBuffer Serialize(ChampionDetailRosterDto value)
            {
                FlatBufferWriter writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // Only one slot is written, the player vector, which matches the count of 1.
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, ChampionDetailRosterDto value)
            {
                // Each player goes into this writer as a nested table through the entry
                // serializer's WriteFields, not its Serialize, so no separate buffer is finished
                // for each entry.
                writer.WriteTableVector(0, value.Players, static (w, v) => ChampionDetailRosterEntryDto.Serializer.WriteFields(w, v));
            }

            public ChampionDetailRosterDto Deserialize(FlatBufferReader reader)
            {
                ChampionDetailRosterDto dto = new ChampionDetailRosterDto();
                // A null result from ReadTableVector is replaced with an empty list, so Players is
                // not null after deserializing.
                dto.Players = reader.ReadTableVector(0, static r => ChampionDetailRosterEntryDto.Serializer.Deserialize(r)) ?? new List<ChampionDetailRosterEntryDto>();
                return dto;
            }
        }
    }

    public class ChampionDetailRosterEntryDto : IRpcSerializable<ChampionDetailRosterEntryDto>
    {
        /// <summary>
        /// The -1 default keeps an unset entry from pointing at index 0.
        /// </summary>
        public int PlayerIndex { get; set; } = -1;
        public int Team { get; set; }
        public string DisplayName { get; set; } = "";
        public string ChampionName { get; set; } = "";
        public string ChampionAlias { get; set; } = "";

        public static IRpcSerializer<ChampionDetailRosterEntryDto> Serializer { get; } = new ChampionDetailRosterEntryDto__Serializer();

        private sealed class ChampionDetailRosterEntryDto__Serializer : IRpcSerializer<ChampionDetailRosterEntryDto>
        {
            public RpcBuffer Serialize(ChampionDetailRosterEntryDto value)
            {
                FlatBufferWriter writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // The 5 equals the slots 0 through 4 written by WriteFields.
                return writer.Finish(5);
            }

            public void WriteFields(FlatBufferWriter writer, ChampionDetailRosterEntryDto value)
            {
                writer.WriteInt(0, value.PlayerIndex);
                writer.WriteInt(1, value.Team);
                writer.WriteString(2, value.DisplayName);
                writer.WriteString(3, value.ChampionName);
                writer.WriteString(4, value.ChampionAlias);
            }

            public ChampionDetailRosterEntryDto Deserialize(FlatBufferReader reader)
            {
                ChampionDetailRosterEntryDto dto = new ChampionDetailRosterEntryDto();
                // Reads mirror WriteFields slot for slot, and the roster deserializer also calls
                // this method for each element of its vector.
                dto.PlayerIndex = reader.ReadInt(0);
                dto.Team = reader.ReadInt(1);
                dto.DisplayName = reader.ReadString(2);
                dto.ChampionName = reader.ReadString(3);
                dto.ChampionAlias = reader.ReadString(4);
                return dto;
            }
        }
    }
}
