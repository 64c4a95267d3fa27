using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class SetReleaseChannel_Args : IRpcSerializable<SetReleaseChannel_Args> {
	public string Channel { get; set; }
	public static IRpcSerializer<SetReleaseChannel_Args> Serializer { get; } = new SetReleaseChannel_Args__Serializer();
	private sealed class SetReleaseChannel_Args__Serializer : IRpcSerializer<SetReleaseChannel_Args> {
		public RpcBuffer Serialize(SetReleaseChannel_Args value) {
			var w = new FlatBufferWriter();
			WriteFields(w, value);
			return w.Finish(1);
		}
		public void WriteFields(FlatBufferWriter writer, SetReleaseChannel_Args value) {
			writer.WriteString(0, value.Channel);
		}
		public SetReleaseChannel_Args Deserialize(FlatBufferReader reader) {
			var result = new SetReleaseChannel_Args();
			result.Channel = reader.ReadString(0);
			return result;
		}
	}
}
