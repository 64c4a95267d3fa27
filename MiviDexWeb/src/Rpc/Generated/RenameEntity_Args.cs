/*
 * Holds the scene name, the target entity id and the new name for a rename. They are written as a
 * string, a uint and a string in slots 0 to 2 and read back in the same layout.
 */
using System.Buffers.Binary;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class RenameEntity_Args : IRpcSerializable<RenameEntity_Args>
{
    public string SceneName { get; set; }
    public uint EntityId { get; set; }
    public string Name { get; set; }

    public RenameEntity_Args() { }

    public static IRpcSerializer<RenameEntity_Args> Serializer { get; } = new RenameEntity_Args__Serializer();

    private sealed class RenameEntity_Args__Serializer : IRpcSerializer<RenameEntity_Args>
    {
        public RpcBuffer Serialize(RenameEntity_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The 3 matches the three slots written in WriteFields.
            return writer.Finish(3);
        }

        public void WriteFields(FlatBufferWriter writer, RenameEntity_Args value)
        {
            writer.WriteString(0, value.SceneName);
            writer.WriteUInt(1, value.EntityId);
            // The new name sits in slot 2, after the id. Both names are strings, so only the index
            // tells them apart on read.
            writer.WriteString(2, value.Name);
        }

        public RenameEntity_Args Deserialize(FlatBufferReader reader)
        {
            var value = new RenameEntity_Args();
            value.SceneName = reader.ReadString(0);
            value.EntityId = reader.ReadUInt(1);
            value.Name = reader.ReadString(2);
            return value;
        }
    }
}
