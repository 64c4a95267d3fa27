/*
 * Encodes the caster panel state into a 21-slot table and decodes it back. The state covers the
 * room, revision, session and game info, team names, button, overlay, roster and page lists,
 * visibility flags and the access key. Each nested list is written through WriteTableVector with a
 * callback that passes the writer and one element to that element type's Serializer.WriteFields.
 * It is read back through ReadTableVector with a matching Deserialize callback. Deserialize turns
 * every list slot into an array and uses an empty one when the reader returns null, so callers
 * never see a null list.
 */
using System;
using System.Buffers.Binary;
using System.Linq;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts.Generated
{
    public static class CasterPanelStateDto_RpcSerializer
    {
        public static RpcBuffer Serialize(global::MiviDex.Rpc.Contracts.CasterPanelStateDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 21 matches the slots 0 through 20 written in WriteFields.
            return writer.Finish(21);
        }

        public static void WriteFields(FlatBufferWriter writer, global::MiviDex.Rpc.Contracts.CasterPanelStateDto value)
        {
            writer.WriteString(0, value.RoomName);
            // Revision is the only 64-bit field in this table; it is written with WriteLong and
            // read with ReadLong.
            writer.WriteLong(1, value.Revision);
            writer.WriteBool(2, value.SessionActive);
            writer.WriteInt(3, value.GamePhase);
            writer.WriteString(4, value.GameName);
            writer.WriteString(5, value.BlueTeamName);
            writer.WriteString(6, value.RedTeamName);
            // The lambda receives the writer w and one element v and writes that element's fields
            // into the same writer, not into a separate buffer.
            writer.WriteTableVector<global::MiviDex.Rpc.Contracts.CasterButtonDto>(7, value.IngameButtons, (w, v) => global::MiviDex.Rpc.Contracts.CasterButtonDto.Serializer.WriteFields(w, v));
            writer.WriteTableVector<global::MiviDex.Rpc.Contracts.CasterPostgameButtonDto>(8, value.PostgameButtons, (w, v) => global::MiviDex.Rpc.Contracts.CasterPostgameButtonDto.Serializer.WriteFields(w, v));
            writer.WriteTableVector<global::MiviDex.Rpc.Contracts.CasterActiveOverlayDto>(9, value.ActiveOverlays, (w, v) => global::MiviDex.Rpc.Contracts.CasterActiveOverlayDto.Serializer.WriteFields(w, v));
            writer.WriteStringVector(10, value.DisabledOverlays);
            writer.WriteTableVector<global::MiviDex.Rpc.Contracts.CasterRosterEntryDto>(11, value.Roster, (w, v) => global::MiviDex.Rpc.Contracts.CasterRosterEntryDto.Serializer.WriteFields(w, v));
            // Pages and PostgamePages (slot 18) use the same CasterPageStateDto element type but
            // sit in separate slots, so each list is encoded and decoded on its own.
            writer.WriteTableVector<global::MiviDex.Rpc.Contracts.CasterPageStateDto>(12, value.Pages, (w, v) => global::MiviDex.Rpc.Contracts.CasterPageStateDto.Serializer.WriteFields(w, v));
            writer.WriteString(13, value.ActivePageId);
            writer.WriteBool(14, value.RosterHidden);
            writer.WriteBool(15, value.EventFeedHidden);
            writer.WriteBool(16, value.TeamfightHidden);
            writer.WriteBool(17, value.PostgameHidden);
            writer.WriteTableVector<global::MiviDex.Rpc.Contracts.CasterPageStateDto>(18, value.PostgamePages, (w, v) => global::MiviDex.Rpc.Contracts.CasterPageStateDto.Serializer.WriteFields(w, v));
            writer.WriteString(19, value.ActivePostgameComponent);
            writer.WriteString(20, value.AccessKey);
        }

        public static global::MiviDex.Rpc.Contracts.CasterPanelStateDto Deserialize(FlatBufferReader reader)
        {
            var value = new global::MiviDex.Rpc.Contracts.CasterPanelStateDto();
            value.RoomName = reader.ReadString(0);
            value.Revision = reader.ReadLong(1);
            value.SessionActive = reader.ReadBool(2);
            value.GamePhase = reader.ReadInt(3);
            value.GameName = reader.ReadString(4);
            value.BlueTeamName = reader.ReadString(5);
            value.RedTeamName = reader.ReadString(6);
            // If slot 7 is absent and ReadTableVector returns null, the ?? substitutes
            // Array.Empty, and ToArray then gives a zero-length array. When the list is present,
            // ToArray turns the result into an array.
            value.IngameButtons = (reader.ReadTableVector<global::MiviDex.Rpc.Contracts.CasterButtonDto>(7, r => global::MiviDex.Rpc.Contracts.CasterButtonDto.Serializer.Deserialize(r)) ?? Array.Empty<global::MiviDex.Rpc.Contracts.CasterButtonDto>()).ToArray();
            value.PostgameButtons = (reader.ReadTableVector<global::MiviDex.Rpc.Contracts.CasterPostgameButtonDto>(8, r => global::MiviDex.Rpc.Contracts.CasterPostgameButtonDto.Serializer.Deserialize(r)) ?? Array.Empty<global::MiviDex.Rpc.Contracts.CasterPostgameButtonDto>()).ToArray();
            value.ActiveOverlays = (reader.ReadTableVector<global::MiviDex.Rpc.Contracts.CasterActiveOverlayDto>(9, r => global::MiviDex.Rpc.Contracts.CasterActiveOverlayDto.Serializer.Deserialize(r)) ?? Array.Empty<global::MiviDex.Rpc.Contracts.CasterActiveOverlayDto>()).ToArray();
            // DisabledOverlays is a plain string vector, so it needs no element callback; an
            // absent slot becomes an empty string array.
            value.DisabledOverlays = (reader.ReadStringVector(10) ?? Array.Empty<string>()).ToArray();
            value.Roster = (reader.ReadTableVector<global::MiviDex.Rpc.Contracts.CasterRosterEntryDto>(11, r => global::MiviDex.Rpc.Contracts.CasterRosterEntryDto.Serializer.Deserialize(r)) ?? Array.Empty<global::MiviDex.Rpc.Contracts.CasterRosterEntryDto>()).ToArray();
            value.Pages = (reader.ReadTableVector<global::MiviDex.Rpc.Contracts.CasterPageStateDto>(12, r => global::MiviDex.Rpc.Contracts.CasterPageStateDto.Serializer.Deserialize(r)) ?? Array.Empty<global::MiviDex.Rpc.Contracts.CasterPageStateDto>()).ToArray();
            // ActivePageId is stored as its own string, not as a position in Pages, and decoding
            // does not check it against the Pages list.
            value.ActivePageId = reader.ReadString(13);
            value.RosterHidden = reader.ReadBool(14);
            value.EventFeedHidden = reader.ReadBool(15);
            value.TeamfightHidden = reader.ReadBool(16);
            value.PostgameHidden = reader.ReadBool(17);
            value.PostgamePages = (reader.ReadTableVector<global::MiviDex.Rpc.Contracts.CasterPageStateDto>(18, r => global::MiviDex.Rpc.Contracts.CasterPageStateDto.Serializer.Deserialize(r)) ?? Array.Empty<global::MiviDex.Rpc.Contracts.CasterPageStateDto>()).ToArray();
            value.ActivePostgameComponent = reader.ReadString(19);
            // AccessKey is in the last slot, 20.
            value.AccessKey = reader.ReadString(20);
            return value;
        }
    }
}
