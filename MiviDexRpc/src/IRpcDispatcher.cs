namespace MiviDex.Rpc;

/// <summary>
/// Generated dispatcher interface. Route methods to typed implementation calls.
/// Generated dispatchers implement this interface to bridge the generic RPC infrastructure
/// to typed method calls on the service implementation.
/// </summary>
public interface IRpcDispatcher
{
    /// <summary>
    /// Maps each method name registered in the generated dispatcher to its request parameter type.
    /// </summary>
    IReadOnlyDictionary<string, Type> ParameterTypes { get; }

    /// <summary>
    /// Invoke a method on the implementation.
    /// For unary: returns the response object (serialized by the caller).
    /// For events: returns a subscription handle.
    /// </summary>
    Task<object?> InvokeAsync(object implementation, string method, object? args);

    /// <summary>
    /// Returns true if the method is a subscription (event stream).
    /// </summary>
    bool IsSubscription(string method);

    /// <summary>
    /// Returns the channel name for a subscription method.
    /// Format: "{method}.events"
    /// </summary>
    string GetChannel(string method);

    /// <summary>
    /// Returns true if the method requires authentication (default).
    /// Returns false if the method has [RpcAllowAnonymous].
    /// </summary>
    bool RequiresAuth(string method);

    /// <summary>
    /// Returns the QoS lane a method's events travel on. Defaults to <see cref="RpcLane.Ordered"/>
    /// for subscriptions and <see cref="RpcLane.Control"/> otherwise.
    /// </summary>
    RpcLane GetLane(string method) => IsSubscription(method) ? RpcLane.Ordered : RpcLane.Control;

    /// <summary>
    /// Returns how unary calls to this method are dispatched per connection. Defaults to
    /// <see cref="RpcDispatch.Sequential"/>.
    /// </summary>
    RpcDispatch GetDispatch(string method) => RpcDispatch.Sequential;
}
