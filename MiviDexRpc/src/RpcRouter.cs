using System.Collections.Concurrent;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using Serilog.Events;

namespace MiviDex.Rpc;

/// <summary>
/// Routes RPC calls to generated dispatchers. Manages subscriptions (event pumps).
/// The router is connection-agnostic: it dispatches a call to the right interface
/// implementation. The transport server owns all sends. Every subscriber gets its own
/// pump task.
/// </summary>
public class RpcRouter
{
    private static readonly ILogger Logger = Log.ForContext<RpcRouter>();

    private readonly IServiceProvider _serviceProvider;
    private readonly IRpcSerializerProvider _serializerProvider;

    // Event subscribers (per channel, per subscriber connection).
    private readonly ConcurrentDictionary<string, ConcurrentDictionary<Guid, RpcConnectionState>> _eventSubscribers =
        new();
    // Event pump tasks keyed by channel + subscriber.
    private readonly ConcurrentDictionary<string, Task> _eventPumps = new();
    // Cancellation tokens for event pumps keyed by channel + subscriber.
    private readonly ConcurrentDictionary<string, CancellationTokenSource> _pumpCancellations = new();

    // Dispatchers: method name -> (dispatcher, interface type)
    private readonly ConcurrentDictionary<string, (IRpcDispatcher dispatcher, Type interfaceType)> _dispatchers = new();
    /// <summary>
    /// One factory per interface type; registering again replaces the earlier factory.
    /// </summary>
    private readonly ConcurrentDictionary<Type, Func<IServiceProvider, object?>> _implementationFactories = new();
    /// <summary>
    /// Holds the first object each factory returns for the router's lifetime, so factory-resolved
    /// implementations act as singletons.
    /// </summary>
    private readonly ConcurrentDictionary<Type, object?> _implementationCache = new();

    /// <summary>
    /// Creates a router backed by MS DI and an RPC serializer provider.
    /// </summary>
    /// <param name="serviceProvider">Container used to resolve service implementations.</param>
    /// <param name="serializerProvider">Serializer selection for request and response payloads.</param>
    public RpcRouter(IServiceProvider serviceProvider, IRpcSerializerProvider serializerProvider)
    {
        _serviceProvider = serviceProvider;
        _serializerProvider = serializerProvider;
    }

    /// <summary>
    /// Register a generated dispatcher for a service interface.
    /// </summary>
    /// <typeparam name="TInterface">Service contract interface type.</typeparam>
    /// <param name="dispatcher">Generated dispatcher for <typeparamref name="TInterface"/>.</param>
    public void RegisterDispatcher<TInterface>(IRpcDispatcher dispatcher)
        where TInterface : class
    {
        foreach (var (method, _) in dispatcher.ParameterTypes)
        {
            // A method name already claimed by another dispatcher is overwritten silently, so the
            // last registration wins.
            _dispatchers[method] = (dispatcher, typeof(TInterface));
            Logger.Verbose("Registered RPC method {Method}", method);
        }
    }

    /// <summary>
    /// Register a factory for resolving an interface's implementation.
    /// </summary>
    /// <param name="interfaceType">RPC service interface type.</param>
    /// <param name="factory">Resolver invoked with the service provider when a method is executed.</param>
    public void RegisterImplementationFactory(Type interfaceType, Func<IServiceProvider, object?> factory)
    {
        _implementationFactories[interfaceType] = factory;
        Logger.Verbose("Registered RPC implementation factory for {Type}", interfaceType.Name);
    }

