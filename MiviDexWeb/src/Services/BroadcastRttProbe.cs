using System.Diagnostics;
using MiviDex.Web.Rpc.Generated;

namespace MiviDex.Web.Services;

/// <summary>
/// Measures the round trip to the broadcast hub every few seconds while connected and keeps it in
/// MirrorSyncStatus.LatencyMs, the latency the mirror receiver extrapolates the host's time by.
/// Null while not connected or when the last probe failed.
/// </summary>
public sealed class BroadcastRttProbe(
    HubConnectionService hubConnection,
    MirrorSyncStatus mirrorStatus,
    ILogger<BroadcastRttProbe> logger) : BackgroundService
{
    private static readonly TimeSpan Interval = TimeSpan.FromSeconds(5);

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        using var timer = new PeriodicTimer(Interval);
        try
        {
            do
            {
                await ProbeAsync(stoppingToken);
            } while (await timer.WaitForNextTickAsync(stoppingToken));
        }
        catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
        {
        }
    }

    private async Task ProbeAsync(CancellationToken cancellationToken)
    {
        var client = hubConnection.RpcClient;
        if (client == null || !client.IsConnected)
        {
            mirrorStatus.LatencyMs = null;
            return;
        }

        try
        {
            var started = Stopwatch.GetTimestamp();
            await client.CallAsync<string>("ping.echo", new Echo_Args { Message = "rtt" }, cancellationToken);
            // The host's state reaches this member over two legs, host to hub and hub to here; each
            // is about half a round trip, and the host's leg is taken to be like this member's.
            mirrorStatus.LatencyMs = Stopwatch.GetElapsedTime(started).TotalMilliseconds;
        }
        catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
        {
            logger.LogDebug(ex, "Broadcast round-trip probe failed");
            mirrorStatus.LatencyMs = null;
        }
    }
}
