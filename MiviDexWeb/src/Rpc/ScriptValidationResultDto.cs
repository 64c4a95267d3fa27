using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Result of the ValidateScript action; LineNumber 0 means no line.
/// </summary>
public class ScriptValidationResultDto : IRpcSerializable<ScriptValidationResultDto>
{
	public bool Valid { get; set; }
	public string Message { get; set; } = "";
	public int LineNumber { get; set; }

	public static IRpcSerializer<ScriptValidationResultDto> Serializer { get; } = new ScriptValidationResultDto__Serializer();
	private sealed class ScriptValidationResultDto__Serializer : IRpcSerializer<ScriptValidationResultDto>
	{
		public RpcBuffer Serialize(ScriptValidationResultDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			// Three slots, 0 to 2, matching the reads in Deserialize.
			return __b.Finish(3);
		}

		public void WriteFields(FlatBufferWriter writer, ScriptValidationResultDto value)
		{
			writer.WriteBool(0, value.Valid);
			writer.WriteString(1, value.Message);
			writer.WriteInt(2, value.LineNumber);
		}

		public ScriptValidationResultDto Deserialize(FlatBufferReader reader)
		{
			var result = new ScriptValidationResultDto();
			// Read indices mirror WriteFields: 0 is Valid, 1 is Message, 2 is LineNumber. A
			// LineNumber of 0 means no line.
			result.Valid = reader.ReadBool(0);
			result.Message = reader.ReadString(1) ?? "";
			result.LineNumber = reader.ReadInt(2);
			return result;
		}
	}
}
