using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

public partial class EntityComponentsResultDto
{
    public static IRpcSerializer<EntityComponentsResultDto> Serializer { get; } = new EntityComponentsResultDto__Serializer();

    private sealed class EntityComponentsResultDto__Serializer : IRpcSerializer<EntityComponentsResultDto>
    {
        public RpcBuffer Serialize(EntityComponentsResultDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The 2 is the field count for slots 0 and 1. Keep it in step with WriteFields.
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, EntityComponentsResultDto value)
        {
            writer.WriteUInt(0, value.EntityId);
            writer.WriteTableVector(1, value.Components, (writer, value) => ComponentDto.Serializer.WriteFields(writer, value));
        }

        public EntityComponentsResultDto Deserialize(FlatBufferReader reader)
        {
            var value = new EntityComponentsResultDto();
            value.EntityId = reader.ReadUInt(0);
            // An absent vector is read as an empty list, so Components is never null after
            // deserialization.
            value.Components = reader.ReadTableVector(1, reader => ComponentDto.Serializer.Deserialize(reader)) ?? new List<ComponentDto>();
            return value;
        }
    }
}
