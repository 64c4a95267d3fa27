/*
 * Snapshot of the whole caster panel sent over RPC as one 21-slot table. It holds session and game
 * info, team names, in-game and postgame buttons, active and disabled overlays, the roster, page
 * lists and visibility flags. WriteFields writes scalars and strings directly and hands every
 * nested element to the matching DTO's WriteFields, so a single writer carries the whole tree and
 * Finish runs once, at the top. Deserialize mirrors this with the nested Deserialize methods and
 * turns null vectors into empty arrays.
 */
using System.Linq;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

[RpcTable]
public class CasterPanelStateDto : IRpcSerializable<CasterPanelStateDto>
{
    /// <summary>
    /// Revision is a long stored in slot 1, not slot 0; nothing in this class increments it.
    /// </summary>
    public long        Revision                 { get; set; }
    public bool        SessionActive            { get; set; }
    public int         GamePhase                { get; set; }
    public string      RoomName                 { get; set; } = "";
    public string      GameName                 { get; set; } = "";
    public string      BlueTeamName             { get; set; } = "";
    public string      RedTeamName              { get; set; } = "";
    public CasterButtonDto[]            IngameButtons   { get; set; } = System.Array.Empty<CasterButtonDto>();
    public CasterPostgameButtonDto[]    PostgameButtons { get; set; } = System.Array.Empty<CasterPostgameButtonDto>();
    public CasterActiveOverlayDto[]     ActiveOverlays  { get; set; } = System.Array.Empty<CasterActiveOverlayDto>();
    /// <summary>
    /// DisabledOverlays is a flat vector of strings, not of tables, so it is written with
    /// WriteStringVector and read with ReadStringVector.
    /// </summary>
    public string[]                     DisabledOverlays { get; set; } = System.Array.Empty<string>();
    public CasterRosterEntryDto[]       Roster          { get; set; } = System.Array.Empty<CasterRosterEntryDto>();
    public CasterPageStateDto[]         Pages           { get; set; } = System.Array.Empty<CasterPageStateDto>();
    public string                       ActivePageId    { get; set; } = "";
    public bool                         RosterHidden     { get; set; }
    public bool                         EventFeedHidden  { get; set; }
    public bool                         TeamfightHidden  { get; set; }
    public bool                         PostgameHidden   { get; set; }
    /// <summary>
    /// PostgamePages uses CasterPageStateDto, the same element type as Pages, but sits in its own
    /// slot 18.
    /// </summary>
    public CasterPageStateDto[]         PostgamePages          { get; set; } = System.Array.Empty<CasterPageStateDto>();
    public string                       ActivePostgameComponent { get; set; } = "";
    public string                       AccessKey                { get; set; } = "";

    public static IRpcSerializer<CasterPanelStateDto> Serializer { get; } = new CasterPanelStateDto__Serializer();

    private sealed class CasterPanelStateDto__Serializer : IRpcSerializer<CasterPanelStateDto>
    {
        public RpcBuffer Serialize(CasterPanelStateDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 21 covers slots 0 through 20 and must grow with any new slot.
            return writer.Finish(21);
        }

        public void WriteFields(FlatBufferWriter writer, CasterPanelStateDto value)
        {
            // RoomName goes to slot 0 although Revision is declared first. The slot numbers, not
            // the property order, fix the wire layout. Reordering these calls changes nothing, but
            // renumbering a slot breaks readers that still use the old number.
            writer.WriteString(0, value.RoomName);
            writer.WriteLong(1, value.Revision);
            writer.WriteBool(2, value.SessionActive);
            writer.WriteInt(3, value.GamePhase);
            writer.WriteString(4, value.GameName);
            writer.WriteString(5, value.BlueTeamName);
            writer.WriteString(6, value.RedTeamName);
            writer.WriteTableVector(7, value.IngameButtons, static (w, v) => CasterButtonDto.Serializer.WriteFields(w, v));
            writer.WriteTableVector(8, value.PostgameButtons, static (w, v) => CasterPostgameButtonDto.Serializer.WriteFields(w, v));
            writer.WriteTableVector(9, value.ActiveOverlays, static (w, v) => CasterActiveOverlayDto.Serializer.WriteFields(w, v));
            writer.WriteStringVector(10, value.DisabledOverlays);
            writer.WriteTableVector(11, value.Roster, static (w, v) => CasterRosterEntryDto.Serializer.WriteFields(w, v));
            writer.WriteTableVector(12, value.Pages, static (w, v) => CasterPageStateDto.Serializer.WriteFields(w, v));
            writer.WriteString(13, value.ActivePageId);
            writer.WriteBool(14, value.RosterHidden);
            writer.WriteBool(15, value.EventFeedHidden);
            writer.WriteBool(16, value.TeamfightHidden);
            writer.WriteBool(17, value.PostgameHidden);
            writer.WriteTableVector(18, value.PostgamePages, static (w, v) => CasterPageStateDto.Serializer.WriteFields(w, v));
            writer.WriteString(19, value.ActivePostgameComponent);
            writer.WriteString(20, value.AccessKey);
        }

        /// <summary>
        /// Each vector read falls back to an empty collection through ?? when the reader returns
        /// null, and ToArray then copies it. Array properties are therefore never null after
        /// deserialization, which matches their Array.Empty defaults. For example, if
        /// ReadTableVector returns null for slot 9, ActiveOverlays becomes a zero-length array
        /// rather than null.
        /// </summary>
        public CasterPanelStateDto Deserialize(FlatBufferReader reader) => new()
        {
            RoomName           = reader.ReadString(0),
            Revision           = reader.ReadLong(1),
            SessionActive      = reader.ReadBool(2),
            GamePhase          = reader.ReadInt(3),
            GameName           = reader.ReadString(4),
            BlueTeamName       = reader.ReadString(5),
            RedTeamName        = reader.ReadString(6),
            IngameButtons      = (reader.ReadTableVector(7, static r => CasterButtonDto.Serializer.Deserialize(r)) ?? []).ToArray(),
            PostgameButtons    = (reader.ReadTableVector(8, static r => CasterPostgameButtonDto.Serializer.Deserialize(r)) ?? []).ToArray(),
            ActiveOverlays     = (reader.ReadTableVector(9, static r => CasterActiveOverlayDto.Serializer.Deserialize(r)) ?? []).ToArray(),
            DisabledOverlays   = (reader.ReadStringVector(10) ?? []).ToArray(),
            Roster             = (reader.ReadTableVector(11, static r => CasterRosterEntryDto.Serializer.Deserialize(r)) ?? []).ToArray(),
            Pages              = (reader.ReadTableVector(12, static r => CasterPageStateDto.Serializer.Deserialize(r)) ?? []).ToArray(),
            ActivePageId       = reader.ReadString(13),
            RosterHidden       = reader.ReadBool(14),
            EventFeedHidden    = reader.ReadBool(15),
            TeamfightHidden    = reader.ReadBool(16),
            PostgameHidden     = reader.ReadBool(17),
            PostgamePages      = (reader.ReadTableVector(18, static r => CasterPageStateDto.Serializer.Deserialize(r)) ?? []).ToArray(),
            ActivePostgameComponent = reader.ReadString(19),
            AccessKey          = reader.ReadString(20),
        };
    }
}
