namespace MiviDex.Rpc.Contracts.Generated;

/// <summary>
/// Argument wrapper for caster.send_command; the command is a nested table in slot 0.
/// </summary>
public sealed class SendCommand_Args : IRpcSerializable<SendCommand_Args>
{
    /// <summary>
    /// Cmd is null until it is assigned or read back. default! only silences the compiler.
    /// </summary>
    public CasterCommandDto Cmd { get; set; } = default!;

    public static IRpcSerializer<SendCommand_Args> Serializer { get; } = new SendCommand__Serializer();
    sealed class SendCommand__Serializer : IRpcSerializer<SendCommand_Args>
    {
        public RpcBuffer Serialize(SendCommand_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, SendCommand_Args value)
        {
            // WriteFields, not Serialize, puts the command inside this buffer as a nested table.
            writer.WriteTable<CasterCommandDto>(0, value.Cmd, (w, v) => CasterCommandDto.Serializer.WriteFields(w, v));
        }

        public SendCommand_Args Deserialize(FlatBufferReader reader)
        {
            return new SendCommand_Args
            {
                Cmd = reader.ReadTable<CasterCommandDto>(0, r => CasterCommandDto.Serializer.Deserialize(r)),
            };
        }
    }
}
