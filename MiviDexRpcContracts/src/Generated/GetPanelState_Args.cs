namespace MiviDex.Rpc.Contracts.Generated;

/// <summary>
/// Argument wrapper for caster.get_panel_state, carrying the room name in slot 0.
/// </summary>
public sealed class GetPanelState_Args : IRpcSerializable<GetPanelState_Args>
{
    /// <summary>
    /// null! is only for the compiler. RoomName is null until it is assigned or read from slot 0.
    /// </summary>
    public string RoomName { get; set; } = null!;

    public static IRpcSerializer<GetPanelState_Args> Serializer { get; } = new GetPanelState__Serializer();
    sealed class GetPanelState__Serializer : IRpcSerializer<GetPanelState_Args>
    {
        public RpcBuffer Serialize(GetPanelState_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // One slot is written, hence the count of 1.
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, GetPanelState_Args value)
        {
            writer.WriteString(0, value.RoomName);
        }

        public GetPanelState_Args Deserialize(FlatBufferReader reader)
        {
            return new GetPanelState_Args
            {
                RoomName = reader.ReadString(0),
            };
        }
    }
}
