using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// One scene as the scene list shows it.
/// </summary>
public class SceneSummaryDto : IRpcSerializable<SceneSummaryDto>
{
	public uint SceneId { get; set; }
	public string Name { get; set; } = "";
	public bool IsActive { get; set; }
	public bool Editable { get; set; }
	public int ZOrder { get; set; }
	public int EntityCount { get; set; }

	public static IRpcSerializer<SceneSummaryDto> Serializer { get; } = new SceneSummaryDto__Serializer();
	private sealed class SceneSummaryDto__Serializer : IRpcSerializer<SceneSummaryDto>
	{
		public RpcBuffer Serialize(SceneSummaryDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			// Finish takes the slot count: six, for slots 0 to 5 in WriteFields. A new field needs
			// the next slot and a larger count here.
			return __b.Finish(6);
		}

		public void WriteFields(FlatBufferWriter writer, SceneSummaryDto value)
		{
			writer.WriteUInt(0, value.SceneId);
			writer.WriteString(1, value.Name);
			writer.WriteBool(2, value.IsActive);
			writer.WriteBool(3, value.Editable);
			writer.WriteInt(4, value.ZOrder);
			writer.WriteInt(5, value.EntityCount);
		}

		public SceneSummaryDto Deserialize(FlatBufferReader reader)
		{
			var result = new SceneSummaryDto();
			result.SceneId = reader.ReadUInt(0);
			// ReadString may return null, so Name falls back to "" and never ends up null after
			// reading.
			result.Name = reader.ReadString(1) ?? "";
			result.IsActive = reader.ReadBool(2);
			result.Editable = reader.ReadBool(3);
			result.ZOrder = reader.ReadInt(4);
			result.EntityCount = reader.ReadInt(5);
			return result;
		}
	}
}
