/*
 * Converts a CasterCommandDto to an RpcBuffer and back across seventeen slots, numbered 0 to 16.
 * Serialize fills a new writer through WriteFields and finishes it. Deserialize reads the same
 * slots with the same numbering and decodes the Players vector element by element through
 * CasterPlayerPickDto.Serializer. A change to a slot's type or number on one side needs the same
 * change on the other.
 */
using MiviDex.Rpc.Contracts;
using System;
using System.Linq;

namespace MiviDex.Rpc.Contracts.Generated;

public static class CasterCommandDto_RpcSerializer
{
    public static RpcBuffer Serialize(CasterCommandDto value)
    {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        // 17 is one past slot 16, the last slot WriteFields fills.
        return writer.Finish(17);
    }

    public static void WriteFields(FlatBufferWriter writer, CasterCommandDto value)
    {
        writer.WriteString(0, value.RoomName);
        writer.WriteString(1, value.CommandId);
        writer.WriteString(2, value.SenderMemberId);
        writer.WriteString(3, value.SenderName);
        writer.WriteString(4, value.CommandType);
        writer.WriteString(5, value.ButtonId);
        writer.WriteInt(6, value.PostgameId);
        writer.WriteBool(7, value.Show);
        writer.WriteInt(8, value.TimePeriod);
        writer.WriteInt(9, value.Team);
        // Each pick is written as a nested table by the element serializer's WriteFields, so it
        // goes into this same writer rather than into a separately finished buffer.
        writer.WriteTableVector(10, value.Players, CasterPlayerPickDto.Serializer.WriteFields);
        writer.WriteInt(11, value.PlayerIndex);
        writer.WriteInt(12, value.DisplayMode);
        writer.WriteBool(13, value.Dps);
        writer.WriteString(14, value.PageId);
        writer.WriteBool(15, value.ClearTargeting);
        writer.WriteString(16, value.AccessKey);
    }

    public static CasterCommandDto Deserialize(FlatBufferReader reader)
    {
        var value = new CasterCommandDto();
        value.RoomName = reader.ReadString(0);
        value.CommandId = reader.ReadString(1);
        value.SenderMemberId = reader.ReadString(2);
        value.SenderName = reader.ReadString(3);
        value.CommandType = reader.ReadString(4);
        value.ButtonId = reader.ReadString(5);
        value.PostgameId = reader.ReadInt(6);
        value.Show = reader.ReadBool(7);
        value.TimePeriod = reader.ReadInt(8);
        value.Team = reader.ReadInt(9);
        // ToArray copies the decoded sequence, and a null result becomes an empty array, so
        // Players is never null after reading.
        value.Players = reader.ReadTableVector(10, CasterPlayerPickDto.Serializer.Deserialize)?.ToArray() ?? Array.Empty<CasterPlayerPickDto>();
        value.PlayerIndex = reader.ReadInt(11);
        value.DisplayMode = reader.ReadInt(12);
        value.Dps = reader.ReadBool(13);
        value.PageId = reader.ReadString(14);
        value.ClearTargeting = reader.ReadBool(15);
        value.AccessKey = reader.ReadString(16);
        return value;
    }

}
