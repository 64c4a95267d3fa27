/*
 * Defines the messages carried by the web RPC layer: script completion and agent requests, results
 * and jobs, stream negotiation and status, gizmo and HUD state, entity script lists, and vector
 * and quaternion values. Each message class exposes a static Serializer, which is an instance of a
 * private nested class. Its Serialize method creates a FlatBufferWriter, fills numbered field
 * slots in WriteFields, and calls Finish with the slot count. Deserialize reads the same slots
 * back from a FlatBufferReader. Composite messages pass the child type's WriteFields and
 * Deserialize to the writer's and reader's table and table-vector calls, so a whole tree goes into
 * one buffer. The slot numbers define the wire layout, not the order of the properties.
 */
using System.Collections.Generic;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Pairs two health parts, one in slot 0 and one in slot 1, each stored as a nested table written
/// by ScriptAiHealthPartDto's serializer.
/// </summary>
public class ScriptAiHealthDto : IRpcSerializable<ScriptAiHealthDto>
{
    /// <summary>
    /// Both parts start as fresh instances, so a message built in code has two populated nested
    /// tables even if the caller never assigns them.
    /// </summary>
    public ScriptAiHealthPartDto Agent { get; set; } = new();
    public ScriptAiHealthPartDto Completion { get; set; } = new();

    /// <summary>
    /// The serializer is created once per type and holds no fields of its own, because every
    /// Serialize call makes its own writer.
    /// </summary>
    public static IRpcSerializer<ScriptAiHealthDto> Serializer { get; } = new ScriptAiHealthDto__Serializer();

    private sealed class ScriptAiHealthDto__Serializer : IRpcSerializer<ScriptAiHealthDto>
    {
        /// <summary>
        /// Builds a standalone root buffer: a fresh writer, then this type's fields, then Finish
        /// with 2, which is the count of slots 0 and 1.
        /// </summary>
        public RpcBuffer Serialize(ScriptAiHealthDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(2);
        }

        /// <summary>
        /// The lambdas pass the same writer on to ScriptAiHealthPartDto's WriteFields, so each
        /// part's fields are placed inside a nested table of this buffer rather than in a separate
        /// RpcBuffer.
        /// </summary>
        public void WriteFields(FlatBufferWriter writer, ScriptAiHealthDto value)
        {
            writer.WriteTable(0, value.Agent, (root, nested) => ScriptAiHealthPartDto.Serializer.WriteFields(root, nested));
            writer.WriteTable(1, value.Completion, (root, nested) => ScriptAiHealthPartDto.Serializer.WriteFields(root, nested));
        }

        public ScriptAiHealthDto Deserialize(FlatBufferReader reader)
        {
            var value = new ScriptAiHealthDto();
            // ReadTable has no ?? fallback here, unlike the vector reads in later messages, so
            // each part holds exactly what the reader returns for its slot.
            value.Agent = reader.ReadTable(0, ScriptAiHealthPartDto.Serializer.Deserialize);
            value.Completion = reader.ReadTable(1, ScriptAiHealthPartDto.Serializer.Deserialize);
            return value;
        }
    }
}

/// <summary>
/// Carries one string, the completion text, in slot 0.
/// </summary>
public class ScriptCompletionResultDto : IRpcSerializable<ScriptCompletionResultDto>
{
    public string Completion { get; set; } = "";

    public static IRpcSerializer<ScriptCompletionResultDto> Serializer { get; } = new ScriptCompletionResultDto__Serializer();

    private sealed class ScriptCompletionResultDto__Serializer : IRpcSerializer<ScriptCompletionResultDto>
    {
        public RpcBuffer Serialize(ScriptCompletionResultDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Finish gets 1 because only slot 0 is written.
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, ScriptCompletionResultDto value)
        {
            writer.WriteString(0, value.Completion);
        }

        public ScriptCompletionResultDto Deserialize(FlatBufferReader reader)
        {
            var value = new ScriptCompletionResultDto();
            value.Completion = reader.ReadString(0);
            return value;
        }
    }
}

