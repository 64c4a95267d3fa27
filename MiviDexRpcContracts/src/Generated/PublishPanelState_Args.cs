namespace MiviDex.Rpc.Contracts.Generated;

/// <summary>
/// Argument wrapper for caster.publish_panel_state; the panel state is a nested table in slot 0.
/// </summary>
public sealed class PublishPanelState_Args : IRpcSerializable<PublishPanelState_Args>
{
    /// <summary>
    /// default! silences the warning. State is null until it is set or read back.
    /// </summary>
    public CasterPanelStateDto State { get; set; } = default!;

    public static IRpcSerializer<PublishPanelState_Args> Serializer { get; } = new PublishPanelState__Serializer();
    sealed class PublishPanelState__Serializer : IRpcSerializer<PublishPanelState_Args>
    {
        public RpcBuffer Serialize(PublishPanelState_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, PublishPanelState_Args value)
        {
            // Writing through WriteFields nests the panel state as a table inside this buffer.
            // Calling Serialize would produce a separate buffer instead.
            writer.WriteTable<CasterPanelStateDto>(0, value.State, (w, v) => CasterPanelStateDto.Serializer.WriteFields(w, v));
        }

        public PublishPanelState_Args Deserialize(FlatBufferReader reader)
        {
            return new PublishPanelState_Args
            {
                State = reader.ReadTable<CasterPanelStateDto>(0, r => CasterPanelStateDto.Serializer.Deserialize(r)),
            };
        }
    }
}
