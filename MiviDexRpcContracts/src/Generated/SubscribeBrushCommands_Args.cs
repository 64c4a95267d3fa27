namespace MiviDex.Rpc.Contracts.Generated;

/// <summary>
/// Argument wrapper for brush.subscribe_brush_commands, carrying the room name in slot 0.
/// </summary>
public sealed class SubscribeBrushCommands_Args : IRpcSerializable<SubscribeBrushCommands_Args>
{
    /// <summary>
    /// null! only hides the nullable warning. RoomName is null until it is set or read from slot 0.
    /// </summary>
    public string RoomName { get; set; } = null!;

    public static IRpcSerializer<SubscribeBrushCommands_Args> Serializer { get; } = new SubscribeBrushCommands__Serializer();
    sealed class SubscribeBrushCommands__Serializer : IRpcSerializer<SubscribeBrushCommands_Args>
    {
        public RpcBuffer Serialize(SubscribeBrushCommands_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Only slot 0 is written, so the slot count is 1.
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, SubscribeBrushCommands_Args value)
        {
            writer.WriteString(0, value.RoomName);
        }

        public SubscribeBrushCommands_Args Deserialize(FlatBufferReader reader)
        {
            return new SubscribeBrushCommands_Args
            {
                RoomName = reader.ReadString(0),
            };
        }
    }
}