/// <summary>
/// Describes one script given to the agent, as three strings in slots 0 to 2; ScriptAgentRequestDto
/// writes and reads it once for each element of its Scripts vector.
/// </summary>
public class ScriptAgentInputDto : IRpcSerializable<ScriptAgentInputDto>
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string Content { get; set; } = "";

    public static IRpcSerializer<ScriptAgentInputDto> Serializer { get; } = new ScriptAgentInputDto__Serializer();

    private sealed class ScriptAgentInputDto__Serializer : IRpcSerializer<ScriptAgentInputDto>
    {
        public RpcBuffer Serialize(ScriptAgentInputDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(3);
        }

        /// <summary>
        /// WriteFields is public and writes into whatever table the caller has open. This is how
        /// the request's vector embeds each script without finishing a second buffer.
        /// </summary>
        public void WriteFields(FlatBufferWriter writer, ScriptAgentInputDto value)
        {
            writer.WriteString(0, value.Id);
            writer.WriteString(1, value.Name);
            writer.WriteString(2, value.Content);
        }

        /// <summary>
        /// Every slot is assigned without a condition, so the "" initializers only matter for
        /// instances created in code, never for ones read from a buffer.
        /// </summary>
        public ScriptAgentInputDto Deserialize(FlatBufferReader reader)
        {
            var value = new ScriptAgentInputDto();
            value.Id = reader.ReadString(0);
            value.Name = reader.ReadString(1);
            value.Content = reader.ReadString(2);
            return value;
        }
    }
}

/// <summary>
/// Combines a scene name, a prompt, the scripts to work on and three option strings into one
/// request that spans six slots.
/// </summary>
public class ScriptAgentRequestDto : IRpcSerializable<ScriptAgentRequestDto>
{
    public string SceneName { get; set; } = "";
    public string Prompt { get; set; } = "";
    public IList<ScriptAgentInputDto> Scripts { get; set; } = new List<ScriptAgentInputDto>();
    public string Model { get; set; } = "";
    /// <summary>
    /// These defaults apply only to requests built in code. Deserialize overwrites ReasoningEffort
    /// and ApprovalMode from slots 4 and 5 without a condition, so a read value never falls back to
    /// "medium" or "review".
    /// </summary>
    public string ReasoningEffort { get; set; } = "medium";
    public string ApprovalMode { get; set; } = "review";

    public static IRpcSerializer<ScriptAgentRequestDto> Serializer { get; } = new ScriptAgentRequestDto__Serializer();

    private sealed class ScriptAgentRequestDto__Serializer : IRpcSerializer<ScriptAgentRequestDto>
    {
        public RpcBuffer Serialize(ScriptAgentRequestDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 6 slots: 0 and 1 are strings, 2 is the scripts vector, and 3 to 5 are strings.
            return writer.Finish(6);
        }

        public void WriteFields(FlatBufferWriter writer, ScriptAgentRequestDto value)
        {
            writer.WriteString(0, value.SceneName);
            writer.WriteString(1, value.Prompt);
            // Each element of Scripts becomes a nested table filled by ScriptAgentInputDto's
            // WriteFields, all inside this request's writer.
            writer.WriteTableVector(2, value.Scripts, (root, nested) => ScriptAgentInputDto.Serializer.WriteFields(root, nested));
            writer.WriteString(3, value.Model);
            writer.WriteString(4, value.ReasoningEffort);
            writer.WriteString(5, value.ApprovalMode);
        }

        public ScriptAgentRequestDto Deserialize(FlatBufferReader reader)
        {
            var value = new ScriptAgentRequestDto();
            value.SceneName = reader.ReadString(0);
            value.Prompt = reader.ReadString(1);
            // The ?? fallback turns a null vector result into an empty list, so Scripts can be
            // enumerated after a read without a null check.
            value.Scripts = reader.ReadTableVector(2, ScriptAgentInputDto.Serializer.Deserialize) ?? new List<ScriptAgentInputDto>();
            value.Model = reader.ReadString(3);
            value.ReasoningEffort = reader.ReadString(4);
            value.ApprovalMode = reader.ReadString(5);
            return value;
        }
    }
}

/// <summary>
/// Carries one string, the job identifier, in slot 0.
/// </summary>
public class ScriptAgentStartResultDto : IRpcSerializable<ScriptAgentStartResultDto>
{
    public string JobId { get; set; } = "";

    public static IRpcSerializer<ScriptAgentStartResultDto> Serializer { get; } = new ScriptAgentStartResultDto__Serializer();

