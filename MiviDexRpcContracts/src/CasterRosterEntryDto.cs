/*
 * Holds one roster line as a four-slot RPC table: a player's index, summoner and champion names,
 * and team. CasterPanelStateDto sends these entries as its Roster vector.
 */
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

[RpcTable]
public class CasterRosterEntryDto : IRpcSerializable<CasterRosterEntryDto>
{
    public int    PlayerIndex  { get; set; }
    public string SummonerName { get; set; } = "";
    public string ChampionName { get; set; } = "";
    /// <summary>
    /// Team defaults to 0 here, unlike CasterActiveOverlayDto.Team, which starts at -1.
    /// </summary>
    public int    Team         { get; set; }

    public static IRpcSerializer<CasterRosterEntryDto> Serializer { get; } = new CasterRosterEntryDto__Serializer();

    private sealed class CasterRosterEntryDto__Serializer : IRpcSerializer<CasterRosterEntryDto>
    {
        public RpcBuffer Serialize(CasterRosterEntryDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 4 matches slots 0 through 3, where the two ints sit at slots 0 and 3 on either side
            // of the two strings.
            return writer.Finish(4);
        }

        public void WriteFields(FlatBufferWriter writer, CasterRosterEntryDto value)
        {
            writer.WriteInt(0, value.PlayerIndex);
            writer.WriteString(1, value.SummonerName);
            writer.WriteString(2, value.ChampionName);
            writer.WriteInt(3, value.Team);
        }

        public CasterRosterEntryDto Deserialize(FlatBufferReader reader) => new()
        {
            PlayerIndex  = reader.ReadInt(0),
            SummonerName = reader.ReadString(1),
            ChampionName = reader.ReadString(2),
            Team         = reader.ReadInt(3),
        };
    }
}
