using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated
{
    /// <summary>Auto-generated arguments for method 'account.join_room'.</summary>
    public sealed class JoinRoom_Args : IRpcSerializable<JoinRoom_Args>
    {
        /// <summary>Room name to join or create.</summary>
        public string? RoomName { get; set; }

        /// <summary>Password for the room.</summary>
        public string? Password { get; set; }

        /// <summary>Display name of the client.</summary>
        public string? ClientName { get; set; }

        /// <summary>Whether this join request is for a host-style room session.</summary>
        public bool IsHost { get; set; }

        public JoinRoom_Args() {}

        public static IRpcSerializer<JoinRoom_Args> Serializer { get; } = new JoinRoom_Args__Serializer();

        private sealed class JoinRoom_Args__Serializer : IRpcSerializer<JoinRoom_Args>
        {
            public RpcBuffer Serialize(JoinRoom_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(4);
            }

            public void WriteFields(FlatBufferWriter writer, JoinRoom_Args value)
            {
                writer.WriteString(0, value.RoomName!);
                if (value.Password is not null) writer.WriteString(1, value.Password);
                if (value.ClientName is not null) writer.WriteString(2, value.ClientName);
                writer.WriteBool(3, value.IsHost);
            }

            public JoinRoom_Args Deserialize(FlatBufferReader reader)
            {
                var obj = new JoinRoom_Args();
                obj.RoomName = reader.ReadString(0)!;
                obj.Password = reader.ReadString(1);
                obj.ClientName = reader.ReadString(2);
                obj.IsHost = reader.ReadBool(3);
                return obj;
            }
        }
    }
}
