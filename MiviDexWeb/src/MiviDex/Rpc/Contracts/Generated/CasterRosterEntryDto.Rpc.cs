/*
 * Encodes one roster entry as four slots and decodes them in the same slot order. Player index and
 * team are ints, and summoner and champion names are strings. Serialize finishes a standalone
 * four-slot buffer, while WriteFields writes into a writer the caller owns.
 */
using System.Buffers.Binary;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts.Generated
{
    public static class CasterRosterEntryDto_RpcSerializer
    {
        public static RpcBuffer Serialize(global::MiviDex.Rpc.Contracts.CasterRosterEntryDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(4);
        }

        public static void WriteFields(FlatBufferWriter writer, global::MiviDex.Rpc.Contracts.CasterRosterEntryDto value)
        {
            writer.WriteInt(0, value.PlayerIndex);
            writer.WriteString(1, value.SummonerName);
            writer.WriteString(2, value.ChampionName);
            writer.WriteInt(3, value.Team);
        }

        public static global::MiviDex.Rpc.Contracts.CasterRosterEntryDto Deserialize(FlatBufferReader reader)
        {
            var value = new global::MiviDex.Rpc.Contracts.CasterRosterEntryDto();
            value.PlayerIndex = reader.ReadInt(0);
            value.SummonerName = reader.ReadString(1);
            value.ChampionName = reader.ReadString(2);
            value.Team = reader.ReadInt(3);
            return value;
        }
    }
}
