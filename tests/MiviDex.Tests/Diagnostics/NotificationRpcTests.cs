using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Rpc.Client;
using MiviDex.Tests.Rpc;
using MiviDex.Web.Rpc;
using MiviDex.Web.Rpc.Generated;

namespace MiviDex.Tests.Diagnostics;

public class NotificationRpcTests
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    [Fact]
    public async Task Notification_pushed_over_notify_is_answered_through_respond()
    {
        // The relay is built here and registered as the singleton, so the test pushes
        // notifications into, and reads them back from, the same instance the server dispatches
        // to.
        var relay = new NotificationRpcImpl(NullLogger<NotificationRpcImpl>.Instance);
        await using var server = await RpcLoopbackServer.StartAsync(
            services => services.AddSingleton<INotificationRpc>(relay),
            router => router.RegisterDispatcher<INotificationRpc>(NotificationRpcDispatcher.Instance));
        await using var client = new RpcClient(new RpcClientOptions { Url = server.RpcUrl }, new HybridRpcSerializerProvider());
        await client.ConnectAsync(server.RpcUrl);

        var subscription = await client.SubscribeAsync<NotificationDto>("notify.subscribe", "").WaitAsync(Timeout);
        // Continuations run asynchronously, so the awaiting test does not resume on the client's
        // event thread.
        var received = new TaskCompletionSource<NotificationDto>(TaskCreationOptions.RunContinuationsAsynchronously);
        // TrySetResult keeps only the first pushed notification; later ones are ignored.
        subscription.EventReceived += dto => received.TrySetResult(dto);

        // Not awaited yet: the returned task completes only once the answer arrives through
        // notify.respond.
        var answer = relay.SendNotification("Update", "Restart now?", "button.yes", "button.no");

        var pushed = await received.Task.WaitAsync(Timeout);
        Assert.Equal("Restart now?", pushed.Message);
        Assert.Equal("button.no", pushed.DeclineLabel);
        // The id crosses the wire, so the answer finds the waiting notification.
        await client.CallAsync("notify.respond", new Respond_Args { Id = pushed.Id, Accepted = true }).WaitAsync(Timeout);

        var response = await answer.WaitAsync(Timeout);
        Assert.NotNull(response);
        Assert.True(response.Result);
        Assert.Equal(pushed.Id, response.Id);
        // The answered notification stays listed, exactly once.
        Assert.Equal(pushed.Id, Assert.Single(relay.GetAllNotifications()).Id);
    }
}
