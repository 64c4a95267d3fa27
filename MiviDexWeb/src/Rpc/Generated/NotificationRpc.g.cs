#nullable enable

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Rpc.Generated;

public sealed class NotificationRpcDispatcher : IRpcDispatcher
{
    public static NotificationRpcDispatcher Instance { get; } = new();

    public IReadOnlyDictionary<string, Type?> ParameterTypes => _parameterTypes;

    private static readonly Dictionary<string, Type?> _parameterTypes = new()
    {
        ["notify.subscribe"] = null,
        ["notify.respond"] = typeof(Respond_Args),
    };

    public async Task<object?> InvokeAsync(object implementation, string method, object? args)
    {
        var impl = (INotificationRpc)implementation;

        switch (method)
        {
            case "notify.subscribe":
            {
                return impl.Subscribe();
            }

            case "notify.respond":
            {
                var typedArgs = args as Respond_Args
                    ?? throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'Respond_Args'");
                await impl.Respond(typedArgs.Id, typedArgs.Accepted);
                return null;
            }

            default:
                throw new InvalidOperationException($"Unknown method: {method}");
        }
    }

    public bool IsSubscription(string method) => method switch
    {
        "notify.subscribe" => true,
        _ => false,
    };

    public string? GetChannel(string method) => method switch
    {
        "notify.subscribe" => "notify.events",
        _ => null,
    };
    public bool RequiresAuth(string method) => true;
}
