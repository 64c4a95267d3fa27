namespace MiviDex.Rpc.Contracts.Generated;

/// <summary>
/// Argument wrapper for brush.subscribe_brush_state, carrying the room name in slot 0.
/// </summary>
public sealed class SubscribeBrushState_Args : IRpcSerializable<SubscribeBrushState_Args>
{
    /// <summary>
    /// null! serves only the compiler. The value stays null until assigned or deserialized.
    /// </summary>
    public string RoomName { get; set; } = null!;

    public static IRpcSerializer<SubscribeBrushState_Args> Serializer { get; } = new SubscribeBrushState__Serializer();
    sealed class SubscribeBrushState__Serializer : IRpcSerializer<SubscribeBrushState_Args>
    {
        public RpcBuffer Serialize(SubscribeBrushState_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The count 1 matches the single slot written.
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, SubscribeBrushState_Args value)
        {
            writer.WriteString(0, value.RoomName);
        }

        public SubscribeBrushState_Args Deserialize(FlatBufferReader reader)
        {
            return new SubscribeBrushState_Args
            {
                RoomName = reader.ReadString(0),
            };
        }
    }
}
