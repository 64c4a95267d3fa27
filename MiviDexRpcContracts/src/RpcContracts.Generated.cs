/*
 * Defines the message classes exchanged over the RPC layer, each paired with a private serializer
 * that maps its properties to numbered slots in a flat-buffer table. Serialize creates a
 * FlatBufferWriter, fills it through WriteFields and finishes it with the slot count. Deserialize
 * builds a new object by reading the same slot numbers back. Nested collections are written by
 * passing the outer writer to the element type's own Serializer.WriteFields, so one buffer holds
 * the whole object graph. The slot numbers in the writer and the reader, and the Finish count,
 * have to change together whenever a field is added or reordered.
 */
using MiviDex.Rpc.Generated;

namespace MiviDex.Rpc.Contracts;

/// <summary>
/// Holds the routing strings (room, command id, sender) and one value each of int, uint, float,
/// bool and string; IntValue starts at -1 rather than 0 when the caller leaves it unset.
/// </summary>
[RpcTable]
public class BrushCommandDto : IRpcSerializable<BrushCommandDto>
{
    public string RoomName { get; set; } = "";

    public string CommandId { get; set; } = "";

    public string SenderMemberId { get; set; } = "";

    public string SenderName { get; set; } = "";

    public string CommandType { get; set; } = "";

    public int IntValue { get; set; } = -1;

    public uint UintValue { get; set; }

    public float FloatValue { get; set; }

    public bool BoolValue { get; set; }

    public string StringValue { get; set; } = "";

    /// <summary>
    /// Created once per type and shared: the nested serializers keep no fields, so a single
    /// instance can serve every call.
    /// </summary>
    public static IRpcSerializer<BrushCommandDto> Serializer { get; } = new BrushCommandDto__Serializer();

    private sealed class BrushCommandDto__Serializer : IRpcSerializer<BrushCommandDto>
    {
        public RpcBuffer Serialize(BrushCommandDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The argument equals the number of slots, 10 here for slots 0 to 9; every serializer
            // in this file passes its own slot count the same way.
            return writer.Finish(10);
        }

        /// <summary>
        /// Writes all ten properties unconditionally, each to a fixed slot; the slot number, not
        /// the property name, is what the reader matches on.
        /// </summary>
        public void WriteFields(FlatBufferWriter writer, BrushCommandDto value)
        {
            writer.WriteString(0, value.RoomName);
            writer.WriteString(1, value.CommandId);
            writer.WriteString(2, value.SenderMemberId);
            writer.WriteString(3, value.SenderName);
            writer.WriteString(4, value.CommandType);
            writer.WriteInt(5, value.IntValue);
            writer.WriteUInt(6, value.UintValue);
            writer.WriteFloat(7, value.FloatValue);
            writer.WriteBool(8, value.BoolValue);
            writer.WriteString(9, value.StringValue);
        }

        /// <summary>
        /// Reads the slots written above by the same numbers, so a mismatch between the two methods
        /// would put data into the wrong property.
        /// </summary>
        public BrushCommandDto Deserialize(FlatBufferReader reader)
        {
            return new BrushCommandDto
            {
                RoomName = reader.ReadString(0),
                CommandId = reader.ReadString(1),
                SenderMemberId = reader.ReadString(2),
                SenderName = reader.ReadString(3),
                CommandType = reader.ReadString(4),
                IntValue = reader.ReadInt(5),
                UintValue = reader.ReadUInt(6),
                FloatValue = reader.ReadFloat(7),
                BoolValue = reader.ReadBool(8),
                StringValue = reader.ReadString(9),
            };
        }
    }
}

/// <summary>
/// Full brush state for a room, carrying two nested table collections: AnchorTargets as an array
/// and Presets as a list.
/// </summary>
[RpcTable]
public class BrushStateDto : IRpcSerializable<BrushStateDto>
{
    public string RoomName { get; set; } = "";

    public long Revision { get; set; }

    public bool SessionActive { get; set; }

