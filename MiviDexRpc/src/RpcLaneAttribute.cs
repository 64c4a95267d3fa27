namespace MiviDex.Rpc;

/// <summary>
/// Pins a request/response method to a specific outbound lane, such as
/// <see cref="RpcLane.Control"/> or <see cref="RpcLane.Ordered"/>. The lane is
/// resolved through <see cref="RpcLaneRegistry"/>.
/// </summary>
[AttributeUsage(AttributeTargets.Method, Inherited = false)]
public sealed class RpcLaneAttribute : Attribute
{
    /// <summary>
    /// Read back through RpcLaneRegistry rather than from the method directly.
    /// </summary>
    public RpcLane Lane { get; }

    public RpcLaneAttribute(RpcLane lane) => Lane = lane;
}