    private sealed class ScriptAgentStartResultDto__Serializer : IRpcSerializer<ScriptAgentStartResultDto>
    {
        public RpcBuffer Serialize(ScriptAgentStartResultDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, ScriptAgentStartResultDto value)
        {
            writer.WriteString(0, value.JobId);
        }

        public ScriptAgentStartResultDto Deserialize(FlatBufferReader reader)
        {
            var value = new ScriptAgentStartResultDto();
            value.JobId = reader.ReadString(0);
            return value;
        }
    }
}

/// <summary>
/// Has the same three-string layout as ScriptAgentInputDto, with id, name and content in slots 0 to
/// 2, and is the element type of ScriptAgentJobDto.Changes.
/// </summary>
public class ScriptAgentChangeDto : IRpcSerializable<ScriptAgentChangeDto>
{
    public string ScriptId { get; set; } = "";
    public string ScriptName { get; set; } = "";
    public string Content { get; set; } = "";

    public static IRpcSerializer<ScriptAgentChangeDto> Serializer { get; } = new ScriptAgentChangeDto__Serializer();

    private sealed class ScriptAgentChangeDto__Serializer : IRpcSerializer<ScriptAgentChangeDto>
    {
        public RpcBuffer Serialize(ScriptAgentChangeDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 3 slots, matching the three WriteString calls below.
            return writer.Finish(3);
        }

        public void WriteFields(FlatBufferWriter writer, ScriptAgentChangeDto value)
        {
            writer.WriteString(0, value.ScriptId);
            writer.WriteString(1, value.ScriptName);
            writer.WriteString(2, value.Content);
        }

        public ScriptAgentChangeDto Deserialize(FlatBufferReader reader)
        {
            var value = new ScriptAgentChangeDto();
            value.ScriptId = reader.ReadString(0);
            value.ScriptName = reader.ReadString(1);
            value.Content = reader.ReadString(2);
            return value;
        }
    }
}

/// <summary>
/// Reports one agent job: four strings in slots 0 to 3, then a vector of changes in slot 4.
/// </summary>
public class ScriptAgentJobDto : IRpcSerializable<ScriptAgentJobDto>
{
    public string JobId { get; set; } = "";
    /// <summary>
    /// "queued" is only the starting value for jobs built in code, because Deserialize replaces
    /// State from slot 1 regardless of what the buffer holds.
    /// </summary>
    public string State { get; set; } = "queued";
    public string Summary { get; set; } = "";
    public string Error { get; set; } = "";
    public IList<ScriptAgentChangeDto> Changes { get; set; } = new List<ScriptAgentChangeDto>();

    public static IRpcSerializer<ScriptAgentJobDto> Serializer { get; } = new ScriptAgentJobDto__Serializer();

    private sealed class ScriptAgentJobDto__Serializer : IRpcSerializer<ScriptAgentJobDto>
    {
        public RpcBuffer Serialize(ScriptAgentJobDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 5 slots: four strings and the changes vector.
            return writer.Finish(5);
        }

        public void WriteFields(FlatBufferWriter writer, ScriptAgentJobDto value)
        {
            writer.WriteString(0, value.JobId);
            writer.WriteString(1, value.State);
            writer.WriteString(2, value.Summary);
            writer.WriteString(3, value.Error);
            // Changes comes last, in slot 4, as a vector of nested ScriptAgentChangeDto tables.
            writer.WriteTableVector(4, value.Changes, (root, nested) => ScriptAgentChangeDto.Serializer.WriteFields(root, nested));
        }

        public ScriptAgentJobDto Deserialize(FlatBufferReader reader)
        {
            var value = new ScriptAgentJobDto();
            value.JobId = reader.ReadString(0);
            value.State = reader.ReadString(1);
            value.Summary = reader.ReadString(2);
            value.Error = reader.ReadString(3);
            // As with the request's scripts, a null vector is replaced by an empty list, so
            // Changes is never left null after a read.
            value.Changes = reader.ReadTableVector(4, ScriptAgentChangeDto.Serializer.Deserialize) ?? new List<ScriptAgentChangeDto>();
            return value;
        }
    }
}

/// <summary>
/// Holds the SDP answer text returned for a stream offer, as one string in slot 0.
/// </summary>
public class StreamOfferResultDto : IRpcSerializable<StreamOfferResultDto>
{
    public string SdpAnswer { get; set; } = "";

