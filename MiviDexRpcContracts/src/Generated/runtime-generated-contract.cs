/*
 * Defines one argument wrapper per RPC method and a dispatcher per service group (hosted data,
 * draft, game and lease), plus argument wrappers for match methods. Each wrapper holds one value
 * and nests a private serializer that writes it to slot 0 of a flat buffer and reads it back from
 * the same slot. That value is either a string or a table whose contents are handed to the DTO's
 * own serializer. Each dispatcher is a stateless singleton: it maps method names to wrapper types,
 * and InvokeAsync casts the implementation to its service interface, checks the wrapper type for
 * the named method and forwards the one field. Only the data dispatcher marks a method as a
 * subscription with a channel, and every dispatcher requires auth for every method.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts.Generated
{
    /// <summary>
    /// Wraps the subscribe DTO so the data dispatcher can check the incoming args type. The DTO is
    /// carried as a nested table rather than spread across this object's own slots.
    /// </summary>
    public sealed class SubscribeChanges_Args : IRpcSerializable<SubscribeChanges_Args>
    {
        /// <summary>
        /// The nested serializer class is private, so this static property is the only way outside
        /// code reaches it; one instance is built when the type is first used and is shared after
        /// that.
        /// </summary>
        public static IRpcSerializer<SubscribeChanges_Args> Serializer { get; } = new SubscribeChanges_Args__Serializer();
        /// <summary>
        /// Not set by the default constructor, so it is null until Deserialize fills it or a caller
        /// assigns it.
        /// </summary>
        public Rpc.Contracts.HostedSubscribeArgsDto Args { get; set; }

        private sealed class SubscribeChanges_Args__Serializer : IRpcSerializer<SubscribeChanges_Args>
        {
            /// <summary>
            /// Creates a fresh writer on each call, so separate calls share no buffer state. It
            /// then writes the fields and finishes with 1; every wrapper in this file writes
            /// exactly one field and passes the same 1.
            /// </summary>
            public RpcBuffer Serialize(SubscribeChanges_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            /// <summary>
            /// Kept separate from Serialize so an enclosing serializer can write this object's
            /// fields into its own buffer. The lambda below does the same thing to the DTO by
            /// calling the DTO serializer's WriteFields.
            /// </summary>
            public void WriteFields(FlatBufferWriter writer, SubscribeChanges_Args value)
            {
                // Slot 0 must match the slot Deserialize reads. The static lambda passes the
                // nested writer to the DTO serializer, so the DTO's fields are written inside the
                // table and not at this level.
                writer.WriteTable(0, value.Args, static (w, v) => Rpc.Contracts.HostedSubscribeArgsDto.Serializer.WriteFields(w, v));
            }

            /// <summary>
            /// Mirrors WriteFields by reading slot 0 and delegating the table's contents to the
            /// same DTO serializer. Changing the slot or the DTO type on one side needs the same
            /// change on the other.
            /// </summary>
            public SubscribeChanges_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SubscribeChanges_Args();
                result.Args = reader.ReadTable(0, static r => Rpc.Contracts.HostedSubscribeArgsDto.Serializer.Deserialize(r));
                return result;
            }
        }
    }

    /// <summary>
    /// Routes the 'hosteddata.' method names to an IHostedDataRpc implementation. It keeps no
    /// per-instance state, so the single Instance can serve every call.
    /// </summary>
    public sealed class HostedDataRpcDispatcher : IRpcDispatcher
    {
        public static HostedDataRpcDispatcher Instance { get; } = new();

        /// <summary>
        /// Maps each method name to its expected wrapper type using ordinal comparison, so lookups
        /// are case-sensitive and ignore culture; 'HostedData.get_snapshot' would not be found.
        /// Every key needs a matching arm in InvokeAsync, or that method reaches the unknown-method
        /// exception.
        /// </summary>
        private static readonly Dictionary<string, System.Type> _parameterTypes = new(StringComparer.Ordinal)
        {
            { "hosteddata.get_snapshot", typeof(GetSnapshot_Args) },
            { "hosteddata.subscribe_changes", typeof(SubscribeChanges_Args) },
        };

        /// <summary>
        /// Read-only view of the static map, so callers can look up a wrapper type but cannot add
        /// or replace entries.
        /// </summary>
        public IReadOnlyDictionary<string, System.Type> ParameterTypes => _parameterTypes;

        /// <summary>
        /// The implementation is cast before the name is checked, so a wrong implementation type
        /// fails the cast even for an unknown method. The args are checked only in the chosen arm:
        /// a null or mismatched wrapper raises a BadRequest RpcException, while an unrouted name
        /// raises InvalidOperationException.
        /// </summary>
        public async Task<object> InvokeAsync(object implementation, string method, object args)
        {
            var impl = (IHostedDataRpc)implementation;
            // The get_snapshot arm awaits its call and returns the result as object. The
            // subscribe_changes arm returns whatever SubscribeChanges produces without awaiting
            // it, which matches IsSubscription reporting true for that name.
            return method switch
            {
                "hosteddata.get_snapshot" => await impl.GetSnapshot(
                    (args as GetSnapshot_Args ?? throw RpcException.BadRequest("Method 'hosteddata.get_snapshot' requires arguments of type 'GetSnapshot_Args'")).WorkspaceId),
                "hosteddata.subscribe_changes" => impl.SubscribeChanges(
                    (args as SubscribeChanges_Args ?? throw RpcException.BadRequest("Method 'hosteddata.subscribe_changes' requires arguments of type 'SubscribeChanges_Args'")).Args),
                _ => throw new InvalidOperationException($"Unknown method: {method}"),
            };
        }

        /// <summary>
        /// True only for 'hosteddata.subscribe_changes'. Every other name, including names this
        /// dispatcher does not route, gives false.
        /// </summary>
        public bool IsSubscription(string method) => method switch
        {
            "hosteddata.subscribe_changes" => true,
            _ => false,
        };

        /// <summary>
        /// Works together with IsSubscription: the one subscription method maps to the
        /// 'hosteddata.events' channel and every other name gets null. Adding a subscription method
        /// means updating both switches.
        /// </summary>
        public string? GetChannel(string method) => method switch
        {
            "hosteddata.subscribe_changes" => "hosteddata.events",
            _ => null,
        };

        /// <summary>
        /// Ignores the name and returns true for every method, including names this dispatcher does
        /// not route.
        /// </summary>
        public bool RequiresAuth(string method) => true;
    }

    /// <summary>
    /// Carries only a workspace id. Unlike the table-based wrappers, its value is written directly
    /// as a string in slot 0.
    /// </summary>
    public sealed class ListDraftEvents_Args : IRpcSerializable<ListDraftEvents_Args>
    {
        public static IRpcSerializer<ListDraftEvents_Args> Serializer { get; } = new ListDraftEvents_Args__Serializer();
        /// <summary>
        /// Null until Deserialize sets it or a caller assigns it; whatever string is held here is
        /// written as-is to slot 0.
        /// </summary>
        public string WorkspaceId { get; set; }

        private sealed class ListDraftEvents_Args__Serializer : IRpcSerializer<ListDraftEvents_Args>
        {
            /// <summary>
            /// Same shape as every other Serialize in this file: a new writer, one field, then
            /// Finish(1).
            /// </summary>
            public RpcBuffer Serialize(ListDraftEvents_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, ListDraftEvents_Args value)
            {
                // Writes the string directly at slot 0 with no nested DTO serializer involved.
                writer.WriteString(0, value.WorkspaceId);
            }

            public ListDraftEvents_Args Deserialize(FlatBufferReader reader)
            {
                var result = new ListDraftEvents_Args();
                // Must read the same slot 0 that WriteFields writes, or the id comes back from the
                // wrong slot.
                result.WorkspaceId = reader.ReadString(0);
                return result;
            }
        }
    }

    /// <summary>
    /// Wraps a record-draft-event DTO, which the draft dispatcher passes on as the single Command
    /// argument.
    /// </summary>
    public sealed class RecordDraftEvent_Args : IRpcSerializable<RecordDraftEvent_Args>
    {
        public static IRpcSerializer<RecordDraftEvent_Args> Serializer { get; } = new RecordDraftEvent_Args__Serializer();
        /// <summary>
        /// Holds the whole DTO as one table field; the DTO's own serializer owns its internal
        /// layout.
        /// </summary>
        public Rpc.Contracts.HostedRecordDraftEventDto Command { get; set; }

        private sealed class RecordDraftEvent_Args__Serializer : IRpcSerializer<RecordDraftEvent_Args>
        {
            public RpcBuffer Serialize(RecordDraftEvent_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, RecordDraftEvent_Args value)
            {
                // Hands the nested writer to the DTO serializer, so the DTO's fields are written
                // inside the slot-0 table.
                writer.WriteTable(0, value.Command, static (w, v) => Rpc.Contracts.HostedRecordDraftEventDto.Serializer.WriteFields(w, v));
            }

            public RecordDraftEvent_Args Deserialize(FlatBufferReader reader)
            {
                var result = new RecordDraftEvent_Args();
                // Reads the slot-0 table back through the same DTO serializer that wrote it.
                result.Command = reader.ReadTable(0, static r => Rpc.Contracts.HostedRecordDraftEventDto.Serializer.Deserialize(r));
                return result;
            }
        }
    }

    /// <summary>
    /// Wraps a clear-draft DTO for the 'hosteddraft.clear_draft' method.
    /// </summary>
    public sealed class ClearDraft_Args : IRpcSerializable<ClearDraft_Args>
    {
        public static IRpcSerializer<ClearDraft_Args> Serializer { get; } = new ClearDraft_Args__Serializer();
        public Rpc.Contracts.HostedClearDraftDto Command { get; set; }

        private sealed class ClearDraft_Args__Serializer : IRpcSerializer<ClearDraft_Args>
        {
            public RpcBuffer Serialize(ClearDraft_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, ClearDraft_Args value)
            {
                // The slot and the DTO serializer here must match those used in Deserialize below.
                writer.WriteTable(0, value.Command, static (w, v) => Rpc.Contracts.HostedClearDraftDto.Serializer.WriteFields(w, v));
            }

            public ClearDraft_Args Deserialize(FlatBufferReader reader)
            {
                var result = new ClearDraft_Args();
                // Reads back the table that WriteFields wrote at slot 0.
                result.Command = reader.ReadTable(0, static r => Rpc.Contracts.HostedClearDraftDto.Serializer.Deserialize(r));
                return result;
            }
        }
    }

    /// <summary>
    /// Routes the 'hosteddraft.' method names to an IHostedDraftRpc implementation. All three
    /// methods are plain request and response calls with no subscriptions.
    /// </summary>
    public sealed class HostedDraftRpcDispatcher : IRpcDispatcher
    {
        public static HostedDraftRpcDispatcher Instance { get; } = new();

        /// <summary>
        /// Three entries, each with its own wrapper type. The keys must stay identical to the
        /// switch arms in InvokeAsync, because both use exact ordinal matching.
        /// </summary>
        private static readonly Dictionary<string, System.Type> _parameterTypes = new(StringComparer.Ordinal)
        {
            { "hosteddraft.list_draft_events", typeof(ListDraftEvents_Args) },
            { "hosteddraft.record_draft_event", typeof(RecordDraftEvent_Args) },
            { "hosteddraft.clear_draft", typeof(ClearDraft_Args) },
        };

        public IReadOnlyDictionary<string, System.Type> ParameterTypes => _parameterTypes;

        /// <summary>
        /// Every arm awaits its call, so the result is returned only after the task completes. A
        /// missing or mismatched wrapper throws BadRequest before the implementation method is
        /// called.
        /// </summary>
        public async Task<object> InvokeAsync(object implementation, string method, object args)
        {
            var impl = (IHostedDraftRpc)implementation;
            return method switch
            {
                "hosteddraft.list_draft_events" => await impl.ListDraftEvents(
                    (args as ListDraftEvents_Args ?? throw RpcException.BadRequest("Method 'hosteddraft.list_draft_events' requires arguments of type 'ListDraftEvents_Args'")).WorkspaceId),
                "hosteddraft.record_draft_event" => await impl.RecordDraftEvent(
                    (args as RecordDraftEvent_Args ?? throw RpcException.BadRequest("Method 'hosteddraft.record_draft_event' requires arguments of type 'RecordDraftEvent_Args'")).Command),
                "hosteddraft.clear_draft" => await impl.ClearDraft(
                    (args as ClearDraft_Args ?? throw RpcException.BadRequest("Method 'hosteddraft.clear_draft' requires arguments of type 'ClearDraft_Args'")).Command),
                _ => throw new InvalidOperationException($"Unknown method: {method}"),
            };
        }

        /// <summary>
        /// Has only the discard arm, so it returns false for every name.
        /// </summary>
        public bool IsSubscription(string method) => method switch
        {
            _ => false,
        };

        /// <summary>
        /// Has only the discard arm, so no draft method has a channel and every name gets null.
        /// </summary>
        public string? GetChannel(string method) => method switch
        {
            _ => null,
        };

        /// <summary>
        /// True for every name, so every draft method requires auth.
        /// </summary>
        public bool RequiresAuth(string method) => true;
    }

    /// <summary>
    /// Carries only the workspace id for 'hostedgame.list_games', written as a string at slot 0.
    /// </summary>
    public sealed class ListGames_Args : IRpcSerializable<ListGames_Args>
    {
        public static IRpcSerializer<ListGames_Args> Serializer { get; } = new ListGames_Args__Serializer();
        public string WorkspaceId { get; set; }

        private sealed class ListGames_Args__Serializer : IRpcSerializer<ListGames_Args>
        {
            public RpcBuffer Serialize(ListGames_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, ListGames_Args value)
            {
                // Writes the string at slot 0, which Deserialize reads back with ReadString(0).
                writer.WriteString(0, value.WorkspaceId);
            }

            public ListGames_Args Deserialize(FlatBufferReader reader)
            {
                var result = new ListGames_Args();
                // Reads slot 0 as a string to match WriteFields.
                result.WorkspaceId = reader.ReadString(0);
                return result;
            }
        }
    }

    /// <summary>
    /// Wraps the game-winner DTO for 'hostedgame.set_game_winner'.
    /// </summary>
    public sealed class SetGameWinner_Args : IRpcSerializable<SetGameWinner_Args>
    {
        public static IRpcSerializer<SetGameWinner_Args> Serializer { get; } = new SetGameWinner_Args__Serializer();
        public Rpc.Contracts.HostedGameWinnerDto Command { get; set; }

        private sealed class SetGameWinner_Args__Serializer : IRpcSerializer<SetGameWinner_Args>
        {
            public RpcBuffer Serialize(SetGameWinner_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, SetGameWinner_Args value)
            {
                // The DTO serializer writes the table's contents, so changes to the winner fields
                // belong in the DTO's serializer and not here.
                writer.WriteTable(0, value.Command, static (w, v) => Rpc.Contracts.HostedGameWinnerDto.Serializer.WriteFields(w, v));
            }

            public SetGameWinner_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SetGameWinner_Args();
                // Reads the slot-0 table back through the DTO serializer.
                result.Command = reader.ReadTable(0, static r => Rpc.Contracts.HostedGameWinnerDto.Serializer.Deserialize(r));
                return result;
            }
        }
    }

    /// <summary>
    /// Wraps the game-sides DTO for 'hostedgame.swap_game_sides'.
    /// </summary>
    public sealed class SwapGameSides_Args : IRpcSerializable<SwapGameSides_Args>
    {
        public static IRpcSerializer<SwapGameSides_Args> Serializer { get; } = new SwapGameSides_Args__Serializer();
        public Rpc.Contracts.HostedGameSidesDto Command { get; set; }

        private sealed class SwapGameSides_Args__Serializer : IRpcSerializer<SwapGameSides_Args>
        {
            public RpcBuffer Serialize(SwapGameSides_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, SwapGameSides_Args value)
            {
                // The nested writer goes to the sides DTO serializer, so the table holds that
                // DTO's fields.
                writer.WriteTable(0, value.Command, static (w, v) => Rpc.Contracts.HostedGameSidesDto.Serializer.WriteFields(w, v));
            }

            public SwapGameSides_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SwapGameSides_Args();
                // Reads slot 0 with the same DTO serializer that wrote it.
                result.Command = reader.ReadTable(0, static r => Rpc.Contracts.HostedGameSidesDto.Serializer.Deserialize(r));
                return result;
            }
        }
    }

    /// <summary>
    /// Wraps the game-update DTO for 'hostedgame.update_game'.
    /// </summary>
    public sealed class UpdateGame_Args : IRpcSerializable<UpdateGame_Args>
    {
        public static IRpcSerializer<UpdateGame_Args> Serializer { get; } = new UpdateGame_Args__Serializer();
        public Rpc.Contracts.HostedGameUpdateDto Command { get; set; }

        private sealed class UpdateGame_Args__Serializer : IRpcSerializer<UpdateGame_Args>
        {
            public RpcBuffer Serialize(UpdateGame_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, UpdateGame_Args value)
            {
                // Writes the update DTO as the slot-0 table through its own serializer.
                writer.WriteTable(0, value.Command, static (w, v) => Rpc.Contracts.HostedGameUpdateDto.Serializer.WriteFields(w, v));
            }

            public UpdateGame_Args Deserialize(FlatBufferReader reader)
            {
                var result = new UpdateGame_Args();
                // Reads it back from the same slot with the same serializer.
                result.Command = reader.ReadTable(0, static r => Rpc.Contracts.HostedGameUpdateDto.Serializer.Deserialize(r));
                return result;
            }
        }
    }

    /// <summary>
    /// Wraps the game-activate DTO for 'hostedgame.set_game_active'.
    /// </summary>
    public sealed class SetGameActive_Args : IRpcSerializable<SetGameActive_Args>
    {
        public static IRpcSerializer<SetGameActive_Args> Serializer { get; } = new SetGameActive_Args__Serializer();
        public Rpc.Contracts.HostedGameActivateDto Command { get; set; }

        private sealed class SetGameActive_Args__Serializer : IRpcSerializer<SetGameActive_Args>
        {
            public RpcBuffer Serialize(SetGameActive_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, SetGameActive_Args value)
            {
                // Writes the activate DTO as the slot-0 table.
                writer.WriteTable(0, value.Command, static (w, v) => Rpc.Contracts.HostedGameActivateDto.Serializer.WriteFields(w, v));
            }

            public SetGameActive_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SetGameActive_Args();
                // Reads slot 0 with the matching DTO serializer.
                result.Command = reader.ReadTable(0, static r => Rpc.Contracts.HostedGameActivateDto.Serializer.Deserialize(r));
                return result;
            }
        }
    }

    /// <summary>
    /// Routes the five 'hostedgame.' method names to an IHostedGameRpc implementation through one
    /// shared singleton.
    /// </summary>
    public sealed class HostedGameRpcDispatcher : IRpcDispatcher
    {
        public static HostedGameRpcDispatcher Instance { get; } = new();

        /// <summary>
        /// Five entries, one wrapper type per method. Only list_games takes a plain workspace id;
        /// the other four each take a single DTO Command.
        /// </summary>
        private static readonly Dictionary<string, System.Type> _parameterTypes = new(StringComparer.Ordinal)
        {
            { "hostedgame.list_games", typeof(ListGames_Args) },
            { "hostedgame.set_game_winner", typeof(SetGameWinner_Args) },
            { "hostedgame.swap_game_sides", typeof(SwapGameSides_Args) },
            { "hostedgame.update_game", typeof(UpdateGame_Args) },
            { "hostedgame.set_game_active", typeof(SetGameActive_Args) },
        };

        public IReadOnlyDictionary<string, System.Type> ParameterTypes => _parameterTypes;

        /// <summary>
        /// Each arm checks its own wrapper type and passes the one field on; for example,
        /// 'hostedgame.update_game' with an UpdateGame_Args forwards its Command and awaits the
        /// result. A ListGames_Args sent under that name fails the check and throws BadRequest.
        /// </summary>
        public async Task<object> InvokeAsync(object implementation, string method, object args)
        {
            var impl = (IHostedGameRpc)implementation;
            return method switch
            {
                "hostedgame.list_games" => await impl.ListGames(
                    (args as ListGames_Args ?? throw RpcException.BadRequest("Method 'hostedgame.list_games' requires arguments of type 'ListGames_Args'")).WorkspaceId),
                "hostedgame.set_game_winner" => await impl.SetGameWinner(
                    (args as SetGameWinner_Args ?? throw RpcException.BadRequest("Method 'hostedgame.set_game_winner' requires arguments of type 'SetGameWinner_Args'")).Command),
                "hostedgame.swap_game_sides" => await impl.SwapGameSides(
                    (args as SwapGameSides_Args ?? throw RpcException.BadRequest("Method 'hostedgame.swap_game_sides' requires arguments of type 'SwapGameSides_Args'")).Command),
                "hostedgame.update_game" => await impl.UpdateGame(
                    (args as UpdateGame_Args ?? throw RpcException.BadRequest("Method 'hostedgame.update_game' requires arguments of type 'UpdateGame_Args'")).Command),
                "hostedgame.set_game_active" => await impl.SetGameActive(
                    (args as SetGameActive_Args ?? throw RpcException.BadRequest("Method 'hostedgame.set_game_active' requires arguments of type 'SetGameActive_Args'")).Command),
                _ => throw new InvalidOperationException($"Unknown method: {method}"),
            };
        }

        /// <summary>
        /// Only the discard arm, so it returns false for every name, including unknown ones.
        /// </summary>
        public bool IsSubscription(string method) => method switch
        {
            _ => false,
        };

        /// <summary>
        /// Only the discard arm, so every name maps to a null channel.
        /// </summary>
        public string? GetChannel(string method) => method switch
        {
            _ => null,
        };

        /// <summary>
        /// True for every name, so every game method requires auth.
        /// </summary>
        public bool RequiresAuth(string method) => true;
    }

    /// <summary>
    /// Wraps the lease-acquire DTO for 'hostedlease.acquire_lease'.
    /// </summary>
    public sealed class AcquireLease_Args : IRpcSerializable<AcquireLease_Args>
    {
        public static IRpcSerializer<AcquireLease_Args> Serializer { get; } = new AcquireLease_Args__Serializer();
        public Rpc.Contracts.HostedLeaseAcquireDto Command { get; set; }

        private sealed class AcquireLease_Args__Serializer : IRpcSerializer<AcquireLease_Args>
        {
            public RpcBuffer Serialize(AcquireLease_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, AcquireLease_Args value)
            {
                // Writes the acquire DTO as the slot-0 table through its own serializer.
                writer.WriteTable(0, value.Command, static (w, v) => Rpc.Contracts.HostedLeaseAcquireDto.Serializer.WriteFields(w, v));
            }

            public AcquireLease_Args Deserialize(FlatBufferReader reader)
            {
                var result = new AcquireLease_Args();
                // Reads the slot-0 table back through the same serializer.
                result.Command = reader.ReadTable(0, static r => Rpc.Contracts.HostedLeaseAcquireDto.Serializer.Deserialize(r));
                return result;
            }
        }
    }

    /// <summary>
    /// Wraps the lease-heartbeat DTO for 'hostedlease.heartbeat'.
    /// </summary>
    public sealed class Heartbeat_Args : IRpcSerializable<Heartbeat_Args>
    {
        public static IRpcSerializer<Heartbeat_Args> Serializer { get; } = new Heartbeat_Args__Serializer();
        public Rpc.Contracts.HostedLeaseHeartbeatDto Command { get; set; }

        private sealed class Heartbeat_Args__Serializer : IRpcSerializer<Heartbeat_Args>
        {
            public RpcBuffer Serialize(Heartbeat_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, Heartbeat_Args value)
            {
                // Writes the heartbeat DTO at slot 0; its layout belongs to the DTO serializer.
                writer.WriteTable(0, value.Command, static (w, v) => Rpc.Contracts.HostedLeaseHeartbeatDto.Serializer.WriteFields(w, v));
            }

            public Heartbeat_Args Deserialize(FlatBufferReader reader)
            {
                var result = new Heartbeat_Args();
                // Reads slot 0 with the matching serializer.
                result.Command = reader.ReadTable(0, static r => Rpc.Contracts.HostedLeaseHeartbeatDto.Serializer.Deserialize(r));
                return result;
            }
        }
    }

    /// <summary>
    /// Wraps the lease-release DTO for 'hostedlease.release_lease'.
    /// </summary>
    public sealed class ReleaseLease_Args : IRpcSerializable<ReleaseLease_Args>
    {
        public static IRpcSerializer<ReleaseLease_Args> Serializer { get; } = new ReleaseLease_Args__Serializer();
        public Rpc.Contracts.HostedLeaseReleaseDto Command { get; set; }

        private sealed class ReleaseLease_Args__Serializer : IRpcSerializer<ReleaseLease_Args>
        {
            public RpcBuffer Serialize(ReleaseLease_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, ReleaseLease_Args value)
            {
                // Writes the release DTO as the slot-0 table.
                writer.WriteTable(0, value.Command, static (w, v) => Rpc.Contracts.HostedLeaseReleaseDto.Serializer.WriteFields(w, v));
            }

            public ReleaseLease_Args Deserialize(FlatBufferReader reader)
            {
                var result = new ReleaseLease_Args();
                // Reads it back from slot 0 through the same serializer.
                result.Command = reader.ReadTable(0, static r => Rpc.Contracts.HostedLeaseReleaseDto.Serializer.Deserialize(r));
                return result;
            }
        }
    }

    /// <summary>
    /// Routes the three 'hostedlease.' method names to an IHostedLeaseRpc implementation. None of
    /// them is a subscription.
    /// </summary>
    public sealed class HostedLeaseRpcDispatcher : IRpcDispatcher
    {
        public static HostedLeaseRpcDispatcher Instance { get; } = new();

        /// <summary>
        /// The map keys must stay in step with the switch arms below, because both use exact
        /// ordinal matching.
        /// </summary>
        private static readonly Dictionary<string, System.Type> _parameterTypes = new(StringComparer.Ordinal)
        {
            { "hostedlease.acquire_lease", typeof(AcquireLease_Args) },
            { "hostedlease.heartbeat", typeof(Heartbeat_Args) },
            { "hostedlease.release_lease", typeof(ReleaseLease_Args) },
        };

        public IReadOnlyDictionary<string, System.Type> ParameterTypes => _parameterTypes;

        /// <summary>
        /// Every arm awaits its call. A wrong wrapper type for the named method throws BadRequest,
        /// and a name with no arm throws InvalidOperationException.
        /// </summary>
        public async Task<object> InvokeAsync(object implementation, string method, object args)
        {
            var impl = (IHostedLeaseRpc)implementation;
            return method switch
            {
                "hostedlease.acquire_lease" => await impl.AcquireLease(
                    (args as AcquireLease_Args ?? throw RpcException.BadRequest("Method 'hostedlease.acquire_lease' requires arguments of type 'AcquireLease_Args'")).Command),
                "hostedlease.heartbeat" => await impl.Heartbeat(
                    (args as Heartbeat_Args ?? throw RpcException.BadRequest("Method 'hostedlease.heartbeat' requires arguments of type 'Heartbeat_Args'")).Command),
                "hostedlease.release_lease" => await impl.ReleaseLease(
                    (args as ReleaseLease_Args ?? throw RpcException.BadRequest("Method 'hostedlease.release_lease' requires arguments of type 'ReleaseLease_Args'")).Command),
                _ => throw new InvalidOperationException($"Unknown method: {method}"),
            };
        }

        /// <summary>
        /// Only the discard arm, so it returns false for every name.
        /// </summary>
        public bool IsSubscription(string method) => method switch
        {
            _ => false,
        };

        /// <summary>
        /// Only the discard arm, so no lease method has a channel.
        /// </summary>
        public string? GetChannel(string method) => method switch
        {
            _ => null,
        };

        /// <summary>
        /// True for every name, so every lease method requires auth.
        /// </summary>
        public bool RequiresAuth(string method) => true;
    }

    /// <summary>
    /// Carries a workspace id for listing matches, written as a plain string at slot 0.
    /// </summary>
    public sealed class ListMatches_Args : IRpcSerializable<ListMatches_Args>
    {
        public static IRpcSerializer<ListMatches_Args> Serializer { get; } = new ListMatches_Args__Serializer();
        public string WorkspaceId { get; set; }

        private sealed class ListMatches_Args__Serializer : IRpcSerializer<ListMatches_Args>
        {
            public RpcBuffer Serialize(ListMatches_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, ListMatches_Args value)
            {
                // Writes the id at slot 0, which Deserialize reads with ReadString(0).
                writer.WriteString(0, value.WorkspaceId);
            }

            public ListMatches_Args Deserialize(FlatBufferReader reader)
            {
                var result = new ListMatches_Args();
                result.WorkspaceId = reader.ReadString(0);
                return result;
            }
        }
    }

    /// <summary>
    /// Wraps a match-command DTO. UpdateMatch_Args wraps the same DTO type, but each method gets
    /// its own wrapper type.
    /// </summary>
    public sealed class CreateMatch_Args : IRpcSerializable<CreateMatch_Args>
    {
        public static IRpcSerializer<CreateMatch_Args> Serializer { get; } = new CreateMatch_Args__Serializer();
        public Rpc.Contracts.HostedMatchCommandDto Command { get; set; }

        private sealed class CreateMatch_Args__Serializer : IRpcSerializer<CreateMatch_Args>
        {
            public RpcBuffer Serialize(CreateMatch_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, CreateMatch_Args value)
            {
                // Writes the match-command DTO as the slot-0 table through its serializer.
                writer.WriteTable(0, value.Command, static (w, v) => Rpc.Contracts.HostedMatchCommandDto.Serializer.WriteFields(w, v));
            }

            public CreateMatch_Args Deserialize(FlatBufferReader reader)
            {
                var result = new CreateMatch_Args();
                result.Command = reader.ReadTable(0, static r => Rpc.Contracts.HostedMatchCommandDto.Serializer.Deserialize(r));
                return result;
            }
        }
    }

    /// <summary>
    /// Same DTO type and slot as CreateMatch_Args, so only the wrapper type tells the two apart in
    /// a type map like the ones above.
    /// </summary>
    public sealed class UpdateMatch_Args : IRpcSerializable<UpdateMatch_Args>
    {
        public static IRpcSerializer<UpdateMatch_Args> Serializer { get; } = new UpdateMatch_Args__Serializer();
        public Rpc.Contracts.HostedMatchCommandDto Command { get; set; }

        private sealed class UpdateMatch_Args__Serializer : IRpcSerializer<UpdateMatch_Args>
        {
            public RpcBuffer Serialize(UpdateMatch_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }

            public void WriteFields(FlatBufferWriter writer, UpdateMatch_Args value)
            {
                // Identical in layout to CreateMatch_Args, so one match-command buffer can be read
                // by either wrapper's serializer.
                writer.WriteTable(0, value.Command, static (w, v) => Rpc.Contracts.HostedMatchCommandDto.Serializer.WriteFields(w, v));
            }

            public UpdateMatch_Args Deserialize(FlatBufferReader reader)
            {
                var result = new UpdateMatch_Args();
                // Reads slot 0 through the shared match-command DTO serializer.
                result.Command = reader.ReadTable(0, static r => Rpc.Contracts.HostedMatchCommandDto.Serializer.Deserialize(r));
                return result;
            }
        }
    }
}
