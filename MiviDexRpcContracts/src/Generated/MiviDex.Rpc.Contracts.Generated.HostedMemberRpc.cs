/*
 * Defines the argument envelopes for the six hostedmember.* methods and the dispatcher that routes
 * those calls to an IHostedMemberRpc implementation. The list envelope carries a bare workspace id
 * string. The other five carry a command DTO written into slot 0 through that DTO's own
 * serializer. Serialize starts a new FlatBufferWriter, lets WriteFields fill it and finishes it
 * with 1. Deserialize reads the same slot back into a new envelope. The dispatcher's
 * ParameterTypes tells which envelope type belongs to each method name, and InvokeAsync checks
 * that type again before calling the interface.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts.Generated
{
    /// <summary>
    /// Holds only a workspace id. It is written with WriteString rather than WriteTable because it
    /// is a plain string, not a nested DTO.
    /// </summary>
    public sealed class ListMembers_Args : IRpcSerializable<ListMembers_Args>
    {
        public string WorkspaceId { get; set; }

        public static IRpcSerializer<ListMembers_Args> Serializer { get; } = new ListMembers_Args__Serializer();

        private sealed class ListMembers_Args__Serializer : IRpcSerializer<ListMembers_Args>
        {
            /// <summary>
            /// Uses a fresh writer on each call and finishes it with 1, the same value every
            /// serializer in this file passes.
            /// </summary>
            public RpcBuffer Serialize(ListMembers_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }
            /// <summary>
            /// The string goes into slot 0 as it is. Nothing here checks for null or empty ids.
            /// </summary>
            public void WriteFields(FlatBufferWriter writer, ListMembers_Args value)
            {
                writer.WriteString(0, value.WorkspaceId);
            }
            /// <summary>
            /// Reads slot 0 only, so the slot number here must match the one WriteFields uses.
            /// </summary>
            public ListMembers_Args Deserialize(FlatBufferReader reader) => new ListMembers_Args { WorkspaceId = reader.ReadString(0) };
        }
    }

    /// <summary>
    /// Create and update share HostedMemberCommandDto, so the two envelopes differ only in the
    /// method name that routes them.
    /// </summary>
    public sealed class CreateMember_Args : IRpcSerializable<CreateMember_Args>
    {
        public HostedMemberCommandDto Command { get; set; }

        public static IRpcSerializer<CreateMember_Args> Serializer { get; } = new CreateMember_Args__Serializer();

        private sealed class CreateMember_Args__Serializer : IRpcSerializer<CreateMember_Args>
        {
            public RpcBuffer Serialize(CreateMember_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }
            public void WriteFields(FlatBufferWriter writer, CreateMember_Args value)
            {
                // The lambda hands the nested writer to HostedMemberCommandDto's serializer, so
                // the command's own fields are laid out by that type, not by this envelope.
                writer.WriteTable(0, value.Command, (w, v) => HostedMemberCommandDto.Serializer.WriteFields(w, v));
            }
            public CreateMember_Args Deserialize(FlatBufferReader reader) => new CreateMember_Args { Command = reader.ReadTable(0, r => HostedMemberCommandDto.Serializer.Deserialize(r)) };
        }
    }

    /// <summary>
    /// Same payload type as CreateMember_Args. Which operation runs depends only on the
    /// hostedmember.update_member name that chose this envelope.
    /// </summary>
    public sealed class UpdateMember_Args : IRpcSerializable<UpdateMember_Args>
    {
        public HostedMemberCommandDto Command { get; set; }

        public static IRpcSerializer<UpdateMember_Args> Serializer { get; } = new UpdateMember_Args__Serializer();

        private sealed class UpdateMember_Args__Serializer : IRpcSerializer<UpdateMember_Args>
        {
            public RpcBuffer Serialize(UpdateMember_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }
            public void WriteFields(FlatBufferWriter writer, UpdateMember_Args value)
            {
                writer.WriteTable(0, value.Command, (w, v) => HostedMemberCommandDto.Serializer.WriteFields(w, v));
            }
            public UpdateMember_Args Deserialize(FlatBufferReader reader) => new UpdateMember_Args { Command = reader.ReadTable(0, r => HostedMemberCommandDto.Serializer.Deserialize(r)) };
        }
    }

    /// <summary>
    /// Deletion takes its own HostedMemberDeleteArgsDto rather than the full member command.
    /// </summary>
    public sealed class DeleteMember_Args : IRpcSerializable<DeleteMember_Args>
    {
        public HostedMemberDeleteArgsDto Command { get; set; }

        public static IRpcSerializer<DeleteMember_Args> Serializer { get; } = new DeleteMember_Args__Serializer();

        private sealed class DeleteMember_Args__Serializer : IRpcSerializer<DeleteMember_Args>
        {
            public RpcBuffer Serialize(DeleteMember_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }
            public void WriteFields(FlatBufferWriter writer, DeleteMember_Args value)
            {
                writer.WriteTable(0, value.Command, (w, v) => HostedMemberDeleteArgsDto.Serializer.WriteFields(w, v));
            }
            public DeleteMember_Args Deserialize(FlatBufferReader reader) => new DeleteMember_Args { Command = reader.ReadTable(0, r => HostedMemberDeleteArgsDto.Serializer.Deserialize(r)) };
        }
    }

    /// <summary>
    /// Envelope for hostedmember.reconcile_player. The HostedReconcilePlayerDto sits in slot 0 and
    /// is passed to ReconcilePlayer without any change.
    /// </summary>
    public sealed class ReconcilePlayer_Args : IRpcSerializable<ReconcilePlayer_Args>
    {
        public HostedReconcilePlayerDto Command { get; set; }

        public static IRpcSerializer<ReconcilePlayer_Args> Serializer { get; } = new ReconcilePlayer_Args__Serializer();

        private sealed class ReconcilePlayer_Args__Serializer : IRpcSerializer<ReconcilePlayer_Args>
        {
            public RpcBuffer Serialize(ReconcilePlayer_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }
            public void WriteFields(FlatBufferWriter writer, ReconcilePlayer_Args value)
            {
                writer.WriteTable(0, value.Command, (w, v) => HostedReconcilePlayerDto.Serializer.WriteFields(w, v));
            }
            public ReconcilePlayer_Args Deserialize(FlatBufferReader reader) => new ReconcilePlayer_Args { Command = reader.ReadTable(0, r => HostedReconcilePlayerDto.Serializer.Deserialize(r)) };
        }
    }

    /// <summary>
    /// Envelope for hostedmember.dedupe_roster. It has the same one-slot layout as the other
    /// command envelopes.
    /// </summary>
    public sealed class DedupeRoster_Args : IRpcSerializable<DedupeRoster_Args>
    {
        public HostedDedupeRosterDto Command { get; set; }

        public static IRpcSerializer<DedupeRoster_Args> Serializer { get; } = new DedupeRoster_Args__Serializer();

        private sealed class DedupeRoster_Args__Serializer : IRpcSerializer<DedupeRoster_Args>
        {
            public RpcBuffer Serialize(DedupeRoster_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }
            public void WriteFields(FlatBufferWriter writer, DedupeRoster_Args value)
            {
                writer.WriteTable(0, value.Command, (w, v) => HostedDedupeRosterDto.Serializer.WriteFields(w, v));
            }
            public DedupeRoster_Args Deserialize(FlatBufferReader reader) => new DedupeRoster_Args { Command = reader.ReadTable(0, r => HostedDedupeRosterDto.Serializer.Deserialize(r)) };
        }
    }

    /// <summary>
    /// Has no instance state, so the static Instance can be shared by every caller.
    /// </summary>
    public sealed class HostedMemberRpcDispatcher : IRpcDispatcher
    {
        public static HostedMemberRpcDispatcher Instance { get; } = new HostedMemberRpcDispatcher();

        /// <summary>
        /// Six entries, one for each case in InvokeAsync. Adding a method means adding both a key
        /// here and a case label with exactly the same string.
        /// </summary>
        private static readonly Dictionary<string, System.Type> _parameterTypes = new Dictionary<string, System.Type>
        {
            ["hostedmember.list_members"] = typeof(ListMembers_Args),
            ["hostedmember.create_member"] = typeof(CreateMember_Args),
            ["hostedmember.update_member"] = typeof(UpdateMember_Args),
            ["hostedmember.delete_member"] = typeof(DeleteMember_Args),
            ["hostedmember.reconcile_player"] = typeof(ReconcilePlayer_Args),
            ["hostedmember.dedupe_roster"] = typeof(DedupeRoster_Args)
        };

        public IReadOnlyDictionary<string, System.Type> ParameterTypes => _parameterTypes;

        /// <summary>
        /// The implementation is cast to IHostedMemberRpc, so an object of another type fails with
        /// InvalidCastException before any method name is tested. Null args, or args of the wrong
        /// envelope type, fail the pattern test and raise BadRequest.
        /// </summary>
        public async Task<object> InvokeAsync(object implementation, string method, object args)
        {
            var impl = (IHostedMemberRpc)implementation;
            switch (method)
            {
                case "hostedmember.list_members":
                {
                    if (!(args is ListMembers_Args typedArgs)) throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'ListMembers_Args'");
                    // The workspace id is passed straight through. A null WorkspaceId is not
                    // rejected here and reaches ListMembers as it is.
                    return await impl.ListMembers(typedArgs.WorkspaceId);
                }
                case "hostedmember.create_member":
                {
                    if (!(args is CreateMember_Args typedArgs)) throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'CreateMember_Args'");
                    return await impl.CreateMember(typedArgs.Command);
                }
                case "hostedmember.update_member":
                {
                    if (!(args is UpdateMember_Args typedArgs)) throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'UpdateMember_Args'");
                    return await impl.UpdateMember(typedArgs.Command);
                }
                case "hostedmember.delete_member":
                {
                    if (!(args is DeleteMember_Args typedArgs)) throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'DeleteMember_Args'");
                    return await impl.DeleteMember(typedArgs.Command);
                }
                case "hostedmember.reconcile_player":
                {
                    if (!(args is ReconcilePlayer_Args typedArgs)) throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'ReconcilePlayer_Args'");
                    return await impl.ReconcilePlayer(typedArgs.Command);
                }
                case "hostedmember.dedupe_roster":
                {
                    if (!(args is DedupeRoster_Args typedArgs)) throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'DedupeRoster_Args'");
                    return await impl.DedupeRoster(typedArgs.Command);
                }
                // An unknown name raises InvalidOperationException, not RpcException.BadRequest,
                // unlike a type mismatch on a known name.
                default:
                    throw new InvalidOperationException($"Unknown method: {method}");
            }
        }

        /// <summary>
        /// These answers are the same for every name, unknown names included: no member method is a
        /// subscription, none has a channel, and all need authentication.
        /// </summary>
        public bool IsSubscription(string method) => false;

        public string GetChannel(string method) => null;

        public bool RequiresAuth(string method) => true;
    }
}
