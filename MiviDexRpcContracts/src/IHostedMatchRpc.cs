/*
 * Lists a workspace's matches, creates or updates one from the same HostedMatchCommandDto, deletes
 * one, or sets one active; each change returns HostedMutationResultDto.
 */
namespace MiviDex.Rpc.Contracts;

[FlatBuffersRpc("hostedmatch")]
public interface IHostedMatchRpc
{
    Task<HostedMatchListDto> ListMatches(string workspaceId);
    
    Task<HostedMutationResultDto> CreateMatch(HostedMatchCommandDto command);
    
    Task<HostedMutationResultDto> UpdateMatch(HostedMatchCommandDto command);
    
    Task<HostedMutationResultDto> DeleteMatch(
        HostedMatchDeleteArgsDto command);
    
    Task<HostedMutationResultDto> SetMatchActive(
        HostedMatchActivateDto command);
}
