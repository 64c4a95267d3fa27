/*
 * Authenticates with a token, then lists, reads, creates and deletes workspaces.
 */
namespace MiviDex.Rpc.Contracts;

[FlatBuffersRpc("workspace")]
public interface IWorkspaceRpc
{
    [RpcAllowAnonymous]
    Task<WorkspaceAuthResultDto> Authenticate(string token);

    Task<WorkspaceListDto> List();

    Task<WorkspaceDto> Get(string workspaceId);

    /// <summary>
    /// RpcMethod sets the call name, so WorkspaceRpcDispatcher routes "workspace.create" here.
    /// </summary>
    [RpcMethod("create")]
    Task<WorkspaceDto> CreateWorkspace(string name);

    [RpcMethod("delete")]
    Task<WorkspaceDto> DeleteWorkspace(string workspaceId);
}