    public bool Active { get; set; }

    public int Tool { get; set; }

    public string Color { get; set; } = "";

    public string FillColor { get; set; } = "";

    public bool HasOutline { get; set; }

    public float Width { get; set; }

    public string Layer { get; set; } = "";

    public string StartTip { get; set; } = "";

    public string EndTip { get; set; } = "";

    public string LineStyle { get; set; } = "";

    public float VanishTime { get; set; }

    public string TimeMode { get; set; } = "";

    public bool AnchorMode { get; set; }

    public uint SelectedAnchorNetworkId { get; set; }

    /// <summary>
    /// Starts as the shared empty array, so a newly constructed state has a non-null collection
    /// without allocating.
    /// </summary>
    public BrushAnchorTargetDto[] AnchorTargets { get; set; } = Array.Empty<BrushAnchorTargetDto>();

    public uint CameraLockNetworkId { get; set; }

    public IList<BrushPresetDto> Presets { get; set; } = new List<BrushPresetDto>();

    public int GameConnected { get; set; }

    public static IRpcSerializer<BrushStateDto> Serializer { get; } = new BrushStateDto__Serializer();

    private sealed class BrushStateDto__Serializer : IRpcSerializer<BrushStateDto>
    {
        public RpcBuffer Serialize(BrushStateDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 21 slots, numbered 0 to 20.
            return writer.Finish(21);
        }

        public void WriteFields(FlatBufferWriter writer, BrushStateDto value)
        {
            writer.WriteString(0, value.RoomName);
            writer.WriteLong(1, value.Revision);
            writer.WriteBool(2, value.SessionActive);
            writer.WriteBool(3, value.Active);
            writer.WriteInt(4, value.Tool);
            writer.WriteString(5, value.Color);
            writer.WriteString(6, value.FillColor);
            writer.WriteBool(7, value.HasOutline);
            writer.WriteFloat(8, value.Width);
            writer.WriteString(9, value.Layer);
            writer.WriteString(10, value.StartTip);
            writer.WriteString(11, value.EndTip);
            writer.WriteString(12, value.LineStyle);
            writer.WriteFloat(13, value.VanishTime);
            writer.WriteString(14, value.TimeMode);
            writer.WriteBool(15, value.AnchorMode);
            writer.WriteUInt(16, value.SelectedAnchorNetworkId);
            // Each anchor target is written inline into this same writer through the element's
            // WriteFields, not its Serialize, so no separate buffer is finished for each element.
            writer.WriteTableVector(17, value.AnchorTargets, (w, v) => global::MiviDex.Rpc.Contracts.BrushAnchorTargetDto.Serializer.WriteFields(w, v));
            writer.WriteUInt(18, value.CameraLockNetworkId);
            writer.WriteTableVector(19, value.Presets, (w, v) => global::MiviDex.Rpc.Contracts.BrushPresetDto.Serializer.WriteFields(w, v));
            writer.WriteInt(20, value.GameConnected);
        }

        public BrushStateDto Deserialize(FlatBufferReader reader)
        {
            // A vector that ReadTableVector returns as null becomes an empty collection;
            // AnchorTargets is then copied into an array with ToArray, while Presets keeps
            // whatever list the reader produced.
            return new BrushStateDto
            {
                RoomName = reader.ReadString(0),
                Revision = reader.ReadLong(1),
                SessionActive = reader.ReadBool(2),
                Active = reader.ReadBool(3),
                Tool = reader.ReadInt(4),
                Color = reader.ReadString(5),
                FillColor = reader.ReadString(6),
                HasOutline = reader.ReadBool(7),
                Width = reader.ReadFloat(8),
                Layer = reader.ReadString(9),
                StartTip = reader.ReadString(10),
                EndTip = reader.ReadString(11),
                LineStyle = reader.ReadString(12),
                VanishTime = reader.ReadFloat(13),
                TimeMode = reader.ReadString(14),
                AnchorMode = reader.ReadBool(15),
                SelectedAnchorNetworkId = reader.ReadUInt(16),
                AnchorTargets = (reader.ReadTableVector(17, r => global::MiviDex.Rpc.Contracts.BrushAnchorTargetDto.Serializer.Deserialize(r)) ?? Array.Empty<BrushAnchorTargetDto>()).ToArray(),
                CameraLockNetworkId = reader.ReadUInt(18),
                Presets = reader.ReadTableVector(19, r => global::MiviDex.Rpc.Contracts.BrushPresetDto.Serializer.Deserialize(r)) ?? new List<BrushPresetDto>(),
                GameConnected = reader.ReadInt(20),
            };
        }
    }
}

