/*
 * Defines argument envelopes for listing, storing and clearing hosted post-game records, and the
 * dispatcher that routes the three hostedpostgame.* methods to an IHostedPostGameRpc
 * implementation. Listing sends only a workspace id string. Storing and clearing each send a
 * command DTO nested into slot 0 through that DTO's serializer. A caller encodes an envelope with
 * Serializer.Serialize and decodes it with Deserialize. The dispatcher then matches the method
 * name, checks that the decoded object has the expected envelope type and awaits the interface
 * call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts.Generated
{
    /// <summary>
    /// Holds only the workspace id. It is written as a string in slot 0, not as a nested table.
    /// </summary>
    public sealed class ListPostGames_Args : IRpcSerializable<ListPostGames_Args>
    {
        public string WorkspaceId { get; set; }

        public static IRpcSerializer<ListPostGames_Args> Serializer { get; } = new ListPostGames_Args__Serializer();

        private sealed class ListPostGames_Args__Serializer : IRpcSerializer<ListPostGames_Args>
        {
            /// <summary>
            /// Creates the writer, fills it through WriteFields and only then calls Finish(1).
            /// Finishing before the fields are written would produce a buffer without the id.
            /// </summary>
            public RpcBuffer Serialize(ListPostGames_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }
            /// <summary>
            /// Writes the id into slot 0 with no null or empty check.
            /// </summary>
            public void WriteFields(FlatBufferWriter writer, ListPostGames_Args value)
            {
                writer.WriteString(0, value.WorkspaceId);
            }
            public ListPostGames_Args Deserialize(FlatBufferReader reader) => new ListPostGames_Args { WorkspaceId = reader.ReadString(0) };
        }
    }

    /// <summary>
    /// Store and clear use two different DTO types, HostedStorePostGameDto and
    /// HostedClearPostGameDto, each with its own serializer.
    /// </summary>
    public sealed class StorePostGame_Args : IRpcSerializable<StorePostGame_Args>
    {
        public HostedStorePostGameDto Command { get; set; }

        public static IRpcSerializer<StorePostGame_Args> Serializer { get; } = new StorePostGame_Args__Serializer();

        private sealed class StorePostGame_Args__Serializer : IRpcSerializer<StorePostGame_Args>
        {
            public RpcBuffer Serialize(StorePostGame_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }
            public void WriteFields(FlatBufferWriter writer, StorePostGame_Args value)
            {
                // Delegates the command's layout to HostedStorePostGameDto.Serializer.WriteFields,
                // writing into the same writer under slot 0.
                writer.WriteTable(0, value.Command, (w, v) => HostedStorePostGameDto.Serializer.WriteFields(w, v));
            }
            public StorePostGame_Args Deserialize(FlatBufferReader reader) => new StorePostGame_Args { Command = reader.ReadTable(0, r => HostedStorePostGameDto.Serializer.Deserialize(r)) };
        }
    }

    /// <summary>
    /// Envelope for hostedpostgame.clear_post_game. Its Command is read from and written to slot 0,
    /// like the store envelope.
    /// </summary>
    public sealed class ClearPostGame_Args : IRpcSerializable<ClearPostGame_Args>
    {
        public HostedClearPostGameDto Command { get; set; }

        public static IRpcSerializer<ClearPostGame_Args> Serializer { get; } = new ClearPostGame_Args__Serializer();

        private sealed class ClearPostGame_Args__Serializer : IRpcSerializer<ClearPostGame_Args>
        {
            public RpcBuffer Serialize(ClearPostGame_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }
            public void WriteFields(FlatBufferWriter writer, ClearPostGame_Args value)
            {
                writer.WriteTable(0, value.Command, (w, v) => HostedClearPostGameDto.Serializer.WriteFields(w, v));
            }
            public ClearPostGame_Args Deserialize(FlatBufferReader reader) => new ClearPostGame_Args { Command = reader.ReadTable(0, r => HostedClearPostGameDto.Serializer.Deserialize(r)) };
        }
    }

    /// <summary>
    /// Stateless, so the one static Instance serves every post-game call.
    /// </summary>
    public sealed class HostedPostGameRpcDispatcher : IRpcDispatcher
    {
        public static HostedPostGameRpcDispatcher Instance { get; } = new HostedPostGameRpcDispatcher();

        /// <summary>
        /// Three methods. Every key must appear as a case label in InvokeAsync with exactly the
        /// same spelling.
        /// </summary>
        private static readonly Dictionary<string, System.Type> _parameterTypes = new Dictionary<string, System.Type>
        {
            ["hostedpostgame.list_post_games"] = typeof(ListPostGames_Args),
            ["hostedpostgame.store_post_game"] = typeof(StorePostGame_Args),
            ["hostedpostgame.clear_post_game"] = typeof(ClearPostGame_Args)
        };

        public IReadOnlyDictionary<string, System.Type> ParameterTypes => _parameterTypes;

        /// <summary>
        /// A non-null implementation of the wrong type throws InvalidCastException. Null or
        /// mismatched args throw BadRequest, naming the expected envelope type.
        /// </summary>
        public async Task<object> InvokeAsync(object implementation, string method, object args)
        {
            var impl = (IHostedPostGameRpc)implementation;
            switch (method)
            {
                case "hostedpostgame.list_post_games":
                {
                    if (!(args is ListPostGames_Args typedArgs)) throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'ListPostGames_Args'");
                    // The workspace id from the envelope is passed on without checks, so null
                    // reaches ListPostGames as it is.
                    return await impl.ListPostGames(typedArgs.WorkspaceId);
                }
                case "hostedpostgame.store_post_game":
                {
                    if (!(args is StorePostGame_Args typedArgs)) throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'StorePostGame_Args'");
                    return await impl.StorePostGame(typedArgs.Command);
                }
                case "hostedpostgame.clear_post_game":
                {
                    if (!(args is ClearPostGame_Args typedArgs)) throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'ClearPostGame_Args'");
                    return await impl.ClearPostGame(typedArgs.Command);
                }
                default:
                    // A name outside the three cases throws InvalidOperationException rather than
                    // an RpcException.
                    throw new InvalidOperationException($"Unknown method: {method}");
            }
        }

        /// <summary>
        /// Constant answers: no post-game method is a subscription or has a channel, and each
        /// requires authentication.
        /// </summary>
        public bool IsSubscription(string method) => false;

        public string GetChannel(string method) => null;

        public bool RequiresAuth(string method) => true;
    }
}
