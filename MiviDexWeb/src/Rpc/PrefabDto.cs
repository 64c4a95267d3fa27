using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// A saved entity that can be placed again; CreatedAt is an ISO 8601 time.
/// </summary>
public class PrefabDto : IRpcSerializable<PrefabDto>
{
	public string Id { get; set; } = "";
	public string Name { get; set; } = "";
	public string EntityDataJson { get; set; } = "";
	public string CreatedAt { get; set; } = "";

	public static IRpcSerializer<PrefabDto> Serializer { get; } = new PrefabDto__Serializer();
	private sealed class PrefabDto__Serializer : IRpcSerializer<PrefabDto>
	{
		public RpcBuffer Serialize(PrefabDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			// Four slots, 0 to 3, as WriteFields writes them; the count rises with any new field.
			return __b.Finish(4);
		}

		public void WriteFields(FlatBufferWriter writer, PrefabDto value)
		{
			writer.WriteString(0, value.Id);
			writer.WriteString(1, value.Name);
			writer.WriteString(2, value.EntityDataJson);
			writer.WriteString(3, value.CreatedAt);
		}

		public PrefabDto Deserialize(FlatBufferReader reader)
		{
			// Each string read falls back to an empty string, which keeps the non-null defaults
			// the properties declare.
			var result = new PrefabDto();
			result.Id = reader.ReadString(0) ?? "";
			result.Name = reader.ReadString(1) ?? "";
			result.EntityDataJson = reader.ReadString(2) ?? "";
			result.CreatedAt = reader.ReadString(3) ?? "";
			return result;
		}
	}
}
