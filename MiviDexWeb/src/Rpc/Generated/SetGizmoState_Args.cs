/*
 * Carries two gizmo settings, a mode and a coordinate space, as strings in slots 0 and 1, and
 * converts them to and from an RPC buffer. Unlike most of these records, it has no scene name.
 */
using System.Buffers.Binary;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class SetGizmoState_Args : IRpcSerializable<SetGizmoState_Args>
{
    public string Mode { get; set; }
    public string CoordinateSpace { get; set; }

    public SetGizmoState_Args() { }

    public static IRpcSerializer<SetGizmoState_Args> Serializer { get; } = new SetGizmoState_Args__Serializer();

    private sealed class SetGizmoState_Args__Serializer : IRpcSerializer<SetGizmoState_Args>
    {
        public RpcBuffer Serialize(SetGizmoState_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Two slots are written, so Finish is given 2.
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, SetGizmoState_Args value)
        {
            writer.WriteString(0, value.Mode);
            writer.WriteString(1, value.CoordinateSpace);
        }

        public SetGizmoState_Args Deserialize(FlatBufferReader reader)
        {
            var value = new SetGizmoState_Args();
            // Mode and CoordinateSpace are free-form strings, and no check of allowed values
            // happens here.
            value.Mode = reader.ReadString(0);
            value.CoordinateSpace = reader.ReadString(1);
            return value;
        }
    }
}
