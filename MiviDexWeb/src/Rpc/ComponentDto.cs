/*
 * Bundles a Kind byte with a set of optional sub-tables for RPC transport: transform, visibility,
 * edit state, a list of script entries, and text, decal, mesh, stream and sprite payloads.
 * Serialization always writes Kind, but writes each sub-table only when its property is non-null.
 * The nested fields are handed to that child type's static Serializer.WriteFields, so each child
 * is written into one table slot of this one. Deserialize reads every slot from 0 to 9 back
 * through the matching child Serializer.Deserialize. This code sets no rule linking Kind to which
 * sub-tables are present, so any mix of them can travel together.
 */
using System.Collections.Generic;

using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

public class ComponentDto : IRpcSerializable<ComponentDto>
{
    public byte Kind { get; set; }
    public TransformDto? Transform { get; set; }
    public VisibilityDto? Visibility { get; set; }
    public EditStateDto? EditState { get; set; }
    public IList<ScriptEntryDto>? Scripts { get; set; }
    public TextRendererDto? TextRenderer { get; set; }
    public DecalProjectorDto? DecalProjector { get; set; }
    public MeshRendererDto? MeshRenderer { get; set; }
    public StreamSourceDto? StreamSource { get; set; }
    public SpriteRendererDto? SpriteRenderer { get; set; }

    private sealed class ComponentDto__Serializer : IRpcSerializer<ComponentDto>
    {
        public RpcBuffer Serialize(ComponentDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 10 covers slots 0–9: Kind plus nine optional sub-tables.
            return writer.Finish(10);
        }

        public void WriteFields(FlatBufferWriter writer, ComponentDto value)
        {
            // Kind is written every time, even when it is zero.
            writer.WriteByte(0, value.Kind);
            // A null sub-table is skipped and its slot is left unwritten. Inside each lambda,
            // writer and value are the callback's own parameters supplied by WriteTable, and they
            // shadow the outer ones.
            if (value.Transform is not null)
                writer.WriteTable(1, value.Transform, (writer, value) => TransformDto.Serializer.WriteFields(writer, value));
            if (value.Visibility is not null)
                writer.WriteTable(2, value.Visibility, (writer, value) => VisibilityDto.Serializer.WriteFields(writer, value));
            if (value.EditState is not null)
                writer.WriteTable(3, value.EditState, (writer, value) => EditStateDto.Serializer.WriteFields(writer, value));
            // Only a null Scripts list is skipped. An empty list still goes to WriteTableVector,
            // so on the write side null and empty are kept apart.
            if (value.Scripts is not null)
                writer.WriteTableVector(4, value.Scripts, (writer, value) => ScriptEntryDto.Serializer.WriteFields(writer, value));
            if (value.TextRenderer is not null)
                writer.WriteTable(5, value.TextRenderer, (writer, value) => TextRendererDto.Serializer.WriteFields(writer, value));
            if (value.DecalProjector is not null)
                writer.WriteTable(6, value.DecalProjector, (writer, value) => DecalProjectorDto.Serializer.WriteFields(writer, value));
            if (value.MeshRenderer is not null)
                writer.WriteTable(7, value.MeshRenderer, (writer, value) => MeshRendererDto.Serializer.WriteFields(writer, value));
            if (value.StreamSource is not null)
                writer.WriteTable(8, value.StreamSource, (writer, value) => StreamSourceDto.Serializer.WriteFields(writer, value));
            if (value.SpriteRenderer is not null)
                writer.WriteTable(9, value.SpriteRenderer, (writer, value) => SpriteRendererDto.Serializer.WriteFields(writer, value));
        }

        public ComponentDto Deserialize(FlatBufferReader reader)
        {
            var value = new ComponentDto();
            value.Kind = reader.ReadByte(0);
            // Each ReadTable call takes a callback that builds the child from the nested reader it
            // is given. The result is stored in a nullable property.
            value.Transform = reader.ReadTable(1, reader => TransformDto.Serializer.Deserialize(reader));
            value.Visibility = reader.ReadTable(2, reader => VisibilityDto.Serializer.Deserialize(reader));
            value.EditState = reader.ReadTable(3, reader => EditStateDto.Serializer.Deserialize(reader));
            // Unlike MeshRendererDto, this read substitutes no fallback list, so whatever
            // ReadTableVector returns is stored as is, including null.
            value.Scripts = reader.ReadTableVector(4, reader => ScriptEntryDto.Serializer.Deserialize(reader));
            value.TextRenderer = reader.ReadTable(5, reader => TextRendererDto.Serializer.Deserialize(reader));
            value.DecalProjector = reader.ReadTable(6, reader => DecalProjectorDto.Serializer.Deserialize(reader));
            value.MeshRenderer = reader.ReadTable(7, reader => MeshRendererDto.Serializer.Deserialize(reader));
            value.StreamSource = reader.ReadTable(8, reader => StreamSourceDto.Serializer.Deserialize(reader));
            value.SpriteRenderer = reader.ReadTable(9, reader => SpriteRendererDto.Serializer.Deserialize(reader));
            return value;
        }
    }

    /// <summary>
    /// One shared serializer instance per type. Parent tables reach the private nested class only
    /// through this property.
    /// </summary>
    public static IRpcSerializer<ComponentDto> Serializer { get; } = new ComponentDto__Serializer();
}