/// <summary>
/// Element type of BrushStateDto.AnchorTargets, normally written inline into the parent's buffer;
/// its own Serialize produces a standalone 7-slot table.
/// </summary>
[RpcTable]
public class BrushAnchorTargetDto : IRpcSerializable<BrushAnchorTargetDto>
{
    public uint NetworkId { get; set; }

    public int Team { get; set; }

    public int Slot { get; set; }

    public string DisplayName { get; set; } = "";

    public string ChampionName { get; set; } = "";

    public string ChampionImageUrl { get; set; } = "";

    public bool IsAlive { get; set; }

    public static IRpcSerializer<BrushAnchorTargetDto> Serializer { get; } = new BrushAnchorTargetDto__Serializer();

    private sealed class BrushAnchorTargetDto__Serializer : IRpcSerializer<BrushAnchorTargetDto>
    {
        public RpcBuffer Serialize(BrushAnchorTargetDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(7);
        }

        public void WriteFields(FlatBufferWriter writer, BrushAnchorTargetDto value)
        {
            writer.WriteUInt(0, value.NetworkId);
            writer.WriteInt(1, value.Team);
            writer.WriteInt(2, value.Slot);
            writer.WriteString(3, value.DisplayName);
            writer.WriteString(4, value.ChampionName);
            writer.WriteString(5, value.ChampionImageUrl);
            writer.WriteBool(6, value.IsAlive);
        }

        public BrushAnchorTargetDto Deserialize(FlatBufferReader reader)
        {
            return new BrushAnchorTargetDto
            {
                NetworkId = reader.ReadUInt(0),
                Team = reader.ReadInt(1),
                Slot = reader.ReadInt(2),
                DisplayName = reader.ReadString(3),
                ChampionName = reader.ReadString(4),
                ChampionImageUrl = reader.ReadString(5),
                IsAlive = reader.ReadBool(6),
            };
        }
    }
}

/// <summary>
/// Brush preset whose optional settings use sentinel values: most strings default to null and are
/// left out of the buffer while null, Width, VanishTime and FillOpacity default to -1f, and
/// HasOutline is an int defaulting to -1.
/// </summary>
[RpcTable]
public class BrushPresetDto : IRpcSerializable<BrushPresetDto>
{
    /// <summary>
    /// Equals the -1f defaults of the float settings below, but those initializers repeat the
    /// literal rather than refer to this constant, so changing it alone leaves the defaults
    /// unchanged.
    /// </summary>
    public const float Unset = -1f;

    public string Id { get; set; } = "";

    public string Name { get; set; } = "";

    /// <summary>
    /// null! only silences the nullable warning: the value really is null until set, and
    /// WriteFields checks for it.
    /// </summary>
    public string Color { get; set; } = null!;

    public float Width { get; set; } = -1f;

    public string Layer { get; set; } = null!;

    public string StartTip { get; set; } = null!;

    public string EndTip { get; set; } = null!;

    public string LineStyle { get; set; } = null!;

    public float VanishTime { get; set; } = -1f;

    public string TimeMode { get; set; } = null!;

    public string AreaMode { get; set; } = null!;

    public string OutlineColor { get; set; } = null!;

    public int HasOutline { get; set; } = -1;

