/*
 * Routes drawing_config.* RPC calls to an IDrawingConfigRpc implementation and defines the
 * argument classes for its five methods that take input. Two of those classes hold a plain string
 * id. The other three hold a nested DTO, which WriteFields stores as a table in slot 0 through
 * that DTO's own serializer and which Deserialize rebuilds through the same serializer.
 * InvokeAsync checks the argument type and calls the matching interface method. It returns the
 * result for the get, save, delete and apply methods, or null for the two setters. No method here
 * is a subscription, and every method requires authentication.
 */
#nullable disable
using MiviDex.Rpc;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiviDex.Web.Rpc.Generated
{
    /// <summary>
    /// Args for drawing_config.save_brush_preset
    /// </summary>
    public sealed class SaveBrushPreset_Args : IRpcSerializable<SaveBrushPreset_Args>
    {
        /// <summary>
        /// Written as a nested table rather than a scalar; the layout of its own fields comes from
        /// BrushPresetDto.Serializer, not from this class.
        /// </summary>
        public global::MiviDex.Rpc.Contracts.BrushPresetDto Preset { get; set; }

        public SaveBrushPreset_Args() { }

        /// <summary>
        /// Shared by all callers; the nested serializer class has no fields.
        /// </summary>
        public static IRpcSerializer<SaveBrushPreset_Args> Serializer { get; } = new SaveBrushPreset_Args_Serializer();

        private sealed class SaveBrushPreset_Args_Serializer : IRpcSerializer<SaveBrushPreset_Args>
        {
            public RpcBuffer Serialize(SaveBrushPreset_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // 1 matches the single slot holding the nested table.
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, SaveBrushPreset_Args value)
            {
                // WriteTable is given the DTO and a callback that calls
                // BrushPresetDto.Serializer.WriteFields with the outer writer, so the preset's
                // fields go into this same buffer under slot 0.
                writer.WriteTable(0, value.Preset, (w, v) => global::MiviDex.Rpc.Contracts.BrushPresetDto.Serializer.WriteFields(w, v));
            }

            public SaveBrushPreset_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SaveBrushPreset_Args();
                // ReadTable passes the nested table in slot 0 to
                // BrushPresetDto.Serializer.Deserialize; the index must match the 0 used by
                // WriteFields.
                result.Preset = reader.ReadTable(0, r => global::MiviDex.Rpc.Contracts.BrushPresetDto.Serializer.Deserialize(r));
                return result;
            }
        }
    }

    /// <summary>
    /// Args for drawing_config.delete_brush_preset
    /// </summary>
    public sealed class DeleteBrushPreset_Args : IRpcSerializable<DeleteBrushPreset_Args>
    {
        /// <summary>
        /// Slot 0 string naming the preset; InvokeAsync returns whatever DeleteBrushPreset yields
        /// for it.
        /// </summary>
        public string Id { get; set; }

        public DeleteBrushPreset_Args() { }

        public static IRpcSerializer<DeleteBrushPreset_Args> Serializer { get; } = new DeleteBrushPreset_Args_Serializer();

        private sealed class DeleteBrushPreset_Args_Serializer : IRpcSerializer<DeleteBrushPreset_Args>
        {
            public RpcBuffer Serialize(DeleteBrushPreset_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // 1 matches the one string slot.
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, DeleteBrushPreset_Args value)
            {
                writer.WriteString(0, value.Id);
            }

            public DeleteBrushPreset_Args Deserialize(FlatBufferReader reader)
            {
                var result = new DeleteBrushPreset_Args();
                result.Id = reader.ReadString(0);
                return result;
            }
        }
    }

    /// <summary>
    /// Args for drawing_config.apply_brush_preset
    /// </summary>
    public sealed class ApplyBrushPreset_Args : IRpcSerializable<ApplyBrushPreset_Args>
    {
        /// <summary>
        /// Slot 0 string, passed to ApplyBrushPreset, whose result InvokeAsync returns.
        /// </summary>
        public string Id { get; set; }

        public ApplyBrushPreset_Args() { }

        public static IRpcSerializer<ApplyBrushPreset_Args> Serializer { get; } = new ApplyBrushPreset_Args_Serializer();

        private sealed class ApplyBrushPreset_Args_Serializer : IRpcSerializer<ApplyBrushPreset_Args>
        {
            public RpcBuffer Serialize(ApplyBrushPreset_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, ApplyBrushPreset_Args value)
            {
                writer.WriteString(0, value.Id);
            }

            public ApplyBrushPreset_Args Deserialize(FlatBufferReader reader)
            {
                var result = new ApplyBrushPreset_Args();
                result.Id = reader.ReadString(0);
                return result;
            }
        }
    }

    /// <summary>
    /// Args for drawing_config.set_telestrator_draw_settings
    /// </summary>
    public sealed class SetTelestratorDrawSettings_Args : IRpcSerializable<SetTelestratorDrawSettings_Args>
    {
        /// <summary>
        /// Nested table in slot 0, written and read through TelestratorDrawSettingsDto.Serializer.
        /// </summary>
        public TelestratorDrawSettingsDto Settings { get; set; }

        public SetTelestratorDrawSettings_Args() { }

        public static IRpcSerializer<SetTelestratorDrawSettings_Args> Serializer { get; } = new SetTelestratorDrawSettings_Args_Serializer();

        private sealed class SetTelestratorDrawSettings_Args_Serializer : IRpcSerializer<SetTelestratorDrawSettings_Args>
        {
            public RpcBuffer Serialize(SetTelestratorDrawSettings_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, SetTelestratorDrawSettings_Args value)
            {
                // The callback writes the settings' fields into the outer writer rather than
                // finishing a separate buffer.
                writer.WriteTable(0, value.Settings, (w, v) => TelestratorDrawSettingsDto.Serializer.WriteFields(w, v));
            }

            public SetTelestratorDrawSettings_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SetTelestratorDrawSettings_Args();
                // Reads slot 0, the same index WriteFields uses.
                result.Settings = reader.ReadTable(0, r => TelestratorDrawSettingsDto.Serializer.Deserialize(r));
                return result;
            }
        }
    }

    /// <summary>
    /// Args for drawing_config.set_pen_input_settings
    /// </summary>
    public sealed class SetPenInputSettings_Args : IRpcSerializable<SetPenInputSettings_Args>
    {
        /// <summary>
        /// Nested table in slot 0, handled through PenInputSettingsDto.Serializer in the same way
        /// as the telestrator settings.
        /// </summary>
        public PenInputSettingsDto Settings { get; set; }

        public SetPenInputSettings_Args() { }

        public static IRpcSerializer<SetPenInputSettings_Args> Serializer { get; } = new SetPenInputSettings_Args_Serializer();

        private sealed class SetPenInputSettings_Args_Serializer : IRpcSerializer<SetPenInputSettings_Args>
        {
            public RpcBuffer Serialize(SetPenInputSettings_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, SetPenInputSettings_Args value)
            {
                // Slot 0 here and in Deserialize must agree, or the settings table is not found
                // where it was written.
                writer.WriteTable(0, value.Settings, (w, v) => PenInputSettingsDto.Serializer.WriteFields(w, v));
            }

            public SetPenInputSettings_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SetPenInputSettings_Args();
                result.Settings = reader.ReadTable(0, r => PenInputSettingsDto.Serializer.Deserialize(r));
                return result;
            }
        }
    }

    /// <summary>
    /// Dispatcher for DrawingConfig
    /// </summary>
    public sealed class DrawingConfigRpcDispatcher : IRpcDispatcher
    {
        /// <summary>
        /// One shared instance; the dispatcher keeps only the static method table.
        /// </summary>
        public static DrawingConfigRpcDispatcher Instance { get; } = new DrawingConfigRpcDispatcher();

        /// <summary>
        /// Eight method names, each with a case in InvokeAsync; the three getters map to null
        /// because they take no arguments.
        /// </summary>
        private static readonly Dictionary<string, Type> _parameterTypes = new()
        {
            ["drawing_config.get_brush_presets"] = null,
            ["drawing_config.save_brush_preset"] = typeof(SaveBrushPreset_Args),
            ["drawing_config.delete_brush_preset"] = typeof(DeleteBrushPreset_Args),
            ["drawing_config.apply_brush_preset"] = typeof(ApplyBrushPreset_Args),
            ["drawing_config.get_telestrator_draw_settings"] = null,
            ["drawing_config.set_telestrator_draw_settings"] = typeof(SetTelestratorDrawSettings_Args),
            ["drawing_config.get_pen_input_settings"] = null,
            ["drawing_config.set_pen_input_settings"] = typeof(SetPenInputSettings_Args),
        };

        /// <summary>
        /// Exposes the static dictionary itself through a read-only interface.
        /// </summary>
        public IReadOnlyDictionary<string, Type> ParameterTypes => _parameterTypes;

        /// <summary>
        /// Switches on the exact method name, checks args with as, then awaits the
        /// IDrawingConfigRpc call. Getters and the three preset methods return their result. The
        /// two setters return null.
        /// </summary>
        public async Task<object> InvokeAsync(object implementation, string method, object args)
        {
            // A wrong implementation type throws InvalidCastException here, before any case runs.
            var impl = (IDrawingConfigRpc)implementation;
            switch (method)
            {
                case "drawing_config.get_brush_presets":
                    {
                        return await impl.GetBrushPresets();
                    }
                case "drawing_config.save_brush_preset":
                    {
                        var typedArgs = args as SaveBrushPreset_Args;
                        // A null or wrongly typed args both fail this check and produce the same
                        // BadRequest.
                        if (typedArgs == null) throw RpcException.BadRequest("Method 'drawing_config.save_brush_preset' requires arguments of type 'SaveBrushPreset_Args'");
                        // SaveBrushPreset's result is returned, unlike the two setters below.
                        return await impl.SaveBrushPreset(typedArgs.Preset);
                    }
                case "drawing_config.delete_brush_preset":
                    {
                        var typedArgs = args as DeleteBrushPreset_Args;
                        if (typedArgs == null) throw RpcException.BadRequest("Method 'drawing_config.delete_brush_preset' requires arguments of type 'DeleteBrushPreset_Args'");
                        return await impl.DeleteBrushPreset(typedArgs.Id);
                    }
                case "drawing_config.apply_brush_preset":
                    {
                        var typedArgs = args as ApplyBrushPreset_Args;
                        if (typedArgs == null) throw RpcException.BadRequest("Method 'drawing_config.apply_brush_preset' requires arguments of type 'ApplyBrushPreset_Args'");
                        return await impl.ApplyBrushPreset(typedArgs.Id);
                    }
                case "drawing_config.get_telestrator_draw_settings":
                    {
                        return await impl.GetTelestratorDrawSettings();
                    }
                case "drawing_config.set_telestrator_draw_settings":
                    {
                        var typedArgs = args as SetTelestratorDrawSettings_Args;
                        if (typedArgs == null) throw RpcException.BadRequest("Method 'drawing_config.set_telestrator_draw_settings' requires arguments of type 'SetTelestratorDrawSettings_Args'");
                        await impl.SetTelestratorDrawSettings(typedArgs.Settings);
                        // The setter has no result, so null is returned after the awaited call
                        // completes.
                        return null;
                    }
                case "drawing_config.get_pen_input_settings":
                    {
                        return await impl.GetPenInputSettings();
                    }
                case "drawing_config.set_pen_input_settings":
                    {
                        var typedArgs = args as SetPenInputSettings_Args;
                        if (typedArgs == null) throw RpcException.BadRequest("Method 'drawing_config.set_pen_input_settings' requires arguments of type 'SetPenInputSettings_Args'");
                        await impl.SetPenInputSettings(typedArgs.Settings);
                        return null;
                    }
                default:
                    // Unknown names raise InvalidOperationException rather than a BadRequest.
                    throw new InvalidOperationException($"Unknown method: {method}");
            }
        }

        /// <summary>
        /// No drawing_config method is a subscription, so this is false for every name, unknown
        /// ones included.
        /// </summary>
        public bool IsSubscription(string method)
        {
            return false;
        }

        /// <summary>
        /// No method here has a channel, so this returns null for every name.
        /// </summary>
        public string GetChannel(string method)
        {
            return null;
        }

        /// <summary>
        /// Every name, known or not, is reported as needing authentication.
        /// </summary>
        public bool RequiresAuth(string method) => true;
    }
}
