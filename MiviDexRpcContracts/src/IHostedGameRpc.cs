/*
 * Lists a workspace's games and sets one game's winner, sides, details or active flag; each change
 * returns HostedMutationResultDto.
 */
namespace MiviDex.Rpc.Contracts;

[FlatBuffersRpc("hostedgame")]
public interface IHostedGameRpc
{
    Task<HostedGameListDto> ListGames(string workspaceId);
    
    Task<HostedMutationResultDto> SetGameWinner(HostedGameWinnerDto command);
    
    Task<HostedMutationResultDto> SwapGameSides(HostedGameSidesDto command);
    
    Task<HostedMutationResultDto> UpdateGame(HostedGameUpdateDto command);
    
    Task<HostedMutationResultDto> SetGameActive(
        HostedGameActivateDto command);
}
