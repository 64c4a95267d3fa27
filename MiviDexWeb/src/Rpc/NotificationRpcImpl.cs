/*
 * Sends each notification to every RPC subscriber channel and to the attached UI socket, records
 * it, and waits up to five minutes for an accept or decline answer. SendNotification stores a
 * completion source under a new Guid in _pending before broadcasting. Respond completes that
 * source, whether a client calls it directly or the UI socket delivers a completion message. Each
 * Subscribe registers a bounded channel that Broadcast writes into and that the subscriber's
 * enumeration drains. Until AttachUiSocket is called, only RPC subscribers receive notifications.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading.Channels;

using MiviDex.Common;
using MiviDex.Common.Http.WS;
using MiviDex.Rpc;
using MiviDex.Web.Websocket.Messages.UI;

using Microsoft.Extensions.Logging;


namespace MiviDex.Web.Rpc;

/// <summary>
/// Server-side implementation of <see cref="INotificationRpc"/>.
/// Holds a registry of pending notifications and broadcasts them
/// to all connected subscribers.
/// </summary>
public class NotificationRpcImpl: INotificationRpc, INotificationRelay {
    private readonly ILogger<NotificationRpcImpl> _logger;
    private IWebComponentSocketServer? _uiSocket;
    /// <summary>
    /// Maps a subscriber id to its channel. Subscribe adds the entry, and the entry is removed when
    /// that subscriber's enumeration ends.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, Channel<NotificationDto>> _subscriberChannels = new();
    /// <summary>
    /// Maps a notification id to the completion source its SendNotification call awaits. The entry
    /// is removed by Respond or on timeout.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, TaskCompletionSource<NotificationResponseDto>> _pending = new();
    /// <summary>
    /// Broadcast appends to this list under a lock, and GetAllNotifications returns this same list
    /// instance.
    /// </summary>
    private readonly List<IApplicationNotification> _allNotifications = [];

    public NotificationRpcImpl(ILogger<NotificationRpcImpl> logger) {
        _logger = logger;
    }

    public void AttachUiSocket(IWebComponentSocketServer socketServer) {
        // Only the first socket is kept and later calls are ignored, so the message handler is
        // attached once.
        if (_uiSocket != null) return;
        _uiSocket = socketServer;
        socketServer.MessageReceived += OnUiSocketMessage;
    }

    private void OnUiSocketMessage(object? sender, MessageReceivedEventArgs e) {
        if (e.Message is not ApplicationNotificationCompletedMessage completed)
            return;

        // Echoes the completion to the UI clients, then resolves the sender waiting on this id.
        _uiSocket?.Broadcast(completed);
        Respond(completed.Id, completed.Result);
    }

    /// <summary>
    /// Subscribes to the stream of new notifications. The returned subscription carries
    /// a server-task endpoint ("notify.events") that the client must open to receive
    /// incoming <see cref="NotificationDto"/> objects.
    /// </summary>
    public RpcSubscription<NotificationDto> Subscribe() {
        // With capacity 64 and DropOldest, a slow subscriber loses its oldest undelivered
        // notifications instead of holding up Broadcast.
        var channel = Channel.CreateBounded<NotificationDto>(new BoundedChannelOptions(64) {
            FullMode = BoundedChannelFullMode.DropOldest
        });
        var subId = Guid.NewGuid();
        _subscriberChannels[subId] = channel;
        _logger.LogDebug("Notification RPC subscriber {SubId} connected", subId);
        // The channel is registered before the client opens the stream, so notifications sent in
        // between are buffered, up to 64.
        return RpcSubscription<NotificationDto>.Create("notify.events",
            () => ChannelToAsyncEnumerable(channel, subId));
    }

    /// <summary>
    /// Delivers the user's accept/decline response for a pending notification.
    /// Called inbound by the client when the user responds to a notification dialog.
    /// </summary>
    public Task Respond(Guid id, bool accepted) {
        _logger.LogDebug("Notification response received: {Id} = {Accepted}", id, accepted);
        // TryRemove makes resolution one-shot: if two responses arrive for one id, only the first
        // completes the task, and a response for an unknown or expired id does nothing.
        if (_pending.TryRemove(id, out var tcs))
            tcs.SetResult(new NotificationResponseDto { Id = id, Accepted = accepted });

        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task<IApplicationNotificationResponse?> SendNotification(string title, string message) =>
        SendNotification(title, message, "button.continue");

    /// <inheritdoc />
    public Task<IApplicationNotificationResponse?> SendNotification(string title, string message, List<string>? args = null) =>
        SendNotification(title, message, "button.continue", null, args);

    /// <inheritdoc />
    public async Task<IApplicationNotificationResponse?> SendNotification(
        string title,
        string message,
        string accept = "button.continue",
        string? decline = null,
        List<string>? args = null) {
        var id = Guid.NewGuid();
        var dto = new NotificationDto {
            Id = id,
            Title = title,
            Message = message,
            AcceptLabel = accept,
            DeclineLabel = decline,
            Args = args ?? []
        };

        var tcs = new TaskCompletionSource<NotificationResponseDto>();
        // Registered before Broadcast so that a response arriving right after delivery finds its
        // entry.
        _pending[id] = tcs;

        _logger.LogDebug("Broadcasting notification {Id}: {Title}", id, title);
        Broadcast(dto);

        try {
            // WaitAsync throws TimeoutException after five minutes but leaves the source itself
            // incomplete.
            var response = await tcs.Task.WaitAsync(TimeSpan.FromMinutes(5));
            _logger.LogDebug("Notification {Id} resolved: {Accepted}", id, response.Accepted);
            // The response args are not carried over; the result always has an empty Args list.
            return new ApplicationNotificationResponseDto {
                Id = response.Id,
                Result = response.Accepted,
                Args = []
            };
        }
        catch (TimeoutException) {
            _logger.LogWarning("Notification {Id} timed out without response", id);
            // Removes the expired entry so it does not accumulate; a later Respond for this id is
            // ignored.
            _pending.TryRemove(id, out _);
            return null;
        }
    }

    /// <inheritdoc />
    public List<IApplicationNotification> GetAllNotifications() => _allNotifications;

    private void Broadcast(NotificationDto dto) {
        // A subscriber that registers or disconnects while this loop runs may or may not receive
        // this dto.
        foreach (var (subId, channel) in _subscriberChannels) {
            if (!channel.Writer.TryWrite(dto))
                _logger.LogWarning("Failed to write notification to subscriber channel {SubId}", subId);
        }

        // The spread copies dto.Args into the message's own collection.
        var message = new ApplicationNotificationMessage(
            dto.Id,
            dto.Title,
            dto.Message,
            dto.AcceptLabel,
            dto.DeclineLabel,
            [..dto.Args]);
        lock (_allNotifications) _allNotifications.Add(message);
        _uiSocket?.Broadcast(message);
    }

    private async IAsyncEnumerable<NotificationDto> ChannelToAsyncEnumerable(
        Channel<NotificationDto> channel,
        Guid subId,
        [EnumeratorCancellation] CancellationToken ct = default) {
        try {
            while (!ct.IsCancellationRequested) {
                // If ct is cancelled, WaitToReadAsync throws, and the enumeration leaves through
                // the finally block.
                if (await channel.Reader.WaitToReadAsync(ct)) {
                    // Drains everything currently buffered before waiting again.
                    while (channel.Reader.TryRead(out var item)) {
                        yield return item;
                    }
                }
            }
        }
        finally {
            // This also runs when the consumer disposes the enumerator early, so a departed client
            // stops receiving broadcasts.
            _subscriberChannels.TryRemove(subId, out _);
            _logger.LogDebug("Notification RPC subscriber {SubId} disconnected", subId);
        }
    }
}
