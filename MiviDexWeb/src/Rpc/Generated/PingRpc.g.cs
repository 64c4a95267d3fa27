#nullable enable

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Rpc.Generated;

public sealed class PingRpcDispatcher : IRpcDispatcher
{
    public static PingRpcDispatcher Instance { get; } = new();

    public IReadOnlyDictionary<string, Type?> ParameterTypes => _parameterTypes;

    private static readonly Dictionary<string, Type?> _parameterTypes = new()
    {
        ["ping.echo"] = typeof(Echo_Args),
    };

    public async Task<object?> InvokeAsync(object implementation, string method, object? args)
    {
        var impl = (IPingRpc)implementation;

        switch (method)
        {
            case "ping.echo":
            {
                var typedArgs = args as Echo_Args
                    ?? throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'Echo_Args'");
                var result = await impl.Echo(typedArgs.Message);
                return result;
            }

            default:
                throw new InvalidOperationException($"Unknown method: {method}");
        }
    }

    public bool IsSubscription(string method) => false;

    public string? GetChannel(string method) => null;
    public bool RequiresAuth(string method) => true;
}
