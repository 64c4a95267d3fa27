/*
 * Routes companion.* RPC calls to an ICompanionRpc implementation and defines the argument classes
 * for swap_sides, activate_style_set and set_hotkeys_enabled. Each argument class writes its
 * properties into numbered FlatBuffer slots and reads them back from the same slots.
 * ParameterTypes gives, for each method name, the argument class InvokeAsync expects, with null
 * marking methods that take none. InvokeAsync checks the argument object's type, unpacks its
 * properties in the order the interface method takes them, and awaits the call, returning its
 * result or null. IsSubscription and GetChannel single out the two subscribe_ methods, whose
 * results are handed back without awaiting.
 */
#nullable disable
using MiviDex.Rpc;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiviDex.Web.Rpc.Generated
{
    /// <summary>
    /// Args for companion.swap_sides
    /// </summary>
    public sealed class SwapSides_Args : IRpcSerializable<SwapSides_Args>
    {
        /// <summary>
        /// Stored in slot 0 as an unsigned 32-bit value and handed by InvokeAsync to SwapSides as
        /// is.
        /// </summary>
        public uint SeriesId { get; set; }

        /// <summary>
        /// Deserialize builds each instance through this parameterless constructor and sets
        /// SeriesId afterwards, so a new object holds 0 until the read assigns it.
        /// </summary>
        public SwapSides_Args() { }

        /// <summary>
        /// One serializer object is shared by every caller; it has no fields, so concurrent calls
        /// through it do not affect each other.
        /// </summary>
        public static IRpcSerializer<SwapSides_Args> Serializer { get; } = new SwapSides_Args_Serializer();

        private sealed class SwapSides_Args_Serializer : IRpcSerializer<SwapSides_Args>
        {
            public RpcBuffer Serialize(SwapSides_Args value)
            {
                // A fresh writer per call keeps the buffers of separate Serialize calls apart.
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // Finish gets 1, matching the single slot, 0, written by WriteFields;
                // ActivateStyleSet_Args passes 2 for its two slots.
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, SwapSides_Args value)
            {
                // This slot index must stay the one Deserialize reads; if the two differ, SeriesId
                // is read from the wrong place.
                writer.WriteUInt(0, value.SeriesId);
            }

            public SwapSides_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SwapSides_Args();
                result.SeriesId = reader.ReadUInt(0);
                return result;
            }
        }
    }

    /// <summary>
    /// Args for companion.activate_style_set
    /// </summary>
    public sealed class ActivateStyleSet_Args : IRpcSerializable<ActivateStyleSet_Args>
    {
        /// <summary>
        /// Slot 0 on the wire and the first argument passed to ActivateStyleSet.
        /// </summary>
        public string Phase { get; set; }
        /// <summary>
        /// Slot 1 on the wire and the second argument to ActivateStyleSet; changing the slot
        /// numbers in only one of WriteFields or Deserialize would swap Phase and Name.
        /// </summary>
        public string Name { get; set; }

        public ActivateStyleSet_Args() { }

        public static IRpcSerializer<ActivateStyleSet_Args> Serializer { get; } = new ActivateStyleSet_Args_Serializer();

        private sealed class ActivateStyleSet_Args_Serializer : IRpcSerializer<ActivateStyleSet_Args>
        {
            public RpcBuffer Serialize(ActivateStyleSet_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // 2 matches the two slots, 0 and 1, filled by WriteFields.
                return writer.Finish(2);
            }

            public void WriteFields(FlatBufferWriter writer, ActivateStyleSet_Args value)
            {
                writer.WriteString(0, value.Phase);
                writer.WriteString(1, value.Name);
            }

            public ActivateStyleSet_Args Deserialize(FlatBufferReader reader)
            {
                var result = new ActivateStyleSet_Args();
                result.Phase = reader.ReadString(0);
                result.Name = reader.ReadString(1);
                return result;
            }
        }
    }

    /// <summary>
    /// Args for companion.set_hotkeys_enabled
    /// </summary>
    public sealed class SetHotkeysEnabled_Args : IRpcSerializable<SetHotkeysEnabled_Args>
    {
        /// <summary>
        /// Written with WriteBool and read with ReadBool in slot 0, then passed straight to
        /// SetHotkeysEnabled.
        /// </summary>
        public bool Enabled { get; set; }

        public SetHotkeysEnabled_Args() { }

        public static IRpcSerializer<SetHotkeysEnabled_Args> Serializer { get; } = new SetHotkeysEnabled_Args_Serializer();

        private sealed class SetHotkeysEnabled_Args_Serializer : IRpcSerializer<SetHotkeysEnabled_Args>
        {
            public RpcBuffer Serialize(SetHotkeysEnabled_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // 1 matches the one slot written below.
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, SetHotkeysEnabled_Args value)
            {
                writer.WriteBool(0, value.Enabled);
            }

            public SetHotkeysEnabled_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SetHotkeysEnabled_Args();
                result.Enabled = reader.ReadBool(0);
                return result;
            }
        }
    }

    /// <summary>
    /// Dispatcher for Companion
    /// </summary>
    public sealed class CompanionRpcDispatcher : IRpcDispatcher
    {
        /// <summary>
        /// A single shared dispatcher; its only state is the static method table, so one instance
        /// serves every call.
        /// </summary>
        public static CompanionRpcDispatcher Instance { get; } = new CompanionRpcDispatcher();

        /// <summary>
        /// Keys are the method names InvokeAsync handles, each with its own case; the value is the
        /// class that case casts args to, or null for methods such as companion.get_status that
        /// take no arguments. A name added here without a case would reach the default branch and
        /// throw.
        /// </summary>
        private static readonly Dictionary<string, Type> _parameterTypes = new()
        {
            ["companion.execute_caster_command"] = typeof(ExecuteCasterCommand_Args),
            ["companion.get_active_overlays"] = null,
            ["companion.subscribe_panel_state"] = null,
            ["companion.cinematic_arm"] = typeof(CinematicArm_Args),
            ["companion.cinematic_go"] = null,
            ["companion.cinematic_play"] = typeof(CinematicPlay_Args),
            ["companion.cinematic_stop"] = null,
            ["companion.subscribe_cinematic_playback"] = null,
            ["companion.get_status"] = null,
            ["companion.get_slow_state"] = null,
            ["companion.set_mock"] = typeof(SetMock_Args),
            ["companion.show_postgame_component"] = typeof(ShowPostgameComponent_Args),
            ["companion.clear_postgame_component"] = null,
            ["companion.set_overlay_showing"] = typeof(SetOverlayShowing_Args),
            ["companion.select_series"] = typeof(SelectSeries_Args),
            ["companion.set_best_of"] = typeof(SetBestOf_Args),
            ["companion.set_game_result"] = typeof(SetGameResult_Args),
            ["companion.swap_sides"] = typeof(SwapSides_Args),
            ["companion.activate_style_set"] = typeof(ActivateStyleSet_Args),
            ["companion.set_hotkeys_enabled"] = typeof(SetHotkeysEnabled_Args),
        };

        /// <summary>
        /// Returns the static dictionary itself behind a read-only interface, so every caller sees
        /// the same 20 entries.
        /// </summary>
        public IReadOnlyDictionary<string, Type> ParameterTypes => _parameterTypes;

        /// <summary>
        /// Picks the case by exact method name and checks args against the class listed in
        /// ParameterTypes. It then awaits the matching ICompanionRpc method. Methods with a result
        /// return it, and the rest return null once their task completes. Exceptions from the
        /// implementation are rethrown by await.
        /// </summary>
        public async Task<object> InvokeAsync(object implementation, string method, object args)
        {
            // Throws InvalidCastException before any method runs if implementation is not an
            // ICompanionRpc.
            var impl = (ICompanionRpc)implementation;
            switch (method)
            {
                case "companion.execute_caster_command":
                    {
                        // as yields null both when args is null and when it is another class, so
                        // both surface as the same BadRequest rather than a cast exception.
                        var typedArgs = args as ExecuteCasterCommand_Args;
                        if (typedArgs == null) throw RpcException.BadRequest("Method 'companion.execute_caster_command' requires arguments of type 'ExecuteCasterCommand_Args'");
                        // The command's result is returned to the caller boxed as object.
                        return await impl.ExecuteCasterCommand(typedArgs.Cmd);
                    }
                case "companion.get_active_overlays":
                    {
                        return await impl.GetActiveOverlays();
                    }
                case "companion.subscribe_panel_state":
                    {
                        // Not awaited: whatever SubscribePanelState returns is handed back as is,
                        // in line with IsSubscription returning true for this name.
                        return impl.SubscribePanelState();
                    }
                case "companion.cinematic_arm":
                    {
                        var typedArgs = args as CinematicArm_Args;
                        if (typedArgs == null) throw RpcException.BadRequest("Method 'companion.cinematic_arm' requires arguments of type 'CinematicArm_Args'");
                        // CinematicArm has no result to forward, so once the awaited call finishes
                        // the case returns null.
                        await impl.CinematicArm(typedArgs.Id);
                        return null;
                    }
                case "companion.cinematic_go":
                    {
                        await impl.CinematicGo();
                        return null;
                    }
                case "companion.cinematic_play":
                    {
                        var typedArgs = args as CinematicPlay_Args;
                        if (typedArgs == null) throw RpcException.BadRequest("Method 'companion.cinematic_play' requires arguments of type 'CinematicPlay_Args'");
                        await impl.CinematicPlay(typedArgs.Id);
                        return null;
                    }
                case "companion.cinematic_stop":
                    {
                        await impl.CinematicStop();
                        return null;
                    }
                case "companion.subscribe_cinematic_playback":
                    {
                        // Also returned without await, like subscribe_panel_state.
                        return impl.SubscribeCinematicPlayback();
                    }
                case "companion.get_status":
                    {
                        return await impl.GetStatus();
                    }
                case "companion.get_slow_state":
                    {
                        return await impl.GetSlowState();
                    }
                case "companion.set_mock":
                    {
                        var typedArgs = args as SetMock_Args;
                        if (typedArgs == null) throw RpcException.BadRequest("Method 'companion.set_mock' requires arguments of type 'SetMock_Args'");
                        // Phase is passed first and Enabled second.
                        await impl.SetMock(typedArgs.Phase, typedArgs.Enabled);
                        return null;
                    }
                case "companion.show_postgame_component":
                    {
                        var typedArgs = args as ShowPostgameComponent_Args;
                        if (typedArgs == null) throw RpcException.BadRequest("Method 'companion.show_postgame_component' requires arguments of type 'ShowPostgameComponent_Args'");
                        // The four properties are passed in the order ShowPostgameComponent takes
                        // them: ComponentType, Scope, TeamSide, PlayerIndex.
                        await impl.ShowPostgameComponent(typedArgs.ComponentType, typedArgs.Scope, typedArgs.TeamSide, typedArgs.PlayerIndex);
                        return null;
                    }
                case "companion.clear_postgame_component":
                    {
                        await impl.ClearPostgameComponent();
                        return null;
                    }
                case "companion.set_overlay_showing":
                    {
                        var typedArgs = args as SetOverlayShowing_Args;
                        if (typedArgs == null) throw RpcException.BadRequest("Method 'companion.set_overlay_showing' requires arguments of type 'SetOverlayShowing_Args'");
                        await impl.SetOverlayShowing(typedArgs.OverlayName, typedArgs.Show);
                        return null;
                    }
                case "companion.select_series":
                    {
                        var typedArgs = args as SelectSeries_Args;
                        if (typedArgs == null) throw RpcException.BadRequest("Method 'companion.select_series' requires arguments of type 'SelectSeries_Args'");
                        await impl.SelectSeries(typedArgs.SeriesId);
                        return null;
                    }
                case "companion.set_best_of":
                    {
                        var typedArgs = args as SetBestOf_Args;
                        if (typedArgs == null) throw RpcException.BadRequest("Method 'companion.set_best_of' requires arguments of type 'SetBestOf_Args'");
                        await impl.SetBestOf(typedArgs.BestOf);
                        return null;
                    }
                case "companion.set_game_result":
                    {
                        var typedArgs = args as SetGameResult_Args;
                        if (typedArgs == null) throw RpcException.BadRequest("Method 'companion.set_game_result' requires arguments of type 'SetGameResult_Args'");
                        // Selection comes before GameId in the call.
                        await impl.SetGameResult(typedArgs.Selection, typedArgs.GameId);
                        return null;
                    }
                case "companion.swap_sides":
                    {
                        var typedArgs = args as SwapSides_Args;
                        if (typedArgs == null) throw RpcException.BadRequest("Method 'companion.swap_sides' requires arguments of type 'SwapSides_Args'");
                        await impl.SwapSides(typedArgs.SeriesId);
                        return null;
                    }
                case "companion.activate_style_set":
                    {
                        var typedArgs = args as ActivateStyleSet_Args;
                        if (typedArgs == null) throw RpcException.BadRequest("Method 'companion.activate_style_set' requires arguments of type 'ActivateStyleSet_Args'");
                        await impl.ActivateStyleSet(typedArgs.Phase, typedArgs.Name);
                        return null;
                    }
                case "companion.set_hotkeys_enabled":
                    {
                        var typedArgs = args as SetHotkeysEnabled_Args;
                        if (typedArgs == null) throw RpcException.BadRequest("Method 'companion.set_hotkeys_enabled' requires arguments of type 'SetHotkeysEnabled_Args'");
                        await impl.SetHotkeysEnabled(typedArgs.Enabled);
                        return null;
                    }
                default:
                    // A name with no case raises InvalidOperationException, not the
                    // RpcException.BadRequest used for a wrong argument type.
                    throw new InvalidOperationException($"Unknown method: {method}");
            }
        }

        /// <summary>
        /// True only for the two methods whose cases return the implementation's result without
        /// awaiting it; every other name, unknown ones included, gives false.
        /// </summary>
        public bool IsSubscription(string method)
        {
            switch (method)
            {
                case "companion.subscribe_panel_state": return true;
                case "companion.subscribe_cinematic_playback": return true;
                default: return false;
            }
        }

        /// <summary>
        /// Each subscription's channel name is its own method name, e.g.
        /// companion.subscribe_panel_state maps to itself; other names give null.
        /// </summary>
        public string GetChannel(string method)
        {
            switch (method)
            {
                case "companion.subscribe_panel_state": return "companion.subscribe_panel_state";
                case "companion.subscribe_cinematic_playback": return "companion.subscribe_cinematic_playback";
                default: return null;
            }
        }

        /// <summary>
        /// Every method name, known or not, is reported as needing authentication.
        /// </summary>
        public bool RequiresAuth(string method) => true;
    }
}
