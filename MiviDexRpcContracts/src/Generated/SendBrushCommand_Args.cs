namespace MiviDex.Rpc.Contracts.Generated;

/// <summary>
/// Argument wrapper for brush.send_brush_command; the command is a nested table in slot 0.
/// </summary>
public sealed class SendBrushCommand_Args : IRpcSerializable<SendBrushCommand_Args>
{
    /// <summary>
    /// default! means Cmd is null until it is assigned or deserialized.
    /// </summary>
    public BrushCommandDto Cmd { get; set; } = default!;

    public static IRpcSerializer<SendBrushCommand_Args> Serializer { get; } = new SendBrushCommand__Serializer();
    sealed class SendBrushCommand__Serializer : IRpcSerializer<SendBrushCommand_Args>
    {
        public RpcBuffer Serialize(SendBrushCommand_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, SendBrushCommand_Args value)
        {
            // The command's fields are written into this writer through WriteFields, which nests
            // the command as a table in slot 0.
            writer.WriteTable<BrushCommandDto>(0, value.Cmd, (w, v) => BrushCommandDto.Serializer.WriteFields(w, v));
        }

        public SendBrushCommand_Args Deserialize(FlatBufferReader reader)
        {
            return new SendBrushCommand_Args
            {
                Cmd = reader.ReadTable<BrushCommandDto>(0, r => BrushCommandDto.Serializer.Deserialize(r)),
            };
        }
    }
}
