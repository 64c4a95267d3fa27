/*
 * Describes the scene editor viewport for an RPC call: an enabled flag, four float edges, and
 * three boolean flags for edge scrolling and cursor release. The nested serializer writes these
 * eight values into slots 0 to 7. It reads each back from the same slot with the matching width:
 * bools for the flags, floats for the edges.
 */
using System.Buffers.Binary;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class SetSceneEditorViewport_Args : IRpcSerializable<SetSceneEditorViewport_Args>
{
    public bool Enabled { get; set; }
    public float Left { get; set; }
    public float Top { get; set; }
    public float Right { get; set; }
    public float Bottom { get; set; }
    public bool VirtualEdgeScroll { get; set; }
    public bool SuppressNativeEdgeScroll { get; set; }
    public bool ReleaseCursor { get; set; }

    public SetSceneEditorViewport_Args() { }

    public static IRpcSerializer<SetSceneEditorViewport_Args> Serializer { get; } = new SetSceneEditorViewport_Args__Serializer();

    private sealed class SetSceneEditorViewport_Args__Serializer : IRpcSerializer<SetSceneEditorViewport_Args>
    {
        public RpcBuffer Serialize(SetSceneEditorViewport_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The 8 covers slot indices 0 through 7.
            return writer.Finish(8);
        }

        public void WriteFields(FlatBufferWriter writer, SetSceneEditorViewport_Args value)
        {
            writer.WriteBool(0, value.Enabled);
            // The edges go in the order Left, Top, Right, Bottom at slots 1 to 4. Reading them
            // under different indices would swap edges.
            writer.WriteFloat(1, value.Left);
            writer.WriteFloat(2, value.Top);
            writer.WriteFloat(3, value.Right);
            writer.WriteFloat(4, value.Bottom);
            writer.WriteBool(5, value.VirtualEdgeScroll);
            writer.WriteBool(6, value.SuppressNativeEdgeScroll);
            writer.WriteBool(7, value.ReleaseCursor);
        }

        public SetSceneEditorViewport_Args Deserialize(FlatBufferReader reader)
        {
            var value = new SetSceneEditorViewport_Args();
            value.Enabled = reader.ReadBool(0);
            value.Left = reader.ReadFloat(1);
            value.Top = reader.ReadFloat(2);
            value.Right = reader.ReadFloat(3);
            // The floats come back exactly as stored. Nothing here checks that Left is below Right
            // or Top below Bottom.
            value.Bottom = reader.ReadFloat(4);
            value.VirtualEdgeScroll = reader.ReadBool(5);
            value.SuppressNativeEdgeScroll = reader.ReadBool(6);
            value.ReleaseCursor = reader.ReadBool(7);
            return value;
        }
    }
}
