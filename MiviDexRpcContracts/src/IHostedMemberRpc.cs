/*
 * Member roster per workspace: list, create and update through one command type, delete, and
 * dedupe. Reconciling a player returns HostedReconcileResultDto rather than a mutation result.
 */
namespace MiviDex.Rpc.Contracts;

[FlatBuffersRpc("hostedmember")]
public interface IHostedMemberRpc
{
    Task<HostedMemberListDto> ListMembers(string workspaceId);
    
    Task<HostedMutationResultDto> CreateMember(HostedMemberCommandDto command);
    
    Task<HostedMutationResultDto> UpdateMember(HostedMemberCommandDto command);
    
    Task<HostedMutationResultDto> DeleteMember(
        HostedMemberDeleteArgsDto command);
    
    Task<HostedReconcileResultDto> ReconcilePlayer(
        HostedReconcilePlayerDto command);
    
    Task<HostedMutationResultDto> DedupeRoster(
        HostedDedupeRosterDto command);
}
