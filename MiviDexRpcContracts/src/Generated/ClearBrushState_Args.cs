namespace MiviDex.Rpc.Contracts.Generated;

/// <summary>
/// Argument wrapper for brush.clear_brush_state, carrying the room name in slot 0.
/// </summary>
public sealed class ClearBrushState_Args : IRpcSerializable<ClearBrushState_Args>
{
    /// <summary>
    /// null! only silences the nullable warning. RoomName stays null until it is set or read from
    /// slot 0.
    /// </summary>
    public string RoomName { get; set; } = null!;

    public static IRpcSerializer<ClearBrushState_Args> Serializer { get; } = new ClearBrushState__Serializer();
    sealed class ClearBrushState__Serializer : IRpcSerializer<ClearBrushState_Args>
    {
        public RpcBuffer Serialize(ClearBrushState_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Only slot 0 is written, so the slot count is 1.
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, ClearBrushState_Args value)
        {
            writer.WriteString(0, value.RoomName);
        }

        public ClearBrushState_Args Deserialize(FlatBufferReader reader)
        {
            return new ClearBrushState_Args
            {
                RoomName = reader.ReadString(0),
            };
        }
    }
}
