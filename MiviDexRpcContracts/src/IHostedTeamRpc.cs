/*
 * Lists a workspace's teams and creates, updates or deletes one; create and update share
 * HostedTeamCommandDto.
 */
namespace MiviDex.Rpc.Contracts;

[FlatBuffersRpc("hostedteam")]
public interface IHostedTeamRpc
{
    Task<HostedTeamListDto> ListTeams(string workspaceId);
    
    Task<HostedMutationResultDto> CreateTeam(HostedTeamCommandDto command);
    
    Task<HostedMutationResultDto> UpdateTeam(HostedTeamCommandDto command);
    
    Task<HostedMutationResultDto> DeleteTeam(HostedTeamDeleteArgsDto command);
}
