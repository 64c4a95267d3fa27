namespace MiviDex.Rpc.Contracts.Generated;

/// <summary>
/// Argument wrapper for caster.subscribe_panel_state, carrying the room name in slot 0.
/// </summary>
public sealed class SubscribePanelState_Args : IRpcSerializable<SubscribePanelState_Args>
{
    /// <summary>
    /// null! satisfies the compiler only. RoomName is null until it is assigned or read back.
    /// </summary>
    public string RoomName { get; set; } = null!;

    public static IRpcSerializer<SubscribePanelState_Args> Serializer { get; } = new SubscribePanelState__Serializer();
    sealed class SubscribePanelState__Serializer : IRpcSerializer<SubscribePanelState_Args>
    {
        public RpcBuffer Serialize(SubscribePanelState_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The single slot written gives a count of 1.
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, SubscribePanelState_Args value)
        {
            writer.WriteString(0, value.RoomName);
        }

        public SubscribePanelState_Args Deserialize(FlatBufferReader reader)
        {
            return new SubscribePanelState_Args
            {
                RoomName = reader.ReadString(0),
            };
        }
    }
}
