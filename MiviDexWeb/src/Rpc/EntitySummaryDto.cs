using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// One entity as a scene lists it; a ParentId of 0 means no parent.
/// </summary>
public class EntitySummaryDto : IRpcSerializable<EntitySummaryDto>
{
	public uint Id { get; set; }
	public string? Name { get; set; }
	public bool Visible { get; set; }
	public string Type { get; set; } = "";
	public uint ParentId { get; set; }

	public static IRpcSerializer<EntitySummaryDto> Serializer { get; } = new EntitySummaryDto__Serializer();
	private sealed class EntitySummaryDto__Serializer : IRpcSerializer<EntitySummaryDto>
	{
		public RpcBuffer Serialize(EntitySummaryDto value)
		{
			FlatBufferWriter __b = new FlatBufferWriter();
			WriteFields(__b, value);
			// The 5 is the field count for slots 0–4. A new field needs the next slot and a larger
			// count.
			return __b.Finish(5);
		}

		public void WriteFields(FlatBufferWriter writer, EntitySummaryDto value)
		{
			writer.WriteUInt(0, value.Id);
			writer.WriteString(1, value.Name);
			writer.WriteBool(2, value.Visible);
			writer.WriteString(3, value.Type);
			writer.WriteUInt(4, value.ParentId);
		}

		public EntitySummaryDto Deserialize(FlatBufferReader reader)
		{
			var result = new EntitySummaryDto();
			result.Id = reader.ReadUInt(0);
			// Name stays null when absent, while Type below falls back to an empty string, so Type
			// is never null after deserialization.
			result.Name = reader.ReadString(1);
			result.Visible = reader.ReadBool(2);
			result.Type = reader.ReadString(3) ?? "";
			result.ParentId = reader.ReadUInt(4);
			return result;
		}
	}
}
