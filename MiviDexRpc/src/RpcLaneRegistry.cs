using System.Collections.Concurrent;

namespace MiviDex.Rpc;

/// <summary>
/// Maps a method name to the <see cref="RpcLane"/> declared by its
/// <see cref="RpcLaneAttribute"/>. Names absent from the registry fall back to a
/// default lane: <see cref="GetSendLane"/> and <see cref="GetSubscriptionLane"/> each
/// have their own.
/// </summary>
public static class RpcLaneRegistry
{
    /// <summary>
    /// Process-wide and concurrent; a later Register for the same name replaces the earlier lane.
    /// </summary>
    private static readonly ConcurrentDictionary<string, RpcLane> Lanes = new();

    /// <summary>Declare the lane for a method.</summary>
    public static void Register(string method, RpcLane lane) => Lanes[method] = lane;

    /// <summary>Resolve the lane registered for <paramref name="method"/>, if any.</summary>
    public static bool TryGetLane(string method, out RpcLane lane) => Lanes.TryGetValue(method, out lane);

    /// <summary>
    /// Lane a request/response <paramref name="method"/> is sent on. Any unregistered
    /// method defaults to <see cref="RpcLane.Control"/>.
    /// </summary>
    public static RpcLane GetSendLane(string method)
        => Lanes.TryGetValue(method, out var lane) ? lane : RpcLane.Control;

    /// <summary>
    /// Lane a pushed notification registered under <paramref name="method"/> rides.
    /// Anything unregistered defaults to <see cref="RpcLane.Ordered"/>.
    /// </summary>
    public static RpcLane GetSubscriptionLane(string method)
        => Lanes.TryGetValue(method, out var lane) ? lane : RpcLane.Ordered;
}
