using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// One named value of an enum script variable.
/// </summary>
public class ScriptVariableEnumOptionDto : IRpcSerializable<ScriptVariableEnumOptionDto>
{
	public string Name { get; set; } = "";
	public long Value { get; set; }

	public static IRpcSerializer<ScriptVariableEnumOptionDto> Serializer { get; } = new ScriptVariableEnumOptionDto__Serializer();
	private sealed class ScriptVariableEnumOptionDto__Serializer : IRpcSerializer<ScriptVariableEnumOptionDto>
	{
		public RpcBuffer Serialize(ScriptVariableEnumOptionDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			// Two slots: 0 is Name, 1 is Value.
			return __b.Finish(2);
		}

		public void WriteFields(FlatBufferWriter writer, ScriptVariableEnumOptionDto value)
		{
			writer.WriteString(0, value.Name);
			// Value is written as a 64-bit long, so options keep the full long range.
			writer.WriteLong(1, value.Value);
		}

		public ScriptVariableEnumOptionDto Deserialize(FlatBufferReader reader)
		{
			var result = new ScriptVariableEnumOptionDto();
			result.Name = reader.ReadString(0) ?? "";
			result.Value = reader.ReadLong(1);
			return result;
		}
	}
}
