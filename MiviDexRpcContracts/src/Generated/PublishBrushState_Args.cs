namespace MiviDex.Rpc.Contracts.Generated;

/// <summary>
/// Argument wrapper for brush.publish_brush_state; the brush state is a nested table in slot 0.
/// </summary>
public sealed class PublishBrushState_Args : IRpcSerializable<PublishBrushState_Args>
{
    /// <summary>
    /// default! leaves State null until it is assigned or deserialized.
    /// </summary>
    public BrushStateDto State { get; set; } = default!;

    public static IRpcSerializer<PublishBrushState_Args> Serializer { get; } = new PublishBrushState__Serializer();
    sealed class PublishBrushState__Serializer : IRpcSerializer<PublishBrushState_Args>
    {
        public RpcBuffer Serialize(PublishBrushState_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, PublishBrushState_Args value)
        {
            // The state's fields go into this same writer through WriteFields, so the state is
            // nested inside this buffer rather than serialized as a separate one.
            writer.WriteTable<BrushStateDto>(0, value.State, (w, v) => BrushStateDto.Serializer.WriteFields(w, v));
        }

        public PublishBrushState_Args Deserialize(FlatBufferReader reader)
        {
            return new PublishBrushState_Args
            {
                State = reader.ReadTable<BrushStateDto>(0, r => BrushStateDto.Serializer.Deserialize(r)),
            };
        }
    }
}
