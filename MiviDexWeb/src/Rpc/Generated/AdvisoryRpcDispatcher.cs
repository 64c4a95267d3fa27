/*
 * Routes advisory RPC calls by method name to an IAdvisoryRpc implementation and reports each
 * method's argument type, subscription status, event channel and auth need. DismissAdvisory_Args
 * carries the dismiss call's two values and writes them into numbered field slots of a flat
 * buffer, which Deserialize reads back from the same slots. InvokeAsync rejects arguments that are
 * not the type ParameterTypes lists for the method.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiviDex.Web.Rpc.Generated;

/// <summary>Args type for advisory.dismiss_advisory</summary>
public sealed class DismissAdvisory_Args : MiviDex.Rpc.IRpcSerializable<DismissAdvisory_Args>
{
    public string Id { get; set; } = default!;
    public int Revision { get; set; } = default!;

    public static MiviDex.Rpc.IRpcSerializer<DismissAdvisory_Args> Serializer { get; } = new DismissAdvisory_Args__Serializer();

    private sealed class DismissAdvisory_Args__Serializer : MiviDex.Rpc.IRpcSerializer<DismissAdvisory_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(DismissAdvisory_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            // The 2 passed to Finish equals the number of field slots WriteFields fills.
            return writer.Finish(2);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, DismissAdvisory_Args value)
        {
            // Slot numbers are the wire layout: Deserialize reads Id from slot 0 and Revision from
            // slot 1, so both sides must change together.
            writer.WriteString(0, value.Id);
            writer.WriteInt(1, value.Revision);
        }

        public DismissAdvisory_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var value = new DismissAdvisory_Args();
            value.Id = reader.ReadString(0);
            value.Revision = reader.ReadInt(1);
            return value;
        }
    }
}

public sealed class AdvisoryRpcDispatcher : MiviDex.Rpc.IRpcDispatcher
{
    /// <summary>
    /// One shared instance; the dispatcher holds no per-call state, only static lookup tables.
    /// </summary>
    public static AdvisoryRpcDispatcher Instance { get; } = new();
    public IReadOnlyDictionary<string, Type> ParameterTypes => _parameterTypes;

    public async Task<object?> InvokeAsync(object implementation, string method, object? args)
    {
        var impl = (IAdvisoryRpc)implementation;
        switch (method)
        {
            case "advisory.subscribe_advisories":
                // The subscription result is returned without awaiting, so the object
                // SubscribeAdvisories returns is passed back as is.
                return impl.SubscribeAdvisories();
            case "advisory.dismiss_advisory":
                // A null args value also fails this type pattern, so a missing payload gets the
                // same bad-request error.
                if (args is not DismissAdvisory_Args dismissAdvisoryArgs)
                    throw MiviDex.Rpc.RpcException.BadRequest("Method 'advisory.dismiss_advisory' requires arguments of type 'DismissAdvisory_Args'");
                await impl.DismissAdvisory(dismissAdvisoryArgs.Id, dismissAdvisoryArgs.Revision);
                // Dismissing yields no value, so the call answers with null once the
                // implementation's task completes.
                return null;
            default:
                // An unknown name throws InvalidOperationException rather than the bad-request
                // RpcException used for wrong argument types.
                throw new InvalidOperationException($"Unknown method: {method}");
        }
    }

    // Lookup tables for method metadata (source-generated, zero reflection at runtime)

    private static readonly Dictionary<string, Type?> _parameterTypes = new()
    {
        ["advisory.subscribe_advisories"] = null,
        ["advisory.dismiss_advisory"] = typeof(DismissAdvisory_Args)
    };

    /// <summary>
    /// Only subscribe_advisories is a subscription; every other name, including unknown ones, gives
    /// false.
    /// </summary>
    public bool IsSubscription(string method)
    {
        return method switch
        {
            "advisory.subscribe_advisories" => true,
            _ => false
        };
    }

    /// <summary>
    /// The subscription streams on "advisory.events"; any other name has no channel and gives null.
    /// </summary>
    public string? GetChannel(string method)
    {
        return method switch
        {
            "advisory.subscribe_advisories" => "advisory.events",
            _ => null
        };
    }

    /// <summary>
    /// Both advisory methods are open without auth; any unlisted name falls to the default arm and
    /// requires it.
    /// </summary>
    public bool RequiresAuth(string method)
    {
        return method switch
        {
            "advisory.subscribe_advisories" => false,
            "advisory.dismiss_advisory" => false,
            _ => true
        };
    }
}
