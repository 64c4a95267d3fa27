/*
 * Attribute carrying an RpcDispatch mode for methods and interfaces, not inherited.
 */
namespace MiviDex.Rpc;

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Interface, Inherited = false)]
public sealed class RpcDispatchAttribute : Attribute
{
    public RpcDispatch Mode { get; }

    public RpcDispatchAttribute(RpcDispatch mode) => Mode = mode;
}
