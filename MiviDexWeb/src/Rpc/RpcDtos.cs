/*
 * Defines transfer objects for pen input settings, pressure curves, brush preset lists and
 * telestrator draw settings and hotkeys. Each one has a hand-written serializer that maps its
 * properties to numbered field slots of a flat buffer. Serialize creates a writer, fills it
 * through WriteFields, and closes it with Finish, passing the number of slots used. Deserialize
 * reads the same slots back by index. Nested tables are written by calling the child type's
 * WriteFields on the same writer inside a vector callback, and read back through the child's
 * Deserialize. Every list property falls back to an empty list on reading, so Deserialize never
 * leaves one null.
 */
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Table with nine slots. The index passed to each Write call in WriteFields must match the index
/// read for the same property in Deserialize. Adding or reordering a field therefore means
/// renumbering both methods and the Finish count together.
/// </summary>
[RpcTable]
public class PenInputSettingsDto : IRpcSerializable<PenInputSettingsDto>
{
    public bool PenPressureEnabled { get; set; }
    public float PenPressureMinScale { get; set; }
    /// <summary>
    /// Points of the pressure curve, written as a vector of nested PressureCurvePointDto tables in
    /// slot 2. It starts as an empty list, so a new instance holds no null vector.
    /// </summary>
    public IList<PressureCurvePointDto> PenPressureCurve { get; set; } = [];
    public bool TouchPanEnabled { get; set; }
    public bool TouchPanWhileDrawingOff { get; set; }
    public bool PenEraserEnabled { get; set; }
    public bool PenCursorHideEnabled { get; set; }
    public bool AnchorClickSelectEnabled { get; set; }
    public bool AnchorDoubleClickCameraLockEnabled { get; set; }

    /// <summary>
    /// One serializer instance is shared by all callers. _Serializer holds no fields, and every
    /// call works only on the writer or reader it is given, so a single instance can serve every
    /// call.
    /// </summary>
    public static IRpcSerializer<PenInputSettingsDto> Serializer { get; } = new _Serializer();

    private sealed class _Serializer : IRpcSerializer<PenInputSettingsDto>
    {
        public RpcBuffer Serialize(PenInputSettingsDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The count 9 is one more than the highest slot index, 8, used in WriteFields.
            return writer.Finish(9);
        }

        public void WriteFields(FlatBufferWriter writer, PenInputSettingsDto value)
        {
            writer.WriteBool(0, value.PenPressureEnabled);
            writer.WriteFloat(1, value.PenPressureMinScale);
            // The callback runs once per curve point and writes its X and Y into this same writer.
            // It does not build a separate buffer through the child's Serialize.
            writer.WriteTableVector(2, value.PenPressureCurve,
                (w, v) => PressureCurvePointDto.Serializer.WriteFields(w, v));
            writer.WriteBool(3, value.TouchPanEnabled);
            writer.WriteBool(4, value.TouchPanWhileDrawingOff);
            writer.WriteBool(5, value.PenEraserEnabled);
            writer.WriteBool(6, value.PenCursorHideEnabled);
            writer.WriteBool(7, value.AnchorClickSelectEnabled);
            writer.WriteBool(8, value.AnchorDoubleClickCameraLockEnabled);
        }

        public PenInputSettingsDto Deserialize(FlatBufferReader reader)
        {
            // Each property is read from the slot it was written to. If the reader yields null for
            // the curve vector, an empty list is used instead.
            return new PenInputSettingsDto
            {
                PenPressureEnabled = reader.ReadBool(0),
                PenPressureMinScale = reader.ReadFloat(1),
                PenPressureCurve = reader.ReadTableVector(2,
                    r => PressureCurvePointDto.Serializer.Deserialize(r)) ?? [],
                TouchPanEnabled = reader.ReadBool(3),
                TouchPanWhileDrawingOff = reader.ReadBool(4),
                PenEraserEnabled = reader.ReadBool(5),
                PenCursorHideEnabled = reader.ReadBool(6),
                AnchorClickSelectEnabled = reader.ReadBool(7),
                AnchorDoubleClickCameraLockEnabled = reader.ReadBool(8)
            };
        }
    }
}

/// <summary>
/// A single curve point stored as two float slots. It is also written inline as an element of
/// PenInputSettingsDto.PenPressureCurve.
/// </summary>
[RpcTable]
public class PressureCurvePointDto : IRpcSerializable<PressureCurvePointDto>
{
    public float X { get; set; }
    public float Y { get; set; }

