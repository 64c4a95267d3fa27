namespace MiviDex.Rpc;

/// <summary>
/// Annotates an interface as an RPC contract whose methods are all transported as a vtable-driven
/// FlatBuffers envelope. This attribute only carries the namespace used to derive the RPC method paths.
/// </summary>
/// <example>
/// <code>
/// [FlatBuffersRpc("trading")]
/// public interface ITradingRpc
/// {
///     [RpcMethod] Task&lt;OrderResult> PlaceOrder(OrderRequest req);
///     [RpcSubscribe("events")]
///     IAsyncEnumerable&lt;PriceUpdate> StreamPrices();
/// }
/// </code>
/// </example>
[AttributeUsage(AttributeTargets.Interface, Inherited = false)]
public class FlatBuffersRpcAttribute : Attribute
{
    /// <summary>RPC namespace prefix (e.g. <c>"trading"</c>) used to derive method paths.</summary>
    public string Namespace { get; }

    /// <summary>Creates the attribute with the supplied RPC namespace.</summary>
    /// <param name="namespace">Namespace prefix used when composing RPC method names.</param>
    public FlatBuffersRpcAttribute(string @namespace)
    {
        // Stored verbatim; the attribute itself neither checks nor trims the prefix, so an empty
        // or null value passes through as given.
        Namespace = @namespace;
    }
}

/// <summary>
/// Marks a method as an unary (request/response) RPC.
/// </summary>
/// <example>
/// <code>
/// [RpcMethod("trading.orders.place")]
/// Task&lt;OrderResult> PlaceOrder(OrderRequest req);
/// </code>
/// </example>
[AttributeUsage(AttributeTargets.Method, Inherited = false)]
public class RpcMethodAttribute : Attribute
{
    /// <summary>
    /// RPC method name (e.g. <c>"trading.orders.place"</c>). Null when no explicit name was supplied.
    /// </summary>
    public string? Name { get; }

    /// <summary>Creates an <see cref="RpcMethodAttribute"/> without an explicit RPC method name.</summary>
    public RpcMethodAttribute()
    {
        // Null here is the signal that no explicit name was given; a consumer must derive the
        // method path from somewhere else rather than from this property.
        Name = null;
    }

    /// <summary>Creates an <see cref="RpcMethodAttribute"/> with an explicit RPC method name.</summary>
    /// <param name="name">RPC method name.</param>
    public RpcMethodAttribute(string name)
    {
        // Kept exactly as supplied, so two methods given the same name in different interfaces are
        // not told apart by this attribute.
        Name = name;
    }
}

/// <summary>
/// Marks a method as a server &rarr; client subscription. <see cref="Channel"/> labels the stream
/// (e.g. <c>"events"</c>).
/// </summary>
[AttributeUsage(AttributeTargets.Method, Inherited = false)]
public class RpcSubscribeAttribute : Attribute
{
    /// <summary>
    /// Topic label for this event stream. Null when no channel was supplied.
    /// </summary>
    public string? Channel { get; }

    /// <summary>Creates a subscription attribute without an explicit channel.</summary>
    public RpcSubscribeAttribute()
    {
        // Null means no channel label was supplied; the dispatcher's channel lookup is then what
        // decides the stream name.
        Channel = null;
    }

    /// <summary>Creates a subscription attribute mapped to the supplied channel name.</summary>
    /// <param name="channel">Channel name.</param>
    public RpcSubscribeAttribute(string channel)
    {
        // The label is taken as-is; no suffix such as ".events" is added by the attribute.
        Channel = channel;
    }
}

/// <summary>
/// Marks an RPC method as callable without authentication.
/// By default, all methods require authentication after Login completes.
/// Methods with [RpcAllowAnonymous] can be called before Login.
/// </summary>
/// <example>
/// <code>
/// [FlatBuffersRpc("auth")]
/// public interface IAuthRpc
/// {
///     [RpcMethod("auth.login")]
///     [RpcAllowAnonymous]
///     Task&lt;LoginResult?> Login(LoginRequest req);
///
///     [RpcMethod("auth.guest")]
///     [RpcAllowAnonymous]
///     Task&lt;LoginResult?> GuestLogin(GuestLoginRequest req);
/// }
/// </code>
/// </example>
[AttributeUsage(AttributeTargets.Method, Inherited = false)]
public class RpcAllowAnonymousAttribute : Attribute
{
    /// <summary>Creates the marker attribute.</summary>
    public RpcAllowAnonymousAttribute()
    {
    }
}
