using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// One script of the shared script library.
/// </summary>
public class ScriptAssetDto : IRpcSerializable<ScriptAssetDto>
{
	public string Id { get; set; } = "";
	public string Name { get; set; } = "";
	public string Content { get; set; } = "";
	public IList<ScriptVariableDto> Variables { get; set; } = [];

	public static IRpcSerializer<ScriptAssetDto> Serializer { get; } = new ScriptAssetDto__Serializer();
	private sealed class ScriptAssetDto__Serializer : IRpcSerializer<ScriptAssetDto>
	{
		public RpcBuffer Serialize(ScriptAssetDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			// Four slots, 0 to 3, matching WriteFields and Deserialize.
			return __b.Finish(4);
		}

		public void WriteFields(FlatBufferWriter writer, ScriptAssetDto value)
		{
			writer.WriteString(0, value.Id);
			writer.WriteString(1, value.Name);
			writer.WriteString(2, value.Content);
			// Each variable is a nested table written by ScriptVariableDto's own WriteFields, so
			// its inner layout follows that type's slots.
			writer.WriteTableVector<ScriptVariableDto>(3, value.Variables, (w, v) => ScriptVariableDto.Serializer.WriteFields(w, v));
		}

		public ScriptAssetDto Deserialize(FlatBufferReader reader)
		{
			var result = new ScriptAssetDto();
			result.Id = reader.ReadString(0) ?? "";
			result.Name = reader.ReadString(1) ?? "";
			result.Content = reader.ReadString(2) ?? "";
			// An absent vector becomes an empty list, so Variables is never null after reading.
			result.Variables = reader.ReadTableVector<ScriptVariableDto>(3, r => ScriptVariableDto.Serializer.Deserialize(r)) ?? new List<ScriptVariableDto>();
			return result;
		}
	}
}
