using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated
{
    /// <summary>Auto-generated arguments for method 'account.connect'.</summary>
    public sealed class Connect_Args : IRpcSerializable<Connect_Args>
    {
        /// <summary>Server URL to connect to.</summary>
        public string? ServerUrl { get; set; }

        public Connect_Args() {}

        public static IRpcSerializer<Connect_Args> Serializer { get; } = new Connect_Args__Serializer();

        private sealed class Connect_Args__Serializer : IRpcSerializer<Connect_Args>
        {
            public RpcBuffer Serialize(Connect_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, Connect_Args value)
            {
                if (value.ServerUrl is not null) writer.WriteString(0, value.ServerUrl);
            }

            public Connect_Args Deserialize(FlatBufferReader reader)
            {
                var obj = new Connect_Args();
                obj.ServerUrl = reader.ReadString(0);
                return obj;
            }
        }
    }
}
