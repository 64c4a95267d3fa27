using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// A compile error of a script; LineNumber 0 means no line.
/// </summary>
public class ScriptErrorDto : IRpcSerializable<ScriptErrorDto>
{
	public string ScriptName { get; set; } = "";
	public string Message { get; set; } = "";
	public int LineNumber { get; set; }

	public static IRpcSerializer<ScriptErrorDto> Serializer { get; } = new ScriptErrorDto__Serializer();
	private sealed class ScriptErrorDto__Serializer : IRpcSerializer<ScriptErrorDto>
	{
		public RpcBuffer Serialize(ScriptErrorDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			// Three slots, 0 to 2. Writer and reader must use the same indices.
			return __b.Finish(3);
		}

		public void WriteFields(FlatBufferWriter writer, ScriptErrorDto value)
		{
			writer.WriteString(0, value.ScriptName);
			writer.WriteString(1, value.Message);
			writer.WriteInt(2, value.LineNumber);
		}

		public ScriptErrorDto Deserialize(FlatBufferReader reader)
		{
			var result = new ScriptErrorDto();
			result.ScriptName = reader.ReadString(0) ?? "";
			result.Message = reader.ReadString(1) ?? "";
			// An int left unset stays 0, which the summary defines as "no line".
			result.LineNumber = reader.ReadInt(2);
			return result;
		}
	}
}
