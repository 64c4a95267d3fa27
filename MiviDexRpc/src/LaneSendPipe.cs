using System;
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace MiviDex.Rpc;

/// <summary>
/// Per-socket priority send pipeline. Three internal queues drained by a single
/// sender task in priority order so wire order on a given socket is guaranteed:
/// control (UnicastRequest/Response) wins over latest-wins state, which wins
/// over ordered fanout.
///
/// Back-pressure:
/// - control: bounded, awaits capacity.
/// - state: overwrite per key (newest wins).
/// - ordered: bounded, awaits capacity.
/// </summary>
internal sealed class LaneSendPipe
{
    /// <summary>
    /// Per-round limits stop a busy control or ordered queue from starving the others in the same
    /// round.
    /// </summary>
    private const int ControlBudgetPerCycle = 64;
    private const int OrderedBudgetPerCycle = 256;

    // control: ordered, must not drop
    private readonly Channel<byte[]> _control;
    // state: coalesced per key, the newest frame wins
    private readonly ConcurrentDictionary<string, byte[]> _stateSlots = new();
    // ordered (wire): ordered, backpressure-bounded
    private readonly Channel<byte[]> _ordered;

    /// <summary>
    /// The maximum count of 1 means extra releases are absorbed, so at most one wakeup is pending.
    /// </summary>
    private readonly SemaphoreSlim _wake = new(0, 1);
    private int _pendingWake;
    private volatile bool _completed;

    // Diagnostic counter: incremented when a SetState call overwrote an unsent frame.
    private long _stateOverwrites;
    public long StateOverwrites => System.Threading.Interlocked.Read(ref _stateOverwrites);

    public LaneSendPipe(int controlCapacity = 256, int orderedCapacity = 2048)
    {
        _control = Channel.CreateBounded<byte[]>(
            new BoundedChannelOptions(controlCapacity)
            {
                FullMode = BoundedChannelFullMode.Wait,
                SingleReader = true,
            });
        _ordered = Channel.CreateBounded<byte[]>(
            new BoundedChannelOptions(orderedCapacity)
            {
                FullMode = BoundedChannelFullMode.Wait,
                SingleReader = true,
            });
    }

    // Coalesces signals into a single wakeup: many enqueue calls before the sender
    // task runs result in one semaphore Release, and the sender drains the queues
    // until empty before waiting again.
    private void Signal()
    {
        // Only the first caller after the sender clears the flag releases; the others rely on that
        // wakeup.
        if (Interlocked.Exchange(ref _pendingWake, 1) == 0)
        {
            try { _wake.Release(); }
            catch (SemaphoreFullException) { /* lost a race, fine */ }
            catch (ObjectDisposedException) { /* sender is shutting down */ }
        }
    }

    public async ValueTask EnqueueControlAsync(byte[] frame, CancellationToken ct)
    {
        // Frames sent after Complete are dropped silently; a write racing with Complete is also
        // dropped through ChannelClosedException.
        if (_completed) return;
        try { await _control.Writer.WriteAsync(frame, ct); }
        catch (ChannelClosedException) { return; }
        Signal();
    }

    public async ValueTask EnqueueOrderedAsync(byte[] frame, CancellationToken ct)
    {
        if (_completed) return;
        try { await _ordered.Writer.WriteAsync(frame, ct); }
        catch (ChannelClosedException) { return; }
        Signal();
    }

    public void SetState(string key, byte[] frame)
    {
        if (_completed) return;
        // The check and the store are separate steps, so concurrent callers can make the overwrite
        // counter imprecise.
        if (_stateSlots.ContainsKey(key))
            Interlocked.Increment(ref _stateOverwrites);
        _stateSlots[key] = frame;
        Signal();
    }

    public void Complete()
    {
        _completed = true;
        // Completing the writers lets pending WriteAsync calls fail with ChannelClosedException
        // instead of waiting forever.
        _control.Writer.TryComplete();
        _ordered.Writer.TryComplete();
        Signal();
    }

    public async Task RunAsync(Func<byte[], ValueTask> send, CancellationToken ct)
    {
        try
        {
            while (!ct.IsCancellationRequested)
            {
                // Tell producers we're awake; new signals after this point will
                // release the semaphore so we re-run the drain loop below.
                Volatile.Write(ref _pendingWake, 0);

                await DrainOnceAsync(send, ct);

                // If the pipe was completed and everything is drained, exit.
                if (_completed && _control.Reader.Count == 0 && _ordered.Reader.Count == 0 && _stateSlots.IsEmpty)
                    break;

                await _wake.WaitAsync(ct);
            }
        }
        // Failure modes that appear when the peer disconnects mid-send or the
        // pipe is shut down; they end the sender quietly.
        catch (OperationCanceledException) { /* graceful shutdown */ }
        catch (System.Net.WebSockets.WebSocketException) { /* peer closed mid-send */ }
        catch (ObjectDisposedException) { /* WebSocket / CTS already disposed */ }
        catch (ChannelClosedException) { /* pipe Completed mid-Wait */ }
    }

    private async ValueTask DrainOnceAsync(Func<byte[], ValueTask> send, CancellationToken ct)
    {
        // Each round sends control frames first, then state slots, then ordered
        // frames; rounds repeat until one completes without reading anything.
        bool anyRead = true;
        while (anyRead && !ct.IsCancellationRequested)
        {
            anyRead = false;

            int controlBudget = ControlBudgetPerCycle;
            while (controlBudget-- > 0 && _control.Reader.TryRead(out var c))
            {
                await send(c);
                anyRead = true;
            }

            if (!_stateSlots.IsEmpty)
            {
                // Each key is removed before its frame is sent, so a SetState that arrives during
                // the send adds a newer frame for the next round.
                foreach (var key in _stateSlots.Keys)
                {
                    if (_stateSlots.TryRemove(key, out var frame))
                    {
                        await send(frame);
                        anyRead = true;
                    }
                }
            }

            int orderedBudget = OrderedBudgetPerCycle;
            while (orderedBudget-- > 0 && _ordered.Reader.TryRead(out var o))
            {
                await send(o);
                anyRead = true;
            }
        }
    }
}
