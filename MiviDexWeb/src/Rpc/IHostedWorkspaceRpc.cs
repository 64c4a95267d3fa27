using System.Threading.Tasks;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Each method has an explicit wire name through RpcMethod, so renaming a C# method does not change
/// the call name.
/// </summary>
[FlatBuffersRpc("hosted_workspace")]
public interface IHostedWorkspaceRpc
{
    /// <summary>List hosted workspaces, including the personal workspace.</summary>
    [RpcMethod("list")]
    Task<HostedWorkspaceListResultDto> ListHostedWorkspaces();

    /// <summary>Read the current hosted-workspace activation status.</summary>
    [RpcMethod("status")]
    Task<HostedWorkspaceStatusDto> GetHostedWorkspaceStatus();

    /// <summary>Activate a hosted workspace and copy its SQLite bytes into the local companion DB.</summary>
    [RpcMethod("activate")]
    Task<HostedWorkspaceStatusDto> ActivateHostedWorkspace(string workspaceId);

    /// <summary>Deactivate hosted mode and restore the personal local SQLite database.</summary>
    [RpcMethod("deactivate")]
    Task<HostedWorkspaceStatusDto> DeactivateHostedWorkspace();

    /// <summary>List matches in the active hosted workspace.</summary>
    [RpcMethod("list_matches")]
    Task<HostedWorkspaceMatchListDto> ListHostedWorkspaceMatches();

    /// <summary>Select which hosted match the relay studio operates against. Replaces the relay's
    /// local DB with the hosted match DB.</summary>
    [RpcMethod("set_focused_match")]
    Task<HostedWorkspaceStatusDto> SetHostedFocusedMatch(long matchId);

    /// <summary>Trigger the deferred hosted capture under the 'capture anyway' posture. Used to
    /// resolve a CAPTURE phase transition in CAPTURE_PENDING; ignored in any other state.</summary>
    [RpcMethod("confirm_capture_anyway")]
    Task<HostedWorkspaceStatusDto> ConfirmHostedCaptureAnyway();

    /// <summary>Create a new hosted workspace owned by the current caller as <c>bb_owner</c>.
    /// Returns the new workspace's id and name. Separate <see cref="ActivateHostedWorkspace"/> is
    /// what flips the relay into hosted use; create only persists the workspace record.</summary>
    [RpcMethod("create")]
    Task<HostedWorkspaceCreateResultDto> CreateHostedWorkspace(string name);

    /// <summary>Soft-delete a hosted workspace owned by the caller. Sets DELETED_AT; rows stay
    /// until purge. Refuses if the caller does not own the workspace; the local-only Personal
    /// workspace (id 0) is never deletable. If the deleted workspace is the currently active one
    /// the relay rolls back to the local database in the same call.</summary>
    [RpcMethod("delete_workspace")]
    Task<HostedWorkspaceDeleteResultDto> DeleteHostedWorkspace(string workspaceId);

    /// <summary>Ship whatever local database the desktop app is currently showing to the
    /// currently-active hosted workspace. Goes through the relay's own IVS + atomic-replace seam;
    /// no silent fallbacks.</summary>
    [RpcMethod("import")]
    Task<HostedImportExportResultDto> ImportLocalDatabaseToHosted();

    /// <summary>
    /// Has its own wire name next to "import" and returns the same result shape.
    /// </summary>
    [RpcMethod("import_local_db")]
    Task<HostedImportExportResultDto> ImportCurrentLocalDatabaseToHosted();

    /// <summary>Ship the currently-active hosted workspace's bytes into the relay's local DB
    /// (atomic replace, same as workspace activation). Lets a user back out of a hosted session
    /// with a copy of the hosted state already in their local DB. Errors when no hosted workspace
    /// is active.</summary>
    [RpcMethod("export")]
    Task<HostedImportExportResultDto> ExportHostedWorkspaceToLocal();
}