    public string FillColor { get; set; } = null!;

    public float FillOpacity { get; set; } = -1f;

    public static IRpcSerializer<BrushPresetDto> Serializer { get; } = new BrushPresetDto__Serializer();

    private sealed class BrushPresetDto__Serializer : IRpcSerializer<BrushPresetDto>
    {
        public RpcBuffer Serialize(BrushPresetDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(15);
        }

        /// <summary>
        /// Id, Name, the three floats and HasOutline are always written, sentinel values included;
        /// each other string is written only when non-null. For example, a preset with only Id,
        /// Name and Color set writes slots 0, 1, 2, 3, 8, 12 and 14.
        /// </summary>
        public void WriteFields(FlatBufferWriter writer, BrushPresetDto value)
        {
            writer.WriteString(0, value.Id);
            writer.WriteString(1, value.Name);
            if (value.Color != null)
                writer.WriteString(2, value.Color);
            writer.WriteFloat(3, value.Width);
            if (value.Layer != null)
                writer.WriteString(4, value.Layer);
            if (value.StartTip != null)
                writer.WriteString(5, value.StartTip);
            if (value.EndTip != null)
                writer.WriteString(6, value.EndTip);
            if (value.LineStyle != null)
                writer.WriteString(7, value.LineStyle);
            writer.WriteFloat(8, value.VanishTime);
            if (value.TimeMode != null)
                writer.WriteString(9, value.TimeMode);
            if (value.AreaMode != null)
                writer.WriteString(10, value.AreaMode);
            if (value.OutlineColor != null)
                writer.WriteString(11, value.OutlineColor);
            writer.WriteInt(12, value.HasOutline);
            if (value.FillColor != null)
                writer.WriteString(13, value.FillColor);
            writer.WriteFloat(14, value.FillOpacity);
        }

        /// <summary>
        /// Every string slot is read with ReadString, including those WriteFields may skip, so the
        /// value an unset preset string comes back with depends on how the reader handles absent
        /// slots.
        /// </summary>
        public BrushPresetDto Deserialize(FlatBufferReader reader)
        {
            return new BrushPresetDto
            {
                Id = reader.ReadString(0),
                Name = reader.ReadString(1),
                Color = reader.ReadString(2),
                Width = reader.ReadFloat(3),
                Layer = reader.ReadString(4),
                StartTip = reader.ReadString(5),
                EndTip = reader.ReadString(6),
                LineStyle = reader.ReadString(7),
                VanishTime = reader.ReadFloat(8),
                TimeMode = reader.ReadString(9),
                AreaMode = reader.ReadString(10),
                OutlineColor = reader.ReadString(11),
                HasOutline = reader.ReadInt(12),
                FillColor = reader.ReadString(13),
                FillOpacity = reader.ReadFloat(14),
            };
        }
    }
}

/// <summary>
/// Caster command message; five int fields (PostgameId, TimePeriod, Team, PlayerIndex, DisplayMode)
/// default to -1, and Players holds team and role picks as an embedded table vector.
/// </summary>
[RpcTable]
public class CasterCommandDto : IRpcSerializable<CasterCommandDto>
{
    public string RoomName { get; set; } = "";

    public string CommandId { get; set; } = "";

    public string SenderMemberId { get; set; } = "";

    public string SenderName { get; set; } = "";

    public string CommandType { get; set; } = "";

    public string ButtonId { get; set; } = "";

    public int PostgameId { get; set; } = -1;

    public bool Show { get; set; }

    public int TimePeriod { get; set; } = -1;

    public int Team { get; set; } = -1;

    public CasterPlayerPickDto[] Players { get; set; } = Array.Empty<CasterPlayerPickDto>();

    public int PlayerIndex { get; set; } = -1;

    public int DisplayMode { get; set; } = -1;

    public bool Dps { get; set; }

    public string PageId { get; set; } = "";

    public bool ClearTargeting { get; set; }

    public string AccessKey { get; set; } = "";