    public static IRpcSerializer<PressureCurvePointDto> Serializer { get; } = new _Serializer();

    private sealed class _Serializer : IRpcSerializer<PressureCurvePointDto>
    {
        public RpcBuffer Serialize(PressureCurvePointDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Two slots: X in 0 and Y in 1.
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, PressureCurvePointDto value)
        {
            writer.WriteFloat(0, value.X);
            writer.WriteFloat(1, value.Y);
        }

        public PressureCurvePointDto Deserialize(FlatBufferReader reader)
        {
            return new PressureCurvePointDto
            {
                X = reader.ReadFloat(0),
                Y = reader.ReadFloat(1)
            };
        }
    }
}

/// <summary>
/// Wrapper table whose only slot, 0, holds the vector of BrushPresetDto tables.
/// </summary>
[RpcTable]
public class BrushPresetListDto : IRpcSerializable<BrushPresetListDto>
{
    public IList<BrushPresetDto> Presets { get; set; } = [];

    public static IRpcSerializer<BrushPresetListDto> Serializer { get; } = new _Serializer();

    private sealed class _Serializer : IRpcSerializer<BrushPresetListDto>
    {
        public RpcBuffer Serialize(BrushPresetListDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, BrushPresetListDto value)
        {
            // Each preset is embedded through BrushPresetDto's WriteFields, so the list and all
            // its presets end up in one buffer.
            writer.WriteTableVector(0, value.Presets,
                (w, v) => BrushPresetDto.Serializer.WriteFields(w, v));
        }

        /// <summary>
        /// If the reader yields null for the preset vector, Presets becomes an empty list.
        /// </summary>
        public BrushPresetListDto Deserialize(FlatBufferReader reader)
        {
            return new BrushPresetListDto
            {
                Presets = reader.ReadTableVector(0,
                    r => BrushPresetDto.Serializer.Deserialize(r)) ?? []
            };
        }
    }
}

[RpcTable]
public class TelestratorDrawSettingsDto : IRpcSerializable<TelestratorDrawSettingsDto>
{
    public IList<string> Colors { get; set; } = [];
    public IList<string> ThicknessPresets { get; set; } = [];
    public IList<TelestratorHotkeyBindingDto> Hotkeys { get; set; } = [];
    public IList<TelestratorPresetHotkeyBindingDto> PresetHotkeys { get; set; } = [];
    public float DefaultVanishTime { get; set; }
    /// <summary>
    /// The wallClock default applies only to instances built in code. Deserialize overwrites it
    /// with whatever ReadString returns for slot 5.
    /// </summary>
    public string DefaultTimeMode { get; set; } = "wallClock";
    public IList<string> VanishPresets { get; set; } = [];
    public int AutoActivateDrawingOnToolSelection { get; set; }

    public static IRpcSerializer<TelestratorDrawSettingsDto> Serializer { get; } = new _Serializer();

    private sealed class _Serializer : IRpcSerializer<TelestratorDrawSettingsDto>
    {
        public RpcBuffer Serialize(TelestratorDrawSettingsDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Eight slots, 0 through 7: three string vectors, two table vectors, a float, a string
            // and an int.
            return writer.Finish(8);
        }

        public void WriteFields(FlatBufferWriter writer, TelestratorDrawSettingsDto value)
        {
            // Colors, ThicknessPresets and VanishPresets are plain string vectors written with
            // WriteStringVector. The two hotkey lists hold nested tables instead.
            writer.WriteStringVector(0, value.Colors);
            writer.WriteStringVector(1, value.ThicknessPresets);
            writer.WriteTableVector(2, value.Hotkeys,
                (w, v) => TelestratorHotkeyBindingDto.Serializer.WriteFields(w, v));
            writer.WriteTableVector(3, value.PresetHotkeys,
                (w, v) => TelestratorPresetHotkeyBindingDto.Serializer.WriteFields(w, v));
            writer.WriteFloat(4, value.DefaultVanishTime);
            writer.WriteString(5, value.DefaultTimeMode);
            writer.WriteStringVector(6, value.VanishPresets);
            writer.WriteInt(7, value.AutoActivateDrawingOnToolSelection);
        }

