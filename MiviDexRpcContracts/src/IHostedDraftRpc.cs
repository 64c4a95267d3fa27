/*
 * Lists a workspace's draft events, records one, or clears the draft; both writes return
 * HostedMutationResultDto.
 */
namespace MiviDex.Rpc.Contracts;

[FlatBuffersRpc("hosteddraft")]
public interface IHostedDraftRpc
{
    Task<HostedDraftEventListDto> ListDraftEvents(string workspaceId);
    
    Task<HostedMutationResultDto> RecordDraftEvent(
        HostedRecordDraftEventDto command);
    
    Task<HostedMutationResultDto> ClearDraft(HostedClearDraftDto command);
}
