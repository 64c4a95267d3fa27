/*
 * Describes one postgame panel button as an eleven-slot RPC table: a numeric Id, name, component
 * and color strings, permission and availability flags, and its page and position. Serialize
 * finishes a standalone buffer. CasterPanelStateDto embeds these buttons by calling WriteFields
 * inside its own writer instead.
 */
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

[RpcTable]
public class CasterPostgameButtonDto : IRpcSerializable<CasterPostgameButtonDto>
{
    /// <summary>
    /// CasterButtonDto keys its buttons by the string ButtonId, while this type uses an int Id in
    /// slot 0.
    /// </summary>
    public int    Id                      { get; set; }
    public string Name                    { get; set; } = "";
    public string ComponentName           { get; set; } = "";
    public string BackgroundColor         { get; set; } = "";
    public bool   AllowPlayers            { get; set; }
    public bool   AllowTeams              { get; set; }
    /// <summary>
    /// RequiresCompletedGame is only carried here; this serializer checks nothing against the game
    /// state.
    /// </summary>
    public bool   RequiresCompletedGame   { get; set; }
    public bool   Available               { get; set; }
    public string PageId                  { get; set; } = "";
    public int    Position                { get; set; }
    public bool   AllowStats              { get; set; }

    public static IRpcSerializer<CasterPostgameButtonDto> Serializer { get; } = new CasterPostgameButtonDto__Serializer();

    private sealed class CasterPostgameButtonDto__Serializer : IRpcSerializer<CasterPostgameButtonDto>
    {
        public RpcBuffer Serialize(CasterPostgameButtonDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 11 equals the number of slots, 0 through 10, that WriteFields fills.
            return writer.Finish(11);
        }

        public void WriteFields(FlatBufferWriter writer, CasterPostgameButtonDto value)
        {
            writer.WriteInt(0, value.Id);
            writer.WriteString(1, value.Name);
            writer.WriteString(2, value.ComponentName);
            writer.WriteString(3, value.BackgroundColor);
            writer.WriteBool(4, value.AllowPlayers);
            writer.WriteBool(5, value.AllowTeams);
            writer.WriteBool(6, value.RequiresCompletedGame);
            writer.WriteBool(7, value.Available);
            writer.WriteString(8, value.PageId);
            writer.WriteInt(9, value.Position);
            writer.WriteBool(10, value.AllowStats);
        }

        /// <summary>
        /// Each Read call uses the same index and value type as the matching Write call above, so
        /// keep the two lists in step when editing either one.
        /// </summary>
        public CasterPostgameButtonDto Deserialize(FlatBufferReader reader) => new()
        {
            Id                    = reader.ReadInt(0),
            Name                  = reader.ReadString(1),
            ComponentName         = reader.ReadString(2),
            BackgroundColor       = reader.ReadString(3),
            AllowPlayers          = reader.ReadBool(4),
            AllowTeams            = reader.ReadBool(5),
            RequiresCompletedGame = reader.ReadBool(6),
            Available             = reader.ReadBool(7),
            PageId                = reader.ReadString(8),
            Position              = reader.ReadInt(9),
            AllowStats            = reader.ReadBool(10),
        };
    }
}