    public static IRpcSerializer<StreamOfferResultDto> Serializer { get; } = new StreamOfferResultDto__Serializer();

    private sealed class StreamOfferResultDto__Serializer : IRpcSerializer<StreamOfferResultDto>
    {
        public RpcBuffer Serialize(StreamOfferResultDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, StreamOfferResultDto value)
        {
            writer.WriteString(0, value.SdpAnswer);
        }

        public StreamOfferResultDto Deserialize(FlatBufferReader reader)
        {
            var value = new StreamOfferResultDto();
            value.SdpAnswer = reader.ReadString(0);
            return value;
        }
    }
}

/// <summary>
/// Mode and coordinate space are sent as free-form strings. Nothing here limits them to the
/// "translate" and "local" defaults, and Deserialize keeps whatever strings arrive.
/// </summary>
public class GizmoStateDto : IRpcSerializable<GizmoStateDto>
{
    public string Mode { get; set; } = "translate";
    public string CoordinateSpace { get; set; } = "local";

    public static IRpcSerializer<GizmoStateDto> Serializer { get; } = new GizmoStateDto__Serializer();

    private sealed class GizmoStateDto__Serializer : IRpcSerializer<GizmoStateDto>
    {
        public RpcBuffer Serialize(GizmoStateDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 2 slots, mode then coordinate space.
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, GizmoStateDto value)
        {
            writer.WriteString(0, value.Mode);
            writer.WriteString(1, value.CoordinateSpace);
        }

        public GizmoStateDto Deserialize(FlatBufferReader reader)
        {
            var value = new GizmoStateDto();
            value.Mode = reader.ReadString(0);
            value.CoordinateSpace = reader.ReadString(1);
            return value;
        }
    }
}

/// <summary>
/// Combines a bool flag in slot 0 with four floats in slots 1 to 4 that give the minimap's position
/// and size.
/// </summary>
public class SceneEditorHudLayoutDto : IRpcSerializable<SceneEditorHudLayoutDto>
{
    /// <summary>
    /// A new instance has Available false and a minimap rectangle of zero size at 0,0, since none
    /// of these properties has an initializer.
    /// </summary>
    public bool Available { get; set; }
    public float MinimapX { get; set; }
    public float MinimapY { get; set; }
    public float MinimapWidth { get; set; }
    public float MinimapHeight { get; set; }

    public static IRpcSerializer<SceneEditorHudLayoutDto> Serializer { get; } = new SceneEditorHudLayoutDto__Serializer();

    private sealed class SceneEditorHudLayoutDto__Serializer : IRpcSerializer<SceneEditorHudLayoutDto>
    {
        public RpcBuffer Serialize(SceneEditorHudLayoutDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 5 slots: one bool and four floats.
            return writer.Finish(5);
        }

        public void WriteFields(FlatBufferWriter writer, SceneEditorHudLayoutDto value)
        {
            writer.WriteBool(0, value.Available);
            writer.WriteFloat(1, value.MinimapX);
            writer.WriteFloat(2, value.MinimapY);
            writer.WriteFloat(3, value.MinimapWidth);
            writer.WriteFloat(4, value.MinimapHeight);
        }

        public SceneEditorHudLayoutDto Deserialize(FlatBufferReader reader)
        {
            var value = new SceneEditorHudLayoutDto();
            value.Available = reader.ReadBool(0);
            value.MinimapX = reader.ReadFloat(1);
            value.MinimapY = reader.ReadFloat(2);
            value.MinimapWidth = reader.ReadFloat(3);
            value.MinimapHeight = reader.ReadFloat(4);
            return value;
        }
    }
}

/// <summary>
/// Carries one string, the stream URL, in slot 0.
/// </summary>
public class StreamEndpointDto : IRpcSerializable<StreamEndpointDto>
{
    public string Url { get; set; } = "";

    public static IRpcSerializer<StreamEndpointDto> Serializer { get; } = new StreamEndpointDto__Serializer();

    private sealed class StreamEndpointDto__Serializer : IRpcSerializer<StreamEndpointDto>
    {
        public RpcBuffer Serialize(StreamEndpointDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, StreamEndpointDto value)
        {
            writer.WriteString(0, value.Url);
        }

