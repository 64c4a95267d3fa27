#nullable enable

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Rpc.Generated;

public sealed class ProfileRpcDispatcher : IRpcDispatcher
{
    public static ProfileRpcDispatcher Instance { get; } = new();

    public IReadOnlyDictionary<string, Type?> ParameterTypes => _parameterTypes;

    private static readonly Dictionary<string, Type?> _parameterTypes = new()
    {
        ["profile.get_profile"] = null,
        ["profile.update_name"] = typeof(UpdateName_Args),
        ["profile.change_email"] = typeof(ChangeEmail_Args),
        ["profile.verify_email"] = typeof(VerifyEmail_Args),
        ["profile.change_password"] = typeof(ChangePassword_Args),
    };

    public async Task<object?> InvokeAsync(object implementation, string method, object? args)
    {
        var impl = (IProfileRpc)implementation;

        switch (method)
        {
            case "profile.get_profile":
            {
                var result = await impl.GetProfile();
                return result;
            }

            case "profile.update_name":
            {
                var typedArgs = args as UpdateName_Args
                    ?? throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'UpdateName_Args'");
                var result = await impl.UpdateName(typedArgs.GivenName, typedArgs.FamilyName);
                return result;
            }

            case "profile.change_email":
            {
                var typedArgs = args as ChangeEmail_Args
                    ?? throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'ChangeEmail_Args'");
                var result = await impl.ChangeEmail(typedArgs.NewEmail);
                return result;
            }

            case "profile.verify_email":
            {
                var typedArgs = args as VerifyEmail_Args
                    ?? throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'VerifyEmail_Args'");
                var result = await impl.VerifyEmail(typedArgs.Code);
                return result;
            }

            case "profile.change_password":
            {
                var typedArgs = args as ChangePassword_Args
                    ?? throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'ChangePassword_Args'");
                var result = await impl.ChangePassword(typedArgs.OldPassword, typedArgs.NewPassword);
                return result;
            }

            default:
                throw new InvalidOperationException($"Unknown method: {method}");
        }
    }

    public bool IsSubscription(string method) => false;

    public string? GetChannel(string method) => null;
    public bool RequiresAuth(string method) => true;

    public RpcDispatch GetDispatch(string method) => method switch
    {
        "profile.get_profile" => RpcDispatch.Instance,
        "profile.update_name" => RpcDispatch.Instance,
        "profile.change_email" => RpcDispatch.Instance,
        "profile.verify_email" => RpcDispatch.Instance,
        "profile.change_password" => RpcDispatch.Instance,
        _ => RpcDispatch.Default
    };
}