    /// <summary>
    /// Invoke a unary RPC method. Returns the serialized response.
    /// </summary>
    /// <param name="method">RPC method name passed to <see cref="RegisterDispatcher{TInterface}"/> registration.</param>
    /// <param name="payload">Encoded request payload for the RPC request type.</param>
    /// <param name="ct">Cancellation token checked before dispatch.</param>
    /// <returns>Serialized response payload.</returns>
    public async Task<RpcInvokeResult> InvokeAsync(string method, ReadOnlyMemory<byte> payload,
                                                   CancellationToken ct = default)
    {
        ct.ThrowIfCancellationRequested();

        if (!_dispatchers.TryGetValue(method, out var entry))
        {
            throw RpcException.NotFound($"Method '{method}' not found");
        }

        // Runs before resolving the implementation, so a missing payload is rejected without
        // building any service.
        EnsureRequiredPayload(entry.dispatcher, method, payload);

        var impl = ResolveImplementation(entry.interfaceType, out var scope);
        // A container-resolved implementation's scope ends when this call returns.
        using var callScope = scope;
        object? args = null;

        if (entry.dispatcher.ParameterTypes.TryGetValue(method, out var paramType) && paramType != null)
        {
            // Unreachable with an empty payload when a parameter type exists, because
            // EnsureRequiredPayload has already thrown; args stays null only for parameterless
            // methods.
            if (payload.Length > 0)
            {
                try
                {
                    args = _serializerProvider.Deserialize(paramType, payload);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex,
                                 "RPC method {Method} failed to deserialize args as {ArgsType}",
                                 method, paramType.Name);
                    // GetBaseException reports the innermost cause, not a wrapping exception's
                    // message.
                    throw RpcException.BadRequest(
                        $"Could not deserialize arguments for '{method}' as {paramType.Name}: {ex.GetBaseException().Message}");
                }
            }
        }

