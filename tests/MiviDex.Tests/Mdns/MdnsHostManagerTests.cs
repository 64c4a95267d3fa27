using Makaretu.Dns;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Web;
using MiviDex.Web.Services;

namespace MiviDex.Tests.Mdns;

/// <summary>
/// The host's mDNS announcement, watched by another service discovery on this machine's network.
/// </summary>
public sealed class MdnsHostManagerTests
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    [Fact]
    public async Task TheHostIsAnnouncedWhileItRunsAndWithdrawnWhenItStops()
    {
        // WebAppGlobals.Port is static, so it is saved here and restored in finally.
        var previousPort = WebAppGlobals.Port;
        WebAppGlobals.Port = 58123;
        using var observer = new ServiceDiscovery();
        var manager = new MdnsHostManager(NullLogger<MdnsHostManager>.Instance);
        try
        {
            await manager.StartAsync(CancellationToken.None);
            var until = DateTime.UtcNow + Timeout;
            // Profile is set asynchronously after StartAsync, so it is polled until set or the
            // timeout passes.
            while (manager.Profile is null)
            {
                Assert.True(DateTime.UtcNow < until, "the host was not announced");
                await Task.Delay(50);
            }
            var name = manager.Profile.FullyQualifiedName;

            // Continuations run asynchronously so the awaiting test does not resume inline on the
            // discovery event's thread.
            var found = new TaskCompletionSource<Message>(TaskCreationOptions.RunContinuationsAsynchronously);
            var gone = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            // Other hosts on the network may announce the same service type, so only this host's
            // instance name counts.
            observer.ServiceInstanceDiscovered += (_, e) => { if (e.ServiceInstanceName == name) found.TrySetResult(e.Message); };
            observer.ServiceInstanceShutdown += (_, e) => { if (e.ServiceInstanceName == name) gone.TrySetResult(); };
            observer.QueryServiceInstances(MdnsHostManager.ServiceType);

            var answer = await found.Task.WaitAsync(Timeout);
            // The SRV record may come among the answers or the additional records, so both are
            // searched.
            var service = answer.Answers.Concat(answer.AdditionalRecords).OfType<SRVRecord>().Single(r => r.Name == name);
            Assert.Equal(58123, service.Port);

            await manager.StopAsync(CancellationToken.None);
            await gone.Task.WaitAsync(Timeout);
            Assert.Null(manager.Profile);
        }
        finally
        {
            manager.Dispose();
            WebAppGlobals.Port = previousPort;
        }
    }
}
