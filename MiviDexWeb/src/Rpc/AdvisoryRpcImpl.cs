/*
 * Exposes advisory state over RPC as a push subscription plus a dismiss call. Each subscriber gets
 * its own one-slot channel, registered under a fresh id. The service's change event fans each new
 * set out to every registered channel. A subscriber's stream first yields the service's current
 * set, then drains its channel until cancelled, and unregisters itself on exit. Dispose only
 * unhooks the change handler, once.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading.Channels;
using MiviDex.Rpc;
using MiviDex.Web.Services.Advisories;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Rpc;

public sealed class AdvisoryRpcImpl : IAdvisoryRpc, IDisposable
{
    private readonly AdvisoryService _advisories;
    private readonly ILogger<AdvisoryRpcImpl> _logger;
    /// <summary>
    /// Keyed by a per-subscription id so each stream can remove exactly its own channel when it
    /// ends.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, Channel<AdvisorySetDto>> _subscribers = new();
    private bool _disposed;

    public AdvisoryRpcImpl(AdvisoryService advisories, ILogger<AdvisoryRpcImpl> logger)
    {
        _advisories = advisories;
        _logger = logger;
        _advisories.AdvisoriesChanged += Broadcast;
    }

    public RpcSubscription<AdvisorySetDto> SubscribeAdvisories()
    {
        // With capacity one and DropOldest, a slow reader receives only the latest pending set,
        // and writes from Broadcast never block.
        var channel = Channel.CreateBounded<AdvisorySetDto>(new BoundedChannelOptions(1)
        {
            FullMode = BoundedChannelFullMode.DropOldest,
        });
        var subscriptionId = Guid.NewGuid();
        // The channel is registered here, before the stream is enumerated, so broadcasts in
        // between are already buffered.
        _subscribers[subscriptionId] = channel;
        _logger.LogDebug("Advisory RPC subscriber {SubId} connected", subscriptionId);
        return RpcSubscription<AdvisorySetDto>.Create("advisory.events", () => StreamAsync(channel, subscriptionId));
    }

    public Task DismissAdvisory(string id, int revision)
    {
        _advisories.Dismiss(id, revision);
        return Task.CompletedTask;
    }

    private async IAsyncEnumerable<AdvisorySetDto> StreamAsync(
        Channel<AdvisorySetDto> channel, Guid subscriptionId,
        [EnumeratorCancellation] CancellationToken ct = default)
    {
        try
        {
            // The current set goes out first so a new subscriber does not wait for the next
            // change.
            yield return _advisories.Current;

            while (!ct.IsCancellationRequested)
            {
                if (await channel.Reader.WaitToReadAsync(ct))
                {
                    while (channel.Reader.TryRead(out var item))
                        yield return item;
                }
            }
        }
        finally
        {
            // Runs on cancellation or when the consumer stops enumerating, so Broadcast stops
            // writing to this channel.
            _subscribers.TryRemove(subscriptionId, out _);
            _logger.LogDebug("Advisory RPC subscriber {SubId} disconnected", subscriptionId);
        }
    }

    private void Broadcast(AdvisorySetDto set)
    {
        foreach (var (_, channel) in _subscribers)
            channel.Writer.TryWrite(set);
    }

    public void Dispose()
    {
        if (_disposed) return;
        _disposed = true;
        _advisories.AdvisoriesChanged -= Broadcast;
    }
}
