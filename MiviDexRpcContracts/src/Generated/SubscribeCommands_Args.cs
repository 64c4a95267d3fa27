namespace MiviDex.Rpc.Contracts.Generated;

/// <summary>
/// Argument wrapper for caster.subscribe_commands, carrying the room name in slot 0.
/// </summary>
public sealed class SubscribeCommands_Args : IRpcSerializable<SubscribeCommands_Args>
{
    /// <summary>
    /// null! only silences the warning. RoomName holds null until it is set or read from slot 0.
    /// </summary>
    public string RoomName { get; set; } = null!;

    public static IRpcSerializer<SubscribeCommands_Args> Serializer { get; } = new SubscribeCommands__Serializer();
    sealed class SubscribeCommands__Serializer : IRpcSerializer<SubscribeCommands_Args>
    {
        public RpcBuffer Serialize(SubscribeCommands_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // One string in slot 0, so Finish gets 1.
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, SubscribeCommands_Args value)
        {
            writer.WriteString(0, value.RoomName);
        }

        public SubscribeCommands_Args Deserialize(FlatBufferReader reader)
        {
            return new SubscribeCommands_Args
            {
                RoomName = reader.ReadString(0),
            };
        }
    }
}
