using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// The value of a script variable; Type names the field that holds it.
/// </summary>
public class ScriptVariableValueDto : IRpcSerializable<ScriptVariableValueDto>
{
	/// <summary>
	/// Every field is written whatever Type says, so the unused fields travel with their current
	/// values.
	/// </summary>
	public ScriptVariableValueTypeDto Type { get; set; }
	public bool BoolValue { get; set; }
	public long IntValue { get; set; }
	public ulong UIntValue { get; set; }
	public double NumberValue { get; set; }
	public string? StringValue { get; set; }
	public Vec3Dto? Vec3Value { get; set; }
	public ColorValueDto? ColorValue { get; set; }
	public ScriptVariableValueTypeDto ArrayElementType { get; set; }
	public IList<ScriptVariableArrayItemDto> ArrayValues { get; set; } = [];

	public static IRpcSerializer<ScriptVariableValueDto> Serializer { get; } = new ScriptVariableValueDto__Serializer();
	private sealed class ScriptVariableValueDto__Serializer : IRpcSerializer<ScriptVariableValueDto>
	{
		public RpcBuffer Serialize(ScriptVariableValueDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			// Ten slots, 0 to 9.
			return __b.Finish(10);
		}

		public void WriteFields(FlatBufferWriter writer, ScriptVariableValueDto value)
		{
			// Both enums travel as ints and are cast back on read without a range check.
			writer.WriteInt(0, (int)value.Type);
			writer.WriteBool(1, value.BoolValue);
			writer.WriteLong(2, value.IntValue);
			writer.WriteULong(3, value.UIntValue);
			writer.WriteDouble(4, value.NumberValue);
			writer.WriteString(5, value.StringValue);
			writer.WriteTable(6, value.Vec3Value, (w, v) => Vec3Dto.Serializer.WriteFields(w, v));
			writer.WriteTable(7, value.ColorValue, (w, v) => ColorValueDto.Serializer.WriteFields(w, v));
			// ArrayElementType is separate from each item's own Type. Both are sent.
			writer.WriteInt(8, (int)value.ArrayElementType);
			writer.WriteTableVector<ScriptVariableArrayItemDto>(9, value.ArrayValues, (w, v) => ScriptVariableArrayItemDto.Serializer.WriteFields(w, v));
		}

		public ScriptVariableValueDto Deserialize(FlatBufferReader reader)
		{
			var result = new ScriptVariableValueDto();
			result.Type = (ScriptVariableValueTypeDto)reader.ReadInt(0);
			result.BoolValue = reader.ReadBool(1);
			result.IntValue = reader.ReadLong(2);
			result.UIntValue = reader.ReadULong(3);
			result.NumberValue = reader.ReadDouble(4);
			result.StringValue = reader.ReadString(5);
			result.Vec3Value = reader.ReadTable(6, r => Vec3Dto.Serializer.Deserialize(r));
			result.ColorValue = reader.ReadTable(7, r => ColorValueDto.Serializer.Deserialize(r));
			result.ArrayElementType = (ScriptVariableValueTypeDto)reader.ReadInt(8);
			// An absent vector becomes an empty list, so ArrayValues is never null after reading.
			result.ArrayValues = reader.ReadTableVector<ScriptVariableArrayItemDto>(9, r => ScriptVariableArrayItemDto.Serializer.Deserialize(r)) ?? new List<ScriptVariableArrayItemDto>();
			return result;
		}
	}
}