        public StreamEndpointDto Deserialize(FlatBufferReader reader)
        {
            var value = new StreamEndpointDto();
            value.Url = reader.ReadString(0);
            return value;
        }
    }
}

/// <summary>
/// Describes the stream's state, codec, frame size, last frame time and an optional error, across
/// six slots.
/// </summary>
public class StreamStatusDto : IRpcSerializable<StreamStatusDto>
{
    public string State { get; set; } = "Idle";
    /// <summary>
    /// Error is the only optional field in this message; a null value is left out of the buffer
    /// when the message is written.
    /// </summary>
    public string? Error { get; set; }
    public string Codec { get; set; } = "";
    public uint Width { get; set; }
    public uint Height { get; set; }
    public ulong LastFrameUnixMs { get; set; }

    public static IRpcSerializer<StreamStatusDto> Serializer { get; } = new StreamStatusDto__Serializer();

    private sealed class StreamStatusDto__Serializer : IRpcSerializer<StreamStatusDto>
    {
        public RpcBuffer Serialize(StreamStatusDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(6);
        }

        /// <summary>
        /// Slot numbers do not follow the order of the properties. Error is declared second but
        /// takes slot 5, after the fields that are always written, and Deserialize also reads it
        /// from 5. Changing the index on one side only would mismatch fields between the two ends.
        /// </summary>
        public void WriteFields(FlatBufferWriter writer, StreamStatusDto value)
        {
            writer.WriteString(0, value.State);
            writer.WriteString(1, value.Codec);
            writer.WriteUInt(2, value.Width);
            writer.WriteUInt(3, value.Height);
            writer.WriteULong(4, value.LastFrameUnixMs);
            // When Error is null, slot 5 is not written at all, whereas an empty string would
            // still be written as a value.
            if (value.Error != null)
            {
                writer.WriteString(5, value.Error);
            }
        }

        public StreamStatusDto Deserialize(FlatBufferReader reader)
        {
            var value = new StreamStatusDto();
            value.State = reader.ReadString(0);
            value.Codec = reader.ReadString(1);
            value.Width = reader.ReadUInt(2);
            value.Height = reader.ReadUInt(3);
            value.LastFrameUnixMs = reader.ReadULong(4);
            // This read is not conditional, so after a skipped slot 5, Error holds whatever
            // ReadString returns for an absent field.
            value.Error = reader.ReadString(5);
            return value;
        }
    }
}

/// <summary>
/// Describes one script attached to an entity: an optional id, a name, optional content, an enabled
/// flag and a vector of variable overrides.
/// </summary>
public class ScriptEntryDto : IRpcSerializable<ScriptEntryDto>
{
    public string? ScriptId { get; set; }
    public string Name { get; set; } = "";
    public string? Content { get; set; }
    public bool Enabled { get; set; }
    public IList<ScriptVariableOverrideDto> VariableOverrides { get; set; } = new List<ScriptVariableOverrideDto>();

    public static IRpcSerializer<ScriptEntryDto> Serializer { get; } = new ScriptEntryDto__Serializer();

    private sealed class ScriptEntryDto__Serializer : IRpcSerializer<ScriptEntryDto>
    {
        public RpcBuffer Serialize(ScriptEntryDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 5 slots: 0 id, 1 name, 2 content, 3 enabled, 4 overrides.
            return writer.Finish(5);
        }

        public void WriteFields(FlatBufferWriter writer, ScriptEntryDto value)
        {
            // ScriptId and Content are written only when non-null, so an entry can carry its name
            // and flag without an id or without the script text. Name is always written.
            if (value.ScriptId != null) writer.WriteString(0, value.ScriptId);
            writer.WriteString(1, value.Name);
            if (value.Content != null)
            {
                writer.WriteString(2, value.Content);
            }
            writer.WriteBool(3, value.Enabled);
            // The overrides vector is always written, even when the list is empty, with each
            // override as a nested ScriptVariableOverrideDto table.
            writer.WriteTableVector(4, value.VariableOverrides, (root, nested) => ScriptVariableOverrideDto.Serializer.WriteFields(root, nested));
        }

