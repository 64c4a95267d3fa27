/*
 * Acquires, heartbeats and releases a hosted lease; all three calls return the resulting
 * HostedLeaseDto.
 */
namespace MiviDex.Rpc.Contracts;

[FlatBuffersRpc("hostedlease")]
public interface IHostedLeaseRpc
{
    Task<HostedLeaseDto> AcquireLease(HostedLeaseAcquireDto command);
    
    Task<HostedLeaseDto> Heartbeat(HostedLeaseHeartbeatDto command);
    
    Task<HostedLeaseDto> ReleaseLease(HostedLeaseReleaseDto command);
}
