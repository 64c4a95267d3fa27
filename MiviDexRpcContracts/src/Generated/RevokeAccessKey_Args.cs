namespace MiviDex.Rpc.Contracts.Generated;

/// <summary>
/// Argument wrapper for caster.revoke_access_key: the room name in slot 0 and the key in slot 1.
/// </summary>
public sealed class RevokeAccessKey_Args : IRpcSerializable<RevokeAccessKey_Args>
{
    public string RoomName { get; set; } = null!;
    /// <summary>
    /// null! only quiets the nullable warning. Both strings stay null until they are set or read.
    /// </summary>
    public string AccessKey { get; set; } = null!;

    public static IRpcSerializer<RevokeAccessKey_Args> Serializer { get; } = new RevokeAccessKey__Serializer();
    sealed class RevokeAccessKey__Serializer : IRpcSerializer<RevokeAccessKey_Args>
    {
        public RpcBuffer Serialize(RevokeAccessKey_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Two slots, 0 and 1, are written, so the count is 2.
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, RevokeAccessKey_Args value)
        {
            writer.WriteString(0, value.RoomName);
            // The room name must stay in slot 0 and the key in slot 1. Deserialize reads them back
            // by these indexes.
            writer.WriteString(1, value.AccessKey);
        }

        public RevokeAccessKey_Args Deserialize(FlatBufferReader reader)
        {
            return new RevokeAccessKey_Args
            {
                RoomName = reader.ReadString(0),
                AccessKey = reader.ReadString(1),
            };
        }
    }
}
