/*
 * Lists a workspace's post-game records, stores one, or clears one; both writes return
 * HostedMutationResultDto.
 */
namespace MiviDex.Rpc.Contracts;

[FlatBuffersRpc("hostedpostgame")]
public interface IHostedPostGameRpc
{
    Task<HostedPostGameListDto> ListPostGames(string workspaceId);
    
    Task<HostedMutationResultDto> StorePostGame(
        HostedStorePostGameDto command);
    
    Task<HostedMutationResultDto> ClearPostGame(
        HostedClearPostGameDto command);
}