    public static IRpcSerializer<CasterCommandDto> Serializer { get; } = new CasterCommandDto__Serializer();

    private sealed class CasterCommandDto__Serializer : IRpcSerializer<CasterCommandDto>
    {
        public RpcBuffer Serialize(CasterCommandDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 17 slots, numbered 0 to 16.
            return writer.Finish(17);
        }

        public void WriteFields(FlatBufferWriter writer, CasterCommandDto value)
        {
            writer.WriteString(0, value.RoomName);
            writer.WriteString(1, value.CommandId);
            writer.WriteString(2, value.SenderMemberId);
            writer.WriteString(3, value.SenderName);
            writer.WriteString(4, value.CommandType);
            writer.WriteString(5, value.ButtonId);
            writer.WriteInt(6, value.PostgameId);
            writer.WriteBool(7, value.Show);
            writer.WriteInt(8, value.TimePeriod);
            writer.WriteInt(9, value.Team);
            // Players goes into slot 10 of this same writer through CasterPlayerPickDto's
            // WriteFields, the same inline pattern BrushStateDto uses.
            writer.WriteTableVector(10, value.Players, (w, v) => global::MiviDex.Rpc.Contracts.CasterPlayerPickDto.Serializer.WriteFields(w, v));
            writer.WriteInt(11, value.PlayerIndex);
            writer.WriteInt(12, value.DisplayMode);
            writer.WriteBool(13, value.Dps);
            writer.WriteString(14, value.PageId);
            writer.WriteBool(15, value.ClearTargeting);
            writer.WriteString(16, value.AccessKey);
        }

        /// <summary>
        /// The only vector here is an array, so a missing Players vector becomes an empty array and
        /// a present one is copied with ToArray.
        /// </summary>
        public CasterCommandDto Deserialize(FlatBufferReader reader)
        {
            return new CasterCommandDto
            {
                RoomName = reader.ReadString(0),
                CommandId = reader.ReadString(1),
                SenderMemberId = reader.ReadString(2),
                SenderName = reader.ReadString(3),
                CommandType = reader.ReadString(4),
                ButtonId = reader.ReadString(5),
                PostgameId = reader.ReadInt(6),
                Show = reader.ReadBool(7),
                TimePeriod = reader.ReadInt(8),
                Team = reader.ReadInt(9),
                Players = (reader.ReadTableVector(10, r => global::MiviDex.Rpc.Contracts.CasterPlayerPickDto.Serializer.Deserialize(r)) ?? Array.Empty<CasterPlayerPickDto>()).ToArray(),
                PlayerIndex = reader.ReadInt(11),
                DisplayMode = reader.ReadInt(12),
                Dps = reader.ReadBool(13),
                PageId = reader.ReadString(14),
                ClearTargeting = reader.ReadBool(15),
                AccessKey = reader.ReadString(16),
            };
        }
    }
}

/// <summary>
/// Smallest table in the file, with Team in slot 0 and Role in slot 1, used as the element type of
/// CasterCommandDto.Players.
/// </summary>
[RpcTable]
public class CasterPlayerPickDto : IRpcSerializable<CasterPlayerPickDto>
{
    public int Team { get; set; }

    public int Role { get; set; }

    public static IRpcSerializer<CasterPlayerPickDto> Serializer { get; } = new CasterPlayerPickDto__Serializer();

    private sealed class CasterPlayerPickDto__Serializer : IRpcSerializer<CasterPlayerPickDto>
    {
        public RpcBuffer Serialize(CasterPlayerPickDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Two slots, 0 and 1.
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, CasterPlayerPickDto value)
        {
            writer.WriteInt(0, value.Team);
            writer.WriteInt(1, value.Role);
        }

        public CasterPlayerPickDto Deserialize(FlatBufferReader reader)
        {
            return new CasterPlayerPickDto
            {
                Team = reader.ReadInt(0),
                Role = reader.ReadInt(1),
            };
        }
    }
}
