/*
 * Converts a CasterButtonDto to an RpcBuffer and back. Serialize writes fourteen properties into
 * slots 0 to 13 through WriteFields and then finishes the writer. Deserialize reads each slot back
 * with the matching string, bool or int reader, so a property's slot number and its type must
 * agree on both sides.
 */
using MiviDex.Rpc.Contracts;

namespace MiviDex.Rpc.Contracts.Generated;

public static class CasterButtonDto_RpcSerializer
{
    public static RpcBuffer Serialize(CasterButtonDto value)
    {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        // 14 is one past slot 13, the last slot WriteFields fills, and each serializer here passes
        // its own such count.
        return writer.Finish(14);
    }

    public static void WriteFields(FlatBufferWriter writer, CasterButtonDto value)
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
        // Slot numbers, not call order, tie a value to its property, which is why AllowTeams is
        // slot 13 even though it follows the page fields.
        writer.WriteBool(13, value.AllowTeams);
    }

    public static CasterButtonDto Deserialize(FlatBufferReader reader)
    {
        var value = new CasterButtonDto();
        value.ButtonId = reader.ReadString(0);
        value.Name = reader.ReadString(1);
        value.OverlayName = reader.ReadString(2);
        value.BackgroundColor = reader.ReadString(3);
        value.HasSettings = reader.ReadBool(4);
        value.AllowSinglePlayers = reader.ReadBool(5);
        value.AllowTimePeriod = reader.ReadBool(6);
        value.Available = reader.ReadBool(7);
        value.PageId = reader.ReadString(8);
        value.Position = reader.ReadInt(9);
        value.Label = reader.ReadString(10);
        value.ActionType = reader.ReadString(11);
        value.TargetPageId = reader.ReadString(12);
        value.AllowTeams = reader.ReadBool(13);
        return value;
    }

}
