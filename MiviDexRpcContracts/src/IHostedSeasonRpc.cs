/*
 * Seasons and per-team season scores in a workspace. Seasons can be listed, created, updated,
 * deleted or set active, with create and update sharing HostedSeasonCommandDto. Team scores can
 * only be listed and set, with no delete.
 */
namespace MiviDex.Rpc.Contracts;

[FlatBuffersRpc("hostedseason")]
public interface IHostedSeasonRpc
{
    Task<HostedSeasonListDto> ListSeasons(string workspaceId);
    
    Task<HostedMutationResultDto> CreateSeason(
        HostedSeasonCommandDto command);
    
    Task<HostedMutationResultDto> UpdateSeason(
        HostedSeasonCommandDto command);
    
    Task<HostedMutationResultDto> DeleteSeason(
        HostedSeasonDeleteArgsDto command);
    
    Task<HostedMutationResultDto> SetSeasonActive(
        HostedSeasonActivateDto command);
    
    Task<HostedTeamSeasonScoreListDto> ListTeamSeasonScores(
        string workspaceId);
    
    Task<HostedMutationResultDto> SetTeamSeasonScore(
        HostedTeamSeasonScoreCommandDto command);
}
