/*
 * Carries a scene name and the selected entity ids. The ids are encoded as a vector of 4-byte
 * little-endian unsigned integers and decoded back with the matching reader.
 */
using System.Buffers.Binary;
using System.Collections.Generic;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class SetSelection_Args : IRpcSerializable<SetSelection_Args>
{
    public string SceneName { get; set; }
    public IList<uint> SelectedIds { get; set; }

    public SetSelection_Args() { }

    public static IRpcSerializer<SetSelection_Args> Serializer { get; } = new SetSelection_Args__Serializer();

    private sealed class SetSelection_Args__Serializer : IRpcSerializer<SetSelection_Args>
    {
        public RpcBuffer Serialize(SetSelection_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, SetSelection_Args value)
        {
            writer.WriteString(0, value.SceneName);
            // Selected id 1 is written as 01 00 00 00. The 4 is the byte width of each uint.
            writer.WriteScalarVector<uint>(1, value.SelectedIds, 4,
                (s, v) => BinaryPrimitives.WriteUInt32LittleEndian(s, v));
        }

        public SetSelection_Args Deserialize(FlatBufferReader reader)
        {
            var value = new SetSelection_Args();
            value.SceneName = reader.ReadString(0);
            // An absent vector becomes an empty list, so a missing selection and an empty one
            // decode alike.
            value.SelectedIds = reader.ReadScalarVector<uint>(1, 4,
                (s) => BinaryPrimitives.ReadUInt32LittleEndian(s)) ?? new List<uint>();
            return value;
        }
    }
}
