/*
 * Defines the argument classes for workspace calls, each with a nested serializer for its single
 * string field, and a dispatcher that routes workspace method names to an IWorkspaceRpc. A
 * serializer writes that field into a FlatBufferWriter and reads it back from a FlatBufferReader
 * at the same slot. The dispatcher's dictionary tells a caller which argument class to decode for
 * each name; InvokeAsync then checks the object's type and forwards the field. "workspace.list"
 * takes no arguments, so its dictionary entry is null and its arm ignores args.
 */
using System.Collections.Generic;

namespace MiviDex.Rpc.Contracts.Generated;

/// <summary>
/// Carries the token for "workspace.authenticate"; the static Serializer is one shared instance
/// used for both encoding and decoding.
/// </summary>
public sealed class Authenticate_Args : IRpcSerializable<Authenticate_Args>
{
    public string Token { get; set; } = null!;

    public static IRpcSerializer<Authenticate_Args> Serializer { get; } = new Authenticate_Args__Serializer();

    /// <summary>
    /// WriteFields and Deserialize must both use slot 0 for Token; if only one side changes, the
    /// other reads a different or absent field.
    /// </summary>
    private sealed class Authenticate_Args__Serializer : IRpcSerializer<Authenticate_Args>
    {
        public RpcBuffer Serialize(Authenticate_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        /// <summary>
        /// Writes into the caller's writer without finishing it, so these fields can also go into a
        /// buffer that Serialize did not start.
        /// </summary>
        public void WriteFields(FlatBufferWriter writer, Authenticate_Args value)
        {
            writer.WriteString(0, value.Token);
        }

        public Authenticate_Args Deserialize(FlatBufferReader reader)
        {
            return new Authenticate_Args
            {
                Token = reader.ReadString(0),
            };
        }
    }
}

/// <summary>
/// Same layout as Authenticate_Args, with WorkspaceId at slot 0; it is passed to IWorkspaceRpc.Get.
/// </summary>
public sealed class Get_Args : IRpcSerializable<Get_Args>
{
    public string WorkspaceId { get; set; } = null!;

    public static IRpcSerializer<Get_Args> Serializer { get; } = new Get_Args__Serializer();

    private sealed class Get_Args__Serializer : IRpcSerializer<Get_Args>
    {
        public RpcBuffer Serialize(Get_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, Get_Args value)
        {
            writer.WriteString(0, value.WorkspaceId);
        }

        public Get_Args Deserialize(FlatBufferReader reader)
        {
            return new Get_Args
            {
                WorkspaceId = reader.ReadString(0),
            };
        }
    }
}

/// <summary>
/// Name is written and read at slot 0 and passed to CreateWorkspace under "workspace.create".
/// </summary>
public sealed class CreateWorkspace_Args : IRpcSerializable<CreateWorkspace_Args>
{
    public string Name { get; set; } = null!;

    public static IRpcSerializer<CreateWorkspace_Args> Serializer { get; } = new CreateWorkspace_Args__Serializer();

    private sealed class CreateWorkspace_Args__Serializer : IRpcSerializer<CreateWorkspace_Args>
    {
        public RpcBuffer Serialize(CreateWorkspace_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, CreateWorkspace_Args value)
        {
            writer.WriteString(0, value.Name);
        }

        public CreateWorkspace_Args Deserialize(FlatBufferReader reader)
        {
            return new CreateWorkspace_Args
            {
                Name = reader.ReadString(0),
            };
        }
    }
}

/// <summary>
/// WorkspaceId at slot 0 is passed to DeleteWorkspace under "workspace.delete".
/// </summary>
public sealed class DeleteWorkspace_Args : IRpcSerializable<DeleteWorkspace_Args>
{
    public string WorkspaceId { get; set; } = null!;

    public static IRpcSerializer<DeleteWorkspace_Args> Serializer { get; } = new DeleteWorkspace_Args__Serializer();

    private sealed class DeleteWorkspace_Args__Serializer : IRpcSerializer<DeleteWorkspace_Args>
    {
        public RpcBuffer Serialize(DeleteWorkspace_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, DeleteWorkspace_Args value)
        {
            writer.WriteString(0, value.WorkspaceId);
        }

        public DeleteWorkspace_Args Deserialize(FlatBufferReader reader)
        {
            return new DeleteWorkspace_Args
            {
                WorkspaceId = reader.ReadString(0),
            };
        }
    }
}

public sealed class WorkspaceRpcDispatcher : IRpcDispatcher
{
    public static WorkspaceRpcDispatcher Instance { get; } = new();

    /// <summary>
    /// The null value for "workspace.list" marks a method with no argument class, so code reading
    /// this table must allow a null type.
    /// </summary>
    private static readonly Dictionary<string, System.Type> _parameterTypes = new()
    {
        ["workspace.authenticate"] = typeof(Authenticate_Args),
        ["workspace.list"] = null,
        ["workspace.get"] = typeof(Get_Args),
        ["workspace.create"] = typeof(CreateWorkspace_Args),
        ["workspace.delete"] = typeof(DeleteWorkspace_Args),
    };

    public IReadOnlyDictionary<string, System.Type> ParameterTypes => _parameterTypes;

    /// <summary>
    /// Each arm either awaits the service call or throws, so the returned object is the awaited
    /// result. No arm returns null itself, unlike the void room calls.
    /// </summary>
    public async Task<object?> InvokeAsync(object implementation, string method, object? args)
    {
        var svc = (IWorkspaceRpc)implementation;
        return method switch
        {
            "workspace.authenticate" => args is Authenticate_Args _a0 ? await svc.Authenticate(_a0.Token) : throw RpcException.BadRequest("Method 'workspace.authenticate' requires arguments of type 'Authenticate_Args'"),
            "workspace.list" => await svc.List(),
            "workspace.get" => args is Get_Args _a2 ? await svc.Get(_a2.WorkspaceId) : throw RpcException.BadRequest("Method 'workspace.get' requires arguments of type 'Get_Args'"),
            "workspace.create" => args is CreateWorkspace_Args _a3 ? await svc.CreateWorkspace(_a3.Name) : throw RpcException.BadRequest("Method 'workspace.create' requires arguments of type 'CreateWorkspace_Args'"),
            "workspace.delete" => args is DeleteWorkspace_Args _a4 ? await svc.DeleteWorkspace(_a4.WorkspaceId) : throw RpcException.BadRequest("Method 'workspace.delete' requires arguments of type 'DeleteWorkspace_Args'"),
            _ => throw new InvalidOperationException($"Unknown method: {method}"),
        };
    }

    /// <summary>
    /// Always false, because no workspace method is a subscription; GetChannel likewise returns
    /// null for every name.
    /// </summary>
    public bool IsSubscription(string method)
    {
        return method switch
        {
            _ => false,
        };
    }

    public string? GetChannel(string method)
    {
        return method switch
        {
            _ => null,
        };
    }

    /// <summary>
    /// Only authenticate, which is marked RpcAllowAnonymous, is exempt; every other name, known or
    /// unknown, needs authentication.
    /// </summary>
    public bool RequiresAuth(string method)
    {
        return method switch
        {
            "workspace.authenticate" => false,
            _ => true,
        };
    }
}
