/*
 * Wraps the delete and set-active commands for hosted matches in argument envelopes that can be
 * written to and read from flat buffers, and routes hostedmatch.* calls to an IHostedMatchRpc
 * implementation. Each envelope's serializer puts its one Command into table slot 0 by handing the
 * command to that DTO's own serializer, and reads it back from the same slot. The dispatcher lists
 * the argument type for each method name in ParameterTypes. InvokeAsync checks that the decoded
 * arguments have the expected type, calls the matching interface method and returns the awaited
 * result as object.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts.Generated
{
    /// <summary>
    /// Envelope for hostedmatch.delete_match. WriteFields and Deserialize must both use slot 0, or
    /// the Command will not survive the round trip.
    /// </summary>
    public sealed class DeleteMatch_Args : IRpcSerializable<DeleteMatch_Args>
    {
        public HostedMatchDeleteArgsDto Command { get; set; }

        public static IRpcSerializer<DeleteMatch_Args> Serializer { get; } = new DeleteMatch_Args__Serializer();

        private sealed class DeleteMatch_Args__Serializer : IRpcSerializer<DeleteMatch_Args>
        {
            /// <summary>
            /// Each call makes its own writer, fills it through WriteFields and finishes it with 1,
            /// so a buffer never mixes data from two calls.
            /// </summary>
            public RpcBuffer Serialize(DeleteMatch_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }
            /// <summary>
            /// Kept apart from Serialize so the fields can go into a writer the caller owns. This
            /// method nests the command DTO into slot 0 the same way, through that DTO's
            /// WriteFields.
            /// </summary>
            public void WriteFields(FlatBufferWriter writer, DeleteMatch_Args value)
            {
                writer.WriteTable(0, value.Command, (w, v) => HostedMatchDeleteArgsDto.Serializer.WriteFields(w, v));
            }
            public DeleteMatch_Args Deserialize(FlatBufferReader reader) => new DeleteMatch_Args { Command = reader.ReadTable(0, r => HostedMatchDeleteArgsDto.Serializer.Deserialize(r)) };
        }
    }

    public sealed class SetMatchActive_Args : IRpcSerializable<SetMatchActive_Args>
    {
        public HostedMatchActivateDto Command { get; set; }

        public static IRpcSerializer<SetMatchActive_Args> Serializer { get; } = new SetMatchActive_Args__Serializer();

        private sealed class SetMatchActive_Args__Serializer : IRpcSerializer<SetMatchActive_Args>
        {
            public RpcBuffer Serialize(SetMatchActive_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }
            public void WriteFields(FlatBufferWriter writer, SetMatchActive_Args value)
            {
                writer.WriteTable(0, value.Command, (w, v) => HostedMatchActivateDto.Serializer.WriteFields(w, v));
            }
            public SetMatchActive_Args Deserialize(FlatBufferReader reader) => new SetMatchActive_Args { Command = reader.ReadTable(0, r => HostedMatchActivateDto.Serializer.Deserialize(r)) };
        }
    }

    /// <summary>
    /// Keeps no per-call data, so the single shared Instance can route every hostedmatch call.
    /// </summary>
    public sealed class HostedMatchRpcDispatcher : IRpcDispatcher
    {
        public static HostedMatchRpcDispatcher Instance { get; } = new HostedMatchRpcDispatcher();

        /// <summary>
        /// Each key must match a case label in InvokeAsync exactly. A name listed here but missing
        /// from the switch would fall to the default branch and throw.
        /// </summary>
        private static readonly Dictionary<string, System.Type> _parameterTypes = new Dictionary<string, System.Type>
        {
            ["hostedmatch.list_matches"] = typeof(ListMatches_Args),
            ["hostedmatch.create_match"] = typeof(CreateMatch_Args),
            ["hostedmatch.update_match"] = typeof(UpdateMatch_Args),
            ["hostedmatch.delete_match"] = typeof(DeleteMatch_Args),
            ["hostedmatch.set_match_active"] = typeof(SetMatchActive_Args)
        };

        public IReadOnlyDictionary<string, System.Type> ParameterTypes => _parameterTypes;

        /// <summary>
        /// A non-null implementation that is not an IHostedMatchRpc throws InvalidCastException
        /// before the method name is looked at. Null or wrongly typed args fail the is test and
        /// give BadRequest, while an unknown name throws InvalidOperationException instead.
        /// </summary>
        public async Task<object> InvokeAsync(object implementation, string method, object args)
        {
            var impl = (IHostedMatchRpc)implementation;
            switch (method)
            {
                case "hostedmatch.list_matches":
                {
                    if (!(args is ListMatches_Args typedArgs)) throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'ListMatches_Args'");
                    return await impl.ListMatches(typedArgs.WorkspaceId);
                }
                case "hostedmatch.create_match":
                {
                    if (!(args is CreateMatch_Args typedArgs)) throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'CreateMatch_Args'");
                    return await impl.CreateMatch(typedArgs.Command);
                }
                case "hostedmatch.update_match":
                {
                    if (!(args is UpdateMatch_Args typedArgs)) throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'UpdateMatch_Args'");
                    return await impl.UpdateMatch(typedArgs.Command);
                }
                case "hostedmatch.delete_match":
                {
                    if (!(args is DeleteMatch_Args typedArgs)) throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'DeleteMatch_Args'");
                    return await impl.DeleteMatch(typedArgs.Command);
                }
                case "hostedmatch.set_match_active":
                {
                    if (!(args is SetMatchActive_Args typedArgs)) throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'SetMatchActive_Args'");
                    return await impl.SetMatchActive(typedArgs.Command);
                }
                default:
                    throw new InvalidOperationException($"Unknown method: {method}");
            }
        }

        /// <summary>
        /// All hostedmatch methods are plain request and response: whatever name is passed, none is
        /// a subscription, none has a channel and each needs authentication.
        /// </summary>
        public bool IsSubscription(string method) => false;

        public string GetChannel(string method) => null;

        public bool RequiresAuth(string method) => true;
    }
}
