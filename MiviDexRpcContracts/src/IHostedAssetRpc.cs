/*
 * Hosted assets per workspace: request an upload, confirm it, get a download from an argument
 * object, and list assets by workspace id.
 */
namespace MiviDex.Rpc.Contracts;

[FlatBuffersRpc("hostedasset")]
public interface IHostedAssetRpc
{
    Task<HostedAssetUploadDto> CreateAssetUpload(HostedAssetUploadRequestDto request);
    
    Task<HostedMutationResultDto> ConfirmAssetUpload(HostedAssetConfirmDto confirm);
    
    Task<HostedAssetDownloadDto> GetAssetDownload(
        HostedAssetDownloadArgsDto args);
    
    Task<HostedAssetListDto> ListAssets(string workspaceId);
}
