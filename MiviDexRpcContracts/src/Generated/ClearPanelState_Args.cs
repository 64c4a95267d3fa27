namespace MiviDex.Rpc.Contracts.Generated;

/// <summary>
/// Argument wrapper for caster.clear_panel_state, carrying the room name in slot 0.
/// </summary>
public sealed class ClearPanelState_Args : IRpcSerializable<ClearPanelState_Args>
{
    /// <summary>
    /// null! only quiets the compiler. The name is null until assigned or read back from slot 0.
    /// </summary>
    public string RoomName { get; set; } = null!;

    public static IRpcSerializer<ClearPanelState_Args> Serializer { get; } = new ClearPanelState__Serializer();
    sealed class ClearPanelState__Serializer : IRpcSerializer<ClearPanelState_Args>
    {
        public RpcBuffer Serialize(ClearPanelState_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The count 1 matches the single slot written by WriteFields.
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, ClearPanelState_Args value)
        {
            writer.WriteString(0, value.RoomName);
        }

        public ClearPanelState_Args Deserialize(FlatBufferReader reader)
        {
            return new ClearPanelState_Args
            {
                RoomName = reader.ReadString(0),
            };
        }
    }
}
