using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// A value an entity gives one script variable.
/// </summary>
public class ScriptVariableOverrideDto : IRpcSerializable<ScriptVariableOverrideDto>
{
	public string Name { get; set; } = "";
	public ScriptVariableValueDto Value { get; set; } = new();

	public static IRpcSerializer<ScriptVariableOverrideDto> Serializer { get; } = new ScriptVariableOverrideDto__Serializer();
	private sealed class ScriptVariableOverrideDto__Serializer : IRpcSerializer<ScriptVariableOverrideDto>
	{
		public RpcBuffer Serialize(ScriptVariableOverrideDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			return __b.Finish(2);
		}

		public void WriteFields(FlatBufferWriter writer, ScriptVariableOverrideDto value)
		{
			writer.WriteString(0, value.Name);
			// Value is a nested table with ScriptVariableValueDto's ten slots, so an override has
			// the same shape as a default value.
			writer.WriteTable(1, value.Value, (w, v) => ScriptVariableValueDto.Serializer.WriteFields(w, v));
		}

		public ScriptVariableOverrideDto Deserialize(FlatBufferReader reader)
		{
			var result = new ScriptVariableOverrideDto();
			result.Name = reader.ReadString(0) ?? "";
			// The fallback keeps Value non-null after reading, as the initializer does for new
			// instances.
			result.Value = reader.ReadTable(1, r => ScriptVariableValueDto.Serializer.Deserialize(r)) ?? new();
			return result;
		}
	}
}