        public TelestratorDrawSettingsDto Deserialize(FlatBufferReader reader)
        {
            // Reads mirror the writes slot by slot. All five list properties fall back to empty
            // lists when the reader yields null.
            return new TelestratorDrawSettingsDto
            {
                Colors = reader.ReadStringVector(0) ?? [],
                ThicknessPresets = reader.ReadStringVector(1) ?? [],
                Hotkeys = reader.ReadTableVector(2,
                    r => TelestratorHotkeyBindingDto.Serializer.Deserialize(r)) ?? [],
                PresetHotkeys = reader.ReadTableVector(3,
                    r => TelestratorPresetHotkeyBindingDto.Serializer.Deserialize(r)) ?? [],
                DefaultVanishTime = reader.ReadFloat(4),
                DefaultTimeMode = reader.ReadString(5),
                VanishPresets = reader.ReadStringVector(6) ?? [],
                AutoActivateDrawingOnToolSelection = reader.ReadInt(7)
            };
        }
    }
}

/// <summary>
/// Binding with an integer Action in slot 0, then hotkey text, hotkey code and modifier list in
/// slots 1 to 3. The layout matches TelestratorPresetHotkeyBindingDto except for slot 0, which
/// holds an int here instead of a string.
/// </summary>
[RpcTable]
public class TelestratorHotkeyBindingDto : IRpcSerializable<TelestratorHotkeyBindingDto>
{
    public int Action { get; set; }
    public string Hotkey { get; set; } = "";
    public string HotkeyCode { get; set; } = "";
    public IList<string> Modifiers { get; set; } = [];

    public static IRpcSerializer<TelestratorHotkeyBindingDto> Serializer { get; } = new _Serializer();

    private sealed class _Serializer : IRpcSerializer<TelestratorHotkeyBindingDto>
    {
        public RpcBuffer Serialize(TelestratorHotkeyBindingDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Four slots, 0 through 3.
            return writer.Finish(4);
        }

        public void WriteFields(FlatBufferWriter writer, TelestratorHotkeyBindingDto value)
        {
            // Action is written as an int, while the three fields after it are text. Deserialize
            // reads slot 0 back with ReadInt to match.
            writer.WriteInt(0, value.Action);
            writer.WriteString(1, value.Hotkey);
            writer.WriteString(2, value.HotkeyCode);
            writer.WriteStringVector(3, value.Modifiers);
        }

        public TelestratorHotkeyBindingDto Deserialize(FlatBufferReader reader)
        {
            return new TelestratorHotkeyBindingDto
            {
                Action = reader.ReadInt(0),
                Hotkey = reader.ReadString(1),
                HotkeyCode = reader.ReadString(2),
                Modifiers = reader.ReadStringVector(3) ?? []
            };
        }
    }
}

/// <summary>
/// Uses the same slots 1 to 3 as TelestratorHotkeyBindingDto, but slot 0 carries the PresetId
/// string.
/// </summary>
[RpcTable]
public class TelestratorPresetHotkeyBindingDto : IRpcSerializable<TelestratorPresetHotkeyBindingDto>
{
    public string PresetId { get; set; } = "";
    public string Hotkey { get; set; } = "";
    public string HotkeyCode { get; set; } = "";
    public IList<string> Modifiers { get; set; } = [];

    public static IRpcSerializer<TelestratorPresetHotkeyBindingDto> Serializer { get; } = new _Serializer();

    private sealed class _Serializer : IRpcSerializer<TelestratorPresetHotkeyBindingDto>
    {
        public RpcBuffer Serialize(TelestratorPresetHotkeyBindingDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Four slots: PresetId, Hotkey, HotkeyCode and Modifiers in 0 to 3.
            return writer.Finish(4);
        }

        public void WriteFields(FlatBufferWriter writer, TelestratorPresetHotkeyBindingDto value)
        {
            writer.WriteString(0, value.PresetId);
            writer.WriteString(1, value.Hotkey);
            writer.WriteString(2, value.HotkeyCode);
            writer.WriteStringVector(3, value.Modifiers);
        }

        public TelestratorPresetHotkeyBindingDto Deserialize(FlatBufferReader reader)
        {
            // Modifiers falls back to an empty list when the reader yields null. The three strings
            // are assigned exactly as ReadString returns them.
            return new TelestratorPresetHotkeyBindingDto
            {
                PresetId = reader.ReadString(0),
                Hotkey = reader.ReadString(1),
                HotkeyCode = reader.ReadString(2),
                Modifiers = reader.ReadStringVector(3) ?? []
            };
        }
    }
}
