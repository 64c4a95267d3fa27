/*
 * Converts a CasterPlayerPickDto, which holds two ints in slots 0 and 1, to an RpcBuffer and back.
 */
using MiviDex.Rpc.Contracts;

namespace MiviDex.Rpc.Contracts.Generated;

public static class CasterPlayerPickDto_RpcSerializer
{
    public static RpcBuffer Serialize(CasterPlayerPickDto value)
    {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        return writer.Finish(2);
    }

    /// <summary>
    /// Writes into the caller's writer without finishing it, which lets a pick be nested inside
    /// another table.
    /// </summary>
    public static void WriteFields(FlatBufferWriter writer, CasterPlayerPickDto value)
    {
        writer.WriteInt(0, value.Team);
        writer.WriteInt(1, value.Role);
    }

    public static CasterPlayerPickDto Deserialize(FlatBufferReader reader)
    {
        var value = new CasterPlayerPickDto();
        value.Team = reader.ReadInt(0);
        value.Role = reader.ReadInt(1);
        return value;
    }

}
