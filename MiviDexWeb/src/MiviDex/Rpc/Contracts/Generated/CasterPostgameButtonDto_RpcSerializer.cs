/*
 * Converts a CasterPostgameButtonDto to an RpcBuffer and back across eleven slots, numbered 0 to
 * 10. Serialize fills a new writer through WriteFields and finishes it, and Deserialize reads the
 * same slots with matching readers.
 */
using MiviDex.Rpc.Contracts;

namespace MiviDex.Rpc.Contracts.Generated;

public static class CasterPostgameButtonDto_RpcSerializer
{
    public static RpcBuffer Serialize(CasterPostgameButtonDto value)
    {
        var writer = new FlatBufferWriter();
        WriteFields(writer, value);
        // 11 is one past slot 10, the last slot WriteFields fills.
        return writer.Finish(11);
    }

    public static void WriteFields(FlatBufferWriter writer, CasterPostgameButtonDto value)
    {
        // Unlike CasterButtonDto, whose slot 0 holds a string ButtonId, this type's slot 0 holds
        // an int Id.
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
    /// Builds a new object on each call and reads the slots in the same order they were written.
    /// </summary>
    public static CasterPostgameButtonDto Deserialize(FlatBufferReader reader)
    {
        var value = new CasterPostgameButtonDto();
        value.Id = reader.ReadInt(0);
        value.Name = reader.ReadString(1);
        value.ComponentName = reader.ReadString(2);
        value.BackgroundColor = reader.ReadString(3);
        value.AllowPlayers = reader.ReadBool(4);
        value.AllowTeams = reader.ReadBool(5);
        value.RequiresCompletedGame = reader.ReadBool(6);
        value.Available = reader.ReadBool(7);
        value.PageId = reader.ReadString(8);
        value.Position = reader.ReadInt(9);
        value.AllowStats = reader.ReadBool(10);
        return value;
    }

}