        public ScriptEntryDto Deserialize(FlatBufferReader reader)
        {
            var value = new ScriptEntryDto();
            value.ScriptId = reader.ReadString(0);
            value.Name = reader.ReadString(1);
            value.Content = reader.ReadString(2);
            value.Enabled = reader.ReadBool(3);
            // A null vector becomes an empty list, so VariableOverrides is never null after a
            // read, even if the entry had no slot 4 data.
            value.VariableOverrides = reader.ReadTableVector(4, ScriptVariableOverrideDto.Serializer.Deserialize) ?? new List<ScriptVariableOverrideDto>();
            return value;
        }
    }
}

/// <summary>
/// Wraps the list of script entries for an entity. Serialize finishes one buffer that holds every
/// entry together with each entry's override vector.
/// </summary>
public class EntityScriptsResultDto : IRpcSerializable<EntityScriptsResultDto>
{
    public IList<ScriptEntryDto> Scripts { get; set; } = new List<ScriptEntryDto>();

    public static IRpcSerializer<EntityScriptsResultDto> Serializer { get; } = new EntityScriptsResultDto__Serializer();

    private sealed class EntityScriptsResultDto__Serializer : IRpcSerializer<EntityScriptsResultDto>
    {
        public RpcBuffer Serialize(EntityScriptsResultDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, EntityScriptsResultDto value)
        {
            // Each entry is written through ScriptEntryDto's WriteFields, so the optional-field
            // rules for ScriptId and Content apply to every entry.
            writer.WriteTableVector(0, value.Scripts, (root, nested) => ScriptEntryDto.Serializer.WriteFields(root, nested));
        }

        public EntityScriptsResultDto Deserialize(FlatBufferReader reader)
        {
            var value = new EntityScriptsResultDto();
            // An empty list is used when the reader returns null.
            value.Scripts = reader.ReadTableVector(0, ScriptEntryDto.Serializer.Deserialize) ?? new List<ScriptEntryDto>();
            return value;
        }
    }
}

/// <summary>
/// Three floats in slots 0 to 2; a new instance is the zero vector.
/// </summary>
public class Vec3Dto : IRpcSerializable<Vec3Dto>
{
    public float X { get; set; }
    public float Y { get; set; }
    public float Z { get; set; }

    public static IRpcSerializer<Vec3Dto> Serializer { get; } = new Vec3Dto__Serializer();

    private sealed class Vec3Dto__Serializer : IRpcSerializer<Vec3Dto>
    {
        public RpcBuffer Serialize(Vec3Dto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 3 slots, one for each component.
            return writer.Finish(3);
        }

        public void WriteFields(FlatBufferWriter writer, Vec3Dto value)
        {
            writer.WriteFloat(0, value.X);
            writer.WriteFloat(1, value.Y);
            writer.WriteFloat(2, value.Z);
        }

        public Vec3Dto Deserialize(FlatBufferReader reader)
        {
            var value = new Vec3Dto();
            value.X = reader.ReadFloat(0);
            value.Y = reader.ReadFloat(1);
            value.Z = reader.ReadFloat(2);
            return value;
        }
    }
}

/// <summary>
/// Stores the components in X, Y, Z, W order, with W in slot 3. A new instance has all four
/// components at 0, so it is not the identity rotation, which has W equal to 1.
/// </summary>
public class QuaternionDto : IRpcSerializable<QuaternionDto>
{
    public float X { get; set; }
    public float Y { get; set; }
    public float Z { get; set; }
    public float W { get; set; }

    public static IRpcSerializer<QuaternionDto> Serializer { get; } = new QuaternionDto__Serializer();

    private sealed class QuaternionDto__Serializer : IRpcSerializer<QuaternionDto>
    {
        public RpcBuffer Serialize(QuaternionDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 4 slots, one for each component.
            return writer.Finish(4);
        }

        public void WriteFields(FlatBufferWriter writer, QuaternionDto value)
        {
            writer.WriteFloat(0, value.X);
            writer.WriteFloat(1, value.Y);
            writer.WriteFloat(2, value.Z);
            writer.WriteFloat(3, value.W);
        }

        /// <summary>
        /// Reads the slots in the same order WriteFields writes them, so slot 3 always fills W and
        /// never any of the vector components.
        /// </summary>
        public QuaternionDto Deserialize(FlatBufferReader reader)
        {
            var value = new QuaternionDto();
            value.X = reader.ReadFloat(0);
            value.Y = reader.ReadFloat(1);
            value.Z = reader.ReadFloat(2);
            value.W = reader.ReadFloat(3);
            return value;
        }
    }
}
