using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// One scene with its entities and the shared script library.
/// </summary>
public class SceneDetailDto : IRpcSerializable<SceneDetailDto>
{
	public uint SceneId { get; set; }
	public string Name { get; set; } = "";
	public bool IsActive { get; set; }
	public bool Editable { get; set; }
	public int ZOrder { get; set; }
	/// <summary>
	/// EntityCount is filled apart from Entities and can exceed it: a detail built for a single
	/// entity still carries the scene's full count.
	/// </summary>
	public int EntityCount { get; set; }
	public IList<EntitySummaryDto> Entities { get; set; } = [];
	public IList<ScriptAssetDto> ScriptLibrary { get; set; } = [];

	public static IRpcSerializer<SceneDetailDto> Serializer { get; } = new SceneDetailDto__Serializer();
	private sealed class SceneDetailDto__Serializer : IRpcSerializer<SceneDetailDto>
	{
		public RpcBuffer Serialize(SceneDetailDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			return __b.Finish(8);
		}

		public void WriteFields(FlatBufferWriter writer, SceneDetailDto value)
		{
			writer.WriteUInt(0, value.SceneId);
			writer.WriteString(1, value.Name);
			writer.WriteBool(2, value.IsActive);
			writer.WriteBool(3, value.Editable);
			writer.WriteInt(4, value.ZOrder);
			writer.WriteInt(5, value.EntityCount);
			// Entity and script elements are written through their own type's WriteFields, so
			// their slot layout belongs to that type, not to this table.
			writer.WriteTableVector<EntitySummaryDto>(6, value.Entities, (w, v) => EntitySummaryDto.Serializer.WriteFields(w, v));
			writer.WriteTableVector<ScriptAssetDto>(7, value.ScriptLibrary, (w, v) => ScriptAssetDto.Serializer.WriteFields(w, v));
		}

		public SceneDetailDto Deserialize(FlatBufferReader reader)
		{
			var result = new SceneDetailDto();
			result.SceneId = reader.ReadUInt(0);
			result.Name = reader.ReadString(1) ?? "";
			result.IsActive = reader.ReadBool(2);
			result.Editable = reader.ReadBool(3);
			result.ZOrder = reader.ReadInt(4);
			result.EntityCount = reader.ReadInt(5);
			// A missing vector reads as an empty list, never null, matching the property defaults.
			result.Entities = reader.ReadTableVector<EntitySummaryDto>(6, r => EntitySummaryDto.Serializer.Deserialize(r)) ?? new List<EntitySummaryDto>();
			result.ScriptLibrary = reader.ReadTableVector<ScriptAssetDto>(7, r => ScriptAssetDto.Serializer.Deserialize(r)) ?? new List<ScriptAssetDto>();
			return result;
		}
	}
}
