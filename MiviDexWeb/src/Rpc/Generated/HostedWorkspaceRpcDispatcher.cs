/*
 * Routes hosted-workspace RPC calls by method name to an IHostedWorkspaceRpc implementation and
 * reports per-method dispatch metadata. InvokeAsync receives the implementation, the method string
 * and an argument object that has already been built. The matching switch case checks the
 * argument's type, takes its single field, awaits the service call and returns the result as
 * object. The static name-to-type table is the only shared state, exposed through a read-only
 * interface, so the one Instance can serve every caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Rpc.Generated
{
    public sealed class HostedWorkspaceRpcDispatcher : IRpcDispatcher
    {
        /// <summary>
        /// Shared instance; the class has no instance fields, so a single object serves all
        /// callers.
        /// </summary>
        public static HostedWorkspaceRpcDispatcher Instance { get; } = new HostedWorkspaceRpcDispatcher();

        /// <summary>Maps method names to their argument DTO types for method dispatch.</summary>
        private static readonly Dictionary<string, Type> _parameterTypes = new()
        {
            ["hosted_workspace.list"] = null,
            ["hosted_workspace.status"] = null,
            ["hosted_workspace.activate"] = typeof(ActivateHostedWorkspace_Args),
            ["hosted_workspace.deactivate"] = null,
            ["hosted_workspace.list_matches"] = null,
            ["hosted_workspace.set_focused_match"] = typeof(SetHostedFocusedMatch_Args),
            ["hosted_workspace.confirm_capture_anyway"] = null,
            ["hosted_workspace.create"] = typeof(CreateHostedWorkspace_Args),
            ["hosted_workspace.delete_workspace"] = typeof(DeleteHostedWorkspace_Args),
            ["hosted_workspace.import"] = null,
            ["hosted_workspace.import_local_db"] = null,
            ["hosted_workspace.export"] = null,
        };
        /// <summary>Gets the table of method-to-DTO-type mappings.</summary>
        public IReadOnlyDictionary<string, Type> ParameterTypes => _parameterTypes;

        /// <summary>
        /// The direct cast throws InvalidCastException for any object that is not an
        /// IHostedWorkspaceRpc, before the method name is looked at. A null implementation passes
        /// the cast and fails at the first service call instead. Methods whose ParameterTypes entry
        /// is null never read args, so whatever is passed there is ignored.
        /// </summary>
        public async Task<object> InvokeAsync(object implementation, string method, object args)
        {
            var service = (IHostedWorkspaceRpc)implementation;
            // The case labels and the _parameterTypes keys must be kept in step. A name listed in
            // the table but missing here falls to default and throws, even though ParameterTypes
            // reports it.
            switch (method)
            {
                case "hosted_workspace.list":
                        {
                            var _result = await service.ListHostedWorkspaces();
                            return _result;
                        }
                case "hosted_workspace.status":
                        {
                            var _result = await service.GetHostedWorkspaceStatus();
                            return _result;
                        }
                case "hosted_workspace.activate":
                        {
                            // The as-cast yields null both when args is null and when it is some
                            // other type. Either way the caller gets a BadRequest RpcException
                            // rather than a cast exception; for example, a
                            // CreateHostedWorkspace_Args sent here is rejected.
                            var _typedArgs = args as ActivateHostedWorkspace_Args;
                            if (_typedArgs == null) throw RpcException.BadRequest("Method 'hosted_workspace.activate' requires arguments of type 'ActivateHostedWorkspace_Args'");
                            // Only WorkspaceId is forwarded; the DTO object itself never reaches
                            // the service.
                            var _result = await service.ActivateHostedWorkspace(_typedArgs.WorkspaceId);
                            return _result;
                        }
                case "hosted_workspace.deactivate":
                        {
                            var _result = await service.DeactivateHostedWorkspace();
                            return _result;
                        }
                case "hosted_workspace.list_matches":
                        {
                            var _result = await service.ListHostedWorkspaceMatches();
                            return _result;
                        }
                case "hosted_workspace.set_focused_match":
                        {
                            var _typedArgs = args as SetHostedFocusedMatch_Args;
                            if (_typedArgs == null) throw RpcException.BadRequest("Method 'hosted_workspace.set_focused_match' requires arguments of type 'SetHostedFocusedMatch_Args'");
                            var _result = await service.SetHostedFocusedMatch(_typedArgs.MatchId);
                            return _result;
                        }
                case "hosted_workspace.confirm_capture_anyway":
                        {
                            var _result = await service.ConfirmHostedCaptureAnyway();
                            return _result;
                        }
                case "hosted_workspace.create":
                        {
                            var _typedArgs = args as CreateHostedWorkspace_Args;
                            if (_typedArgs == null) throw RpcException.BadRequest("Method 'hosted_workspace.create' requires arguments of type 'CreateHostedWorkspace_Args'");
                            // Name is passed as read from the DTO, with no check here for null or
                            // empty values.
                            var _result = await service.CreateHostedWorkspace(_typedArgs.Name);
                            return _result;
                        }
                case "hosted_workspace.delete_workspace":
                        {
                            var _typedArgs = args as DeleteHostedWorkspace_Args;
                            if (_typedArgs == null) throw RpcException.BadRequest("Method 'hosted_workspace.delete_workspace' requires arguments of type 'DeleteHostedWorkspace_Args'");
                            var _result = await service.DeleteHostedWorkspace(_typedArgs.WorkspaceId);
                            return _result;
                        }
                case "hosted_workspace.import":
                        {
                            // This name calls ImportLocalDatabaseToHosted, while import_local_db
                            // below calls ImportCurrentLocalDatabaseToHosted; the two names route
                            // to different service methods.
                            var _result = await service.ImportLocalDatabaseToHosted();
                            return _result;
                        }
                case "hosted_workspace.import_local_db":
                        {
                            var _result = await service.ImportCurrentLocalDatabaseToHosted();
                            return _result;
                        }
                case "hosted_workspace.export":
                        {
                            var _result = await service.ExportHostedWorkspaceToLocal();
                            return _result;
                        }
                default:
                    // Unknown names raise InvalidOperationException rather than an RpcException,
                    // so callers that handle RpcException separately see this one on a different
                    // path.
                    throw new InvalidOperationException("Unknown method: " + method);
            }
        }

        /// <summary>
        /// Ignores method and returns false for every name, including names this dispatcher doesn't
        /// know.
        /// </summary>
        public bool IsSubscription(string method)
        {
            return false;
        }

        /// <summary>Returns null: HostedWorkspaceRpc methods are all request/response — they don't stream on an event channel.</summary>
        public string GetChannel(string method)
        {
            return null;
        }

        /// <summary>Returns true: all HostedWorkspaceRpc methods require an authenticated session (no per-method whitelist).</summary>
        public bool RequiresAuth(string method)
        {
            // The method argument is never examined, so even unrecognized names report true.
            return true;
        }
    }
}