        try
        {
            var result = await entry.dispatcher.InvokeAsync(impl, method, args);

            if (result == null)
            {
                // A null return becomes "no body", not a serialized null; Result is left at its
                // default.
                return new RpcInvokeResult { HasResult = false };
            }

            var resultBytes = _serializerProvider.Serialize(result);
            return new RpcInvokeResult { HasResult = true, Result = resultBytes };
        }
        catch (RpcException)
        {
            // Passed through unchanged, so status codes chosen by the implementation reach the
            // caller instead of turning into Internal.
            throw;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "RPC method {Method} threw unexpected exception", method);
            throw RpcException.Internal($"Internal server error: {ex.Message}");
        }
    }

    /// <summary>
    /// Subscribe to an event stream. Registers subscription and starts event pump.
    /// Returns the channel name.
    /// </summary>
    public async Task<string> SubscribeAsync(string method, ReadOnlyMemory<byte> payload,
                                             Guid connectionId, RpcConnectionState state)
    {
        if (!_dispatchers.TryGetValue(method, out var entry))
        {
            throw RpcException.NotFound($"Method '{method}' not found");
        }

        if (!entry.dispatcher.IsSubscription(method))
        {
            throw RpcException.BadRequest($"Method '{method}' is not a subscription");
        }

        EnsureRequiredPayload(entry.dispatcher, method, payload);

        var impl = ResolveImplementation(entry.interfaceType, out var scope);
        object? args = null;

        if (entry.dispatcher.ParameterTypes.TryGetValue(method, out var paramType) && paramType != null)
        {
            if (payload.Length > 0)
            {
                try
                {
                    args = _serializerProvider.Deserialize(paramType, payload);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex,
                                 "RPC method {Method} failed to deserialize args as {ArgsType}",
                                 method, paramType.Name);
                    throw RpcException.BadRequest(
                        $"Could not deserialize arguments for '{method}' as {paramType.Name}: {ex.GetBaseException().Message}");
                }
            }
        }

        // The cast assumes subscription dispatchers return an RpcSubscription; any other result
        // throws InvalidCastException here, outside any mapping to RpcException.
        var subscription = (RpcSubscription)(await entry.dispatcher.InvokeAsync(impl, method, args))!;
        // Priority: the subscription's own channel, then the dispatcher's, then "{method}.events".
        var channel = !string.IsNullOrEmpty(subscription.Channel)
            ? subscription.Channel
            : entry.dispatcher.GetChannel(method) ?? $"{method}.events";

        // Register subscriber for this connection.
        _eventSubscribers.GetOrAdd(channel, _ => new ConcurrentDictionary<Guid, RpcConnectionState>())[connectionId] = state;

        var lane = entry.dispatcher.GetLane(method);

        var pumpKey = PumpKey(channel, connectionId);
        // A resubscribe to the same channel on one connection cancels and replaces the earlier
        // pump, so at most one pump runs per pump key.
        var cts = new CancellationTokenSource();
        if (_pumpCancellations.TryRemove(pumpKey, out var previousCts))
        {
            _eventPumps.TryRemove(pumpKey, out _);
            previousCts.Cancel();
            previousCts.Dispose();
            Logger.Debug("Replaced existing pump for {Channel} on connection {ConnectionId}", channel, connectionId);
        }

        // The token source is stored before the pump starts, so an unsubscribe that arrives at
        // once can still find and cancel it.
        _pumpCancellations[pumpKey] = cts;
        // Not awaited: the pump runs on its own and SubscribeAsync returns the channel without
        // waiting for any event.
        var pumpTask = PumpToSubscriberAsync(connectionId, state, subscription, channel, pumpKey, lane, cts.Token);
        _eventPumps[pumpKey] = pumpTask;
        // A container-resolved implementation's scope ends with the pump that reads from it.
        if (scope != null) _ = pumpTask.ContinueWith(_ => scope.Dispose(), TaskScheduler.Default);
        return channel;
    }

    /// <summary>
    /// Unsubscribe a connection from all event channels.
    /// </summary>
    public void Unsubscribe(Guid connectionId)
    {
        foreach (var kvp in _eventSubscribers)
        {
            kvp.Value.TryRemove(connectionId, out _);
            var pumpKey = PumpKey(kvp.Key, connectionId);
            if (_pumpCancellations.TryRemove(pumpKey, out var cts))
            {
                // These token sources are cancelled but not disposed, unlike in the per-channel
                // overload.
                cts.Cancel();
            }
            _eventPumps.TryRemove(pumpKey, out _);
        }
    }

    /// <summary>
    /// Unsubscribe a connection from a specific event channel.
    /// </summary>
    public bool Unsubscribe(Guid connectionId, string channel)
    {
        if (string.IsNullOrEmpty(channel))
        {
            return false;
        }

        if (_eventSubscribers.TryGetValue(channel, out var subs))
        {
            subs.TryRemove(connectionId, out _);
        }

        var pumpKey = PumpKey(channel, connectionId);
        _eventPumps.TryRemove(pumpKey, out _);
        if (!_pumpCancellations.TryRemove(pumpKey, out var cts))
        {
            // Returns false when no pump existed, even if a subscriber entry was removed above.
            return false;
        }

        cts.Cancel();
        cts.Dispose();
        Logger.Debug("Unsubscribed connection {ConnectionId} from {Channel}", connectionId, channel);
        return true;
    }

    private static string PumpKey(string channel, Guid connectionId)
    {
        // Channel and connection id are joined with '#', so a channel name that contains '#' could
        // build the same key as another pair.
        return $"{channel}#{connectionId}";
    }

    private async Task PumpToSubscriberAsync(Guid connectionId, RpcConnectionState state,
                                             RpcSubscription subscription, string channel,
                                             string pumpKey, RpcLane lane, CancellationToken ct)
    {
        try
        {
            var envelopeMeta = RpcEnvelope.Event(channel);
            // The envelope is serialized once per pump, and each event only copies those bytes in
            // front of its body.
            var envelopeLen = envelopeMeta.GetSerializedLength();
            var cachedEnvelopeBytes = new byte[envelopeLen];
            envelopeMeta.Serialize(cachedEnvelopeBytes);

            await foreach (var evt in subscription.Factory().WithCancellation(ct))
            {
                using var evtBuffer = _serializerProvider.Serialize(evt);
                // A fresh array per event, because the send lane keeps the payload after this loop
                // moves on.
                var finalPayload = new byte[envelopeLen + evtBuffer.Length];
                cachedEnvelopeBytes.CopyTo(finalPayload, 0);
                evtBuffer.Span.CopyTo(finalPayload.AsSpan(envelopeLen));

                // State-lane events coalesce: a newer payload supersedes an undelivered one for the
                // same channel instead of queueing behind it. A state-lane event goes to the
                // ordered lane when it reports that it cannot coalesce.
                if (lane == RpcLane.State && evt is not IRpcCoalescable { CanCoalesce: false })
                {
                    // Not awaited; the coalesced send only replaces the pending state for this
                    // channel.
                    state.Send.SetState(channel, finalPayload);
                }
                else
                {
                    // Awaiting lets a full ordered lane hold back this pump and apply backpressure
                    // to the event source.
                    await state.Send.EnqueueOrderedAsync(finalPayload, ct);
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Event pump cancelled (normal shutdown).
        }
        catch (Exception ex)
        {
            // A failure is logged and never rethrown; the pump just ends and the subscriber stops
            // getting events.
            Logger.Error(ex, "Pump to subscriber {SubscriberId} on channel {Channel} failed", connectionId, channel);
        }
        finally
        {
            // Skipped once cancelled: whoever cancelled this pump has already removed its entries,
            // and a replacing pump may have added its own under the same key.
            if (!ct.IsCancellationRequested)
            {
                _pumpCancellations.TryRemove(pumpKey, out _);
                _eventPumps.TryRemove(pumpKey, out _);
            }
            // Clean up this connection's subscription.
            if (_eventSubscribers.TryGetValue(channel, out var subs))
            {
                if (!ct.IsCancellationRequested)
                {
                    subs.TryRemove(connectionId, out _);
                }

                if (subs.IsEmpty)
                {
                    // The emptiness check and the removal are separate steps, so a subscriber
                    // added between them can be dropped with the channel.
                    _eventSubscribers.TryRemove(channel, out _);
                }
            }
        }
    }

    /// <summary>
    /// Returns true if the method is a subscription (event pump), false if unary.
    /// </summary>
    public bool IsSubscription(string method)
    {
        return _dispatchers.TryGetValue(method, out var entry) && entry.dispatcher.IsSubscription(method);
    }

    /// <summary>
    /// Returns true if the method requires authentication (default).
    /// Returns false if the method has [RpcAllowAnonymous].
    /// </summary>
    public bool RequiresAuth(string method)
    {
        // Unknown method defaults to requiring auth
        if (!_dispatchers.TryGetValue(method, out var entry))
        {
            // Unknown methods count as protected, so an unauthenticated caller gets an auth
            // failure rather than a not-found that reveals which methods exist.
            return true;
        }

        return entry.dispatcher.RequiresAuth(method);
    }

    /// <summary>
    /// How unary calls to <paramref name="method"/> are dispatched per connection. Subscription
    /// methods always return <see cref="RpcDispatch.Sequential"/>. Unknown methods default to
    /// <see cref="RpcDispatch.Sequential"/>.
    /// </summary>
    public RpcDispatch GetDispatch(string method)
    {
        if (!_dispatchers.TryGetValue(method, out var entry))
        {
            return RpcDispatch.Sequential;
        }

        // Subscriptions ignore the dispatcher's setting so that subscribe calls stay in order on
        // each connection.
        return entry.dispatcher.IsSubscription(method) ? RpcDispatch.Sequential : entry.dispatcher.GetDispatch(method);
    }

    private static void EnsureRequiredPayload(IRpcDispatcher dispatcher, string method, ReadOnlyMemory<byte> payload)
    {
        // Only methods with a non-null parameter type need a payload; parameterless methods accept
        // an empty one.
        if (payload.IsEmpty
            && dispatcher.ParameterTypes.TryGetValue(method, out var paramType)
            && paramType != null)
        {
            throw RpcException.BadRequest($"Method '{method}' requires a request payload");
        }
    }

    private object ResolveImplementation(Type interfaceType, out IServiceScope? scope)
    {
        scope = null;
        if (_implementationFactories.TryGetValue(interfaceType, out var factory))
        {
            // GetOrAdd can run the factory more than once under concurrency, and only one result
            // is kept; a null result is cached and throws NotWired on every later call.
            return _implementationCache.GetOrAdd(
                interfaceType,
                _ => factory(_serviceProvider))
                   ?? throw NotWired(interfaceType);
        }

        try
        {
            // The scope is handed to the caller, which disposes it once the call or subscription
            // is done with the implementation.
            scope = _serviceProvider.CreateScope();
            return scope.ServiceProvider.GetService(interfaceType)
                ?? throw NotWired(interfaceType);
        }
        catch (Exception ex) when (ex is not RpcException)
        {
            // Any resolution failure other than NotWired is turned into Internal, keeping
            // container exceptions from reaching callers as they are.
            throw RpcException.Internal(
                $"Failed to resolve implementation for {interfaceType.Name}: {ex.Message}");
        }
    }

    private static RpcException NotWired(Type interfaceType)
    {
        return RpcException.NotImplemented($"{interfaceType.Name} is not implemented by this host");
    }
}
