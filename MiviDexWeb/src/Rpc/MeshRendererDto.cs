/*
 * Carries a mesh renderer's state for RPC. It holds optional model, texture and animation names,
 * direct playback values (time, speed, loop, playing), and a state machine made of a flag, an
 * entry state name and lists of AnimationStateDto and AnimationTransitionDto. Each list element is
 * written by that element type's own WriteFields into a table vector. On read, a missing list is
 * replaced by an empty one, so both list properties are non-null after Deserialize. The three
 * asset and animation names stay null when absent.
 */
using System.Collections.Generic;

using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

public class MeshRendererDto : IRpcSerializable<MeshRendererDto>
{
    public string? ModelAsset { get; set; }
    public string? TextureAsset { get; set; }
    public string? AnimationName { get; set; }
    public float AnimationTime { get; set; }
    public float AnimationSpeed { get; set; } = 1.0f;
    public bool AnimationLoop { get; set; } = true;
    public bool AnimationPlaying { get; set; } = true;
    public bool StateMachineEnabled { get; set; }
    public string EntryState { get; set; } = "";
    /// <summary>
    /// Both lists start out empty rather than null, which lets WriteFields pass them to
    /// WriteTableVector without a check.
    /// </summary>
    public IList<AnimationStateDto> AnimationStates { get; set; } = new List<AnimationStateDto>();
    public IList<AnimationTransitionDto> AnimationTransitions { get; set; } = new List<AnimationTransitionDto>();

    private sealed class MeshRendererDto__Serializer : IRpcSerializer<MeshRendererDto>
    {
        public RpcBuffer Serialize(MeshRendererDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 11 matches slots 0–10 written in WriteFields.
            return writer.Finish(11);
        }

        public void WriteFields(FlatBufferWriter writer, MeshRendererDto value)
        {
            // The three nullable names are each left out of their slot when null. EntryState, by
            // contrast, is always written.
            if (value.ModelAsset is not null)
                writer.WriteString(0, value.ModelAsset);
            if (value.TextureAsset is not null)
                writer.WriteString(1, value.TextureAsset);
            if (value.AnimationName is not null)
                writer.WriteString(2, value.AnimationName);
            // Numeric and boolean fields are written even when they hold their defaults, for
            // example speed 1.0 and loop true.
            writer.WriteFloat(3, value.AnimationTime);
            writer.WriteFloat(4, value.AnimationSpeed);
            writer.WriteBool(5, value.AnimationLoop);
            writer.WriteBool(6, value.AnimationPlaying);
            writer.WriteBool(7, value.StateMachineEnabled);
            writer.WriteString(8, value.EntryState);
            // Each state and transition is written through that type's WriteFields, keeping its
            // slot layout inside this table.
            writer.WriteTableVector(9, value.AnimationStates, (writer, value) => AnimationStateDto.Serializer.WriteFields(writer, value));
            writer.WriteTableVector(10, value.AnimationTransitions, (writer, value) => AnimationTransitionDto.Serializer.WriteFields(writer, value));
        }

        public MeshRendererDto Deserialize(FlatBufferReader reader)
        {
            var value = new MeshRendererDto();
            value.ModelAsset = reader.ReadString(0);
            value.TextureAsset = reader.ReadString(1);
            value.AnimationName = reader.ReadString(2);
            value.AnimationTime = reader.ReadFloat(3);
            value.AnimationSpeed = reader.ReadFloat(4);
            value.AnimationLoop = reader.ReadBool(5);
            value.AnimationPlaying = reader.ReadBool(6);
            value.StateMachineEnabled = reader.ReadBool(7);
            value.EntryState = reader.ReadString(8);
            // If ReadTableVector yields null for slot 9, an empty list is put in its place, so
            // code reading AnimationStates never has to check for null.
            value.AnimationStates = reader.ReadTableVector(9, reader => AnimationStateDto.Serializer.Deserialize(reader)) ?? new List<AnimationStateDto>();
            value.AnimationTransitions = reader.ReadTableVector(10, reader => AnimationTransitionDto.Serializer.Deserialize(reader)) ?? new List<AnimationTransitionDto>();
            return value;
        }
    }

    public static IRpcSerializer<MeshRendererDto> Serializer { get; } = new MeshRendererDto__Serializer();
}
