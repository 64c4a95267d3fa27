/*
 * Describes one in-game panel button as a fourteen-slot RPC table holding string identifiers and
 * labels, availability and permission flags, and its page and position. Serialize runs WriteFields
 * on a fresh writer and finishes it with a slot count. WriteFields is also what
 * CasterPanelStateDto calls when it embeds buttons in a vector. Deserialize builds a new instance
 * from the same slot numbers.
 */
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

[RpcTable]
public class CasterButtonDto : IRpcSerializable<CasterButtonDto>
{
    public string ButtonId          { get; set; } = "";
    public string Name              { get; set; } = "";
    public string OverlayName       { get; set; } = "";
    public string BackgroundColor   { get; set; } = "";
    public bool   HasSettings       { get; set; }
    public bool   AllowSinglePlayers { get; set; }
    public bool   AllowTimePeriod   { get; set; }
    public bool   Available         { get; set; }
    public string PageId            { get; set; } = "";
    public int    Position          { get; set; }
    public string Label             { get; set; } = "";
    public string ActionType        { get; set; } = "";
    public string TargetPageId      { get; set; } = "";
    public bool   AllowTeams        { get; set; }

    /// <summary>
    /// Created once when the type is initialized and then shared; the serializer class holds no
    /// fields, so one instance serves every call.
    /// </summary>
    public static IRpcSerializer<CasterButtonDto> Serializer { get; } = new CasterButtonDto__Serializer();

    private sealed class CasterButtonDto__Serializer : IRpcSerializer<CasterButtonDto>
    {
        public RpcBuffer Serialize(CasterButtonDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The argument equals the number of slots WriteFields fills, 0 through 13. Adding a
            // property means adding a slot here, in WriteFields and in Deserialize.
            return writer.Finish(14);
        }

        public void WriteFields(FlatBufferWriter writer, CasterButtonDto value)
        {
            writer.WriteString(0, value.ButtonId);
            writer.WriteString(1, value.Name);
            writer.WriteString(2, value.OverlayName);
            writer.WriteString(3, value.BackgroundColor);
            writer.WriteBool(4, value.HasSettings);
            writer.WriteBool(5, value.AllowSinglePlayers);
            writer.WriteBool(6, value.AllowTimePeriod);
            writer.WriteBool(7, value.Available);
            writer.WriteString(8, value.PageId);
            writer.WriteInt(9, value.Position);
            writer.WriteString(10, value.Label);
            writer.WriteString(11, value.ActionType);
            writer.WriteString(12, value.TargetPageId);
            writer.WriteBool(13, value.AllowTeams);
        }

        /// <summary>
        /// Every property is assigned from its own slot in an object initializer. A property added
        /// without a matching Read call keeps its initializer default after a round trip.
        /// </summary>
        public CasterButtonDto Deserialize(FlatBufferReader reader) => new()
        {
            ButtonId           = reader.ReadString(0),
            Name               = reader.ReadString(1),
            OverlayName        = reader.ReadString(2),
            BackgroundColor    = reader.ReadString(3),
            HasSettings        = reader.ReadBool(4),
            AllowSinglePlayers = reader.ReadBool(5),
            AllowTimePeriod    = reader.ReadBool(6),
            Available          = reader.ReadBool(7),
            PageId             = reader.ReadString(8),
            Position           = reader.ReadInt(9),
            Label              = reader.ReadString(10),
            ActionType         = reader.ReadString(11),
            TargetPageId       = reader.ReadString(12),
            AllowTeams         = reader.ReadBool(13),
        };
    }
}
