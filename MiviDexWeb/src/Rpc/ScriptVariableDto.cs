using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// A variable a script declares, with its default value.
/// </summary>
public class ScriptVariableDto : IRpcSerializable<ScriptVariableDto>
{
	public string Name { get; set; } = "";
	public ScriptVariableValueDto DefaultValue { get; set; } = new();
	public string? EnumType { get; set; }
	public IList<ScriptVariableEnumOptionDto> EnumOptions { get; set; } = [];

	public static IRpcSerializer<ScriptVariableDto> Serializer { get; } = new ScriptVariableDto__Serializer();
	private sealed class ScriptVariableDto__Serializer : IRpcSerializer<ScriptVariableDto>
	{
		public RpcBuffer Serialize(ScriptVariableDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			// Four slots, 0 to 3.
			return __b.Finish(4);
		}

		public void WriteFields(FlatBufferWriter writer, ScriptVariableDto value)
		{
			writer.WriteString(0, value.Name);
			writer.WriteTable(1, value.DefaultValue, (w, v) => ScriptVariableValueDto.Serializer.WriteFields(w, v));
			writer.WriteString(2, value.EnumType);
			writer.WriteTableVector<ScriptVariableEnumOptionDto>(3, value.EnumOptions, (w, v) => ScriptVariableEnumOptionDto.Serializer.WriteFields(w, v));
		}

		public ScriptVariableDto Deserialize(FlatBufferReader reader)
		{
			var result = new ScriptVariableDto();
			result.Name = reader.ReadString(0) ?? "";
			// A missing table gives a fresh value, so DefaultValue is never null. Its Type is then
			// the enum's zero value.
			result.DefaultValue = reader.ReadTable(1, r => ScriptVariableValueDto.Serializer.Deserialize(r)) ?? new();
			// EnumType stays null when absent. Only EnumOptions is replaced by an empty list.
			result.EnumType = reader.ReadString(2);
			result.EnumOptions = reader.ReadTableVector<ScriptVariableEnumOptionDto>(3, r => ScriptVariableEnumOptionDto.Serializer.Deserialize(r)) ?? new List<ScriptVariableEnumOptionDto>();
			return result;
		}
	}
}
