namespace MiviDex.Rpc.Contracts.Generated;

/// <summary>
/// Argument wrapper for brush.get_brush_state, carrying the room name in slot 0.
/// </summary>
public sealed class GetBrushState_Args : IRpcSerializable<GetBrushState_Args>
{
    /// <summary>
    /// null! hides the nullable warning only. Until set or deserialized, RoomName holds null.
    /// </summary>
    public string RoomName { get; set; } = null!;

    public static IRpcSerializer<GetBrushState_Args> Serializer { get; } = new GetBrushState__Serializer();
    sealed class GetBrushState__Serializer : IRpcSerializer<GetBrushState_Args>
    {
        public RpcBuffer Serialize(GetBrushState_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // A single string in slot 0, so Finish gets 1.
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, GetBrushState_Args value)
        {
            writer.WriteString(0, value.RoomName);
        }

        public GetBrushState_Args Deserialize(FlatBufferReader reader)
        {
            return new GetBrushState_Args
            {
                RoomName = reader.ReadString(0),
            };
        }
    }
}
