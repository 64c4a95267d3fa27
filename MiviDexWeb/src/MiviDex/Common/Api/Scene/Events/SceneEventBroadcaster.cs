using System.Threading.Channels;
using Farsight.BBObject;
using NordeTecIPC.LeagueBroadcast.Scene;

namespace MiviDex.Common.Api.Scene.Events;

/// <summary>
/// Hands every event of the scene library to each subscriber's own channel. A slow subscriber loses
/// its oldest events rather than holding up the others.
/// </summary>
public sealed class SceneEventBroadcaster : IDisposable
{
    /// <summary>
    /// Each subscriber buffers at most this many unread events before the oldest are dropped.
    /// </summary>
    private const int SubscriberCapacity = 256;

    private readonly SceneManager _sceneManager;
    private readonly object _lock = new();
    private readonly List<Channel<SceneEventWrapper>> _subscribers = new();

    public SceneEventBroadcaster(SceneManager sceneManager)
    {
        _sceneManager = sceneManager;
        _sceneManager.SceneEventRaised += OnSceneEvent;
    }

    public (ChannelReader<SceneEventWrapper> Reader, Action Unsubscribe) Subscribe()
    {
        // DropOldest makes TryWrite always accept, so Publish never waits on a reader.
        var channel = Channel.CreateBounded<SceneEventWrapper>(new BoundedChannelOptions(SubscriberCapacity)
        {
            FullMode = BoundedChannelFullMode.DropOldest,
            SingleReader = true
        });
        // The lock keeps Publish from enumerating the list while it changes.
        lock (_lock)
            _subscribers.Add(channel);

        return (channel.Reader, () =>
        {
            lock (_lock)
                _subscribers.Remove(channel);
            // Completing the writer lets the reader finish once it has drained the buffered
            // events.
            channel.Writer.TryComplete();
        });
    }

    public void Publish(SceneEventWrapper sceneEvent)
    {
        // Events are written under the lock, so a subscriber removed mid-publish gets nothing
        // further.
        lock (_lock)
        {
            foreach (var subscriber in _subscribers)
                subscriber.Writer.TryWrite(sceneEvent);
        }
    }

    public void Dispose() => _sceneManager.SceneEventRaised -= OnSceneEvent;

    private void OnSceneEvent(object? sender, SceneEventWrapper sceneEvent) => Publish(sceneEvent);
}
