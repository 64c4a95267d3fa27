using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts.Generated
{
    /// <summary>
    /// Routes the "hostedmatch." methods to an IHostedMatchRpc implementation. Create and update
    /// receive the same command type.
    /// </summary>
    public sealed class HostedMatchRpcDispatcher : IRpcDispatcher
    {
        public static HostedMatchRpcDispatcher Instance { get; } = new();

        /// <summary>
        /// Keep this table in step with the switch in InvokeAsync. Lookup is ordinal and
        /// case-sensitive.
        /// </summary>
        private static readonly Dictionary<string, System.Type> _parameterTypes = new(StringComparer.Ordinal)
        {
            { "hostedmatch.list_matches", typeof(ListMatches_Args) },
            { "hostedmatch.create_match", typeof(CreateMatch_Args) },
            { "hostedmatch.update_match", typeof(UpdateMatch_Args) },
        };

        public IReadOnlyDictionary<string, System.Type> ParameterTypes => _parameterTypes;

        public async Task<object> InvokeAsync(object implementation, string method, object args)
        {
            var impl = (IHostedMatchRpc)implementation;
            // Because create and update share a payload shape, a payload sent under the wrong one
            // of those two method names still passes the type check here.
            return method switch
            {
                "hostedmatch.list_matches" => await impl.ListMatches(
                    (args as ListMatches_Args ?? throw RpcException.BadRequest("Method 'hostedmatch.list_matches' requires arguments of type 'ListMatches_Args'")).WorkspaceId),
                "hostedmatch.create_match" => await impl.CreateMatch(
                    (args as CreateMatch_Args ?? throw RpcException.BadRequest("Method 'hostedmatch.create_match' requires arguments of type 'CreateMatch_Args'")).Command),
                "hostedmatch.update_match" => await impl.UpdateMatch(
                    (args as UpdateMatch_Args ?? throw RpcException.BadRequest("Method 'hostedmatch.update_match' requires arguments of type 'UpdateMatch_Args'")).Command),
                _ => throw new InvalidOperationException($"Unknown method: {method}"),
            };
        }

        public bool IsSubscription(string method) => method switch
        {
            _ => false,
        };

        public string? GetChannel(string method) => method switch
        {
            _ => null,
        };

        /// <summary>
        /// As in every dispatcher in this file, all methods require authentication regardless of
        /// name.
        /// </summary>
        public bool RequiresAuth(string method) => true;
    }
}

