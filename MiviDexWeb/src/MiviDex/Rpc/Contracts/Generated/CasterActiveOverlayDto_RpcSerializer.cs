/*
 * Converts a CasterActiveOverlayDto to an RpcBuffer and back, with one numbered slot per property.
 * Serialize runs WriteFields on a new writer and finishes it, and Deserialize reads the same slot
 * numbers, so both sides must agree on them.
 */
using MiviDex.Rpc.Contracts;
using System;
using System.Linq;

namespace MiviDex.Rpc.Contracts.Generated;

public static class CasterActiveOverlayDto_RpcSerializer
{
    public static RpcBuffer Serialize(CasterActiveOverlayDto value)
    {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        // 5 is one past slot 4, which is the last slot WriteFields fills.
        return writer.Finish(5);
    }

    public static void WriteFields(FlatBufferWriter writer, CasterActiveOverlayDto value)
    {
        writer.WriteString(0, value.OverlayName);
        writer.WriteString(1, value.ButtonId);
        writer.WriteInt(2, value.TimePeriod);
        writer.WriteInt(3, value.Team);
        writer.WriteTableVector(4, value.Players, CasterPlayerPickDto.Serializer.WriteFields);
    }

    public static CasterActiveOverlayDto Deserialize(FlatBufferReader reader)
    {
        var value = new CasterActiveOverlayDto();
        value.OverlayName = reader.ReadString(0);
        value.ButtonId = reader.ReadString(1);
        value.TimePeriod = reader.ReadInt(2);
        value.Team = reader.ReadInt(3);
        // A null vector becomes an empty array, so Players is never null after reading.
        value.Players = reader.ReadTableVector(4, CasterPlayerPickDto.Serializer.Deserialize)?.ToArray() ?? Array.Empty<CasterPlayerPickDto>();
        return value;
    }

}
