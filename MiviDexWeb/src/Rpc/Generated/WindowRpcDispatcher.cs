using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated
{
    /// <summary>
    /// RPC dispatcher for Window service.
    /// </summary>
    [SuppressMessage("ReSharper", "PartialTypeWithSinglePart")]
    public sealed partial class WindowRpcDispatcher : IRpcDispatcher
    {
        /// <summary>
        /// Singleton instance for the dispatcher.
        /// </summary>
        public static WindowRpcDispatcher Instance { get; } = new WindowRpcDispatcher();

        /// <summary>
        /// Parameter types for all methods in this dispatcher.
        /// </summary>
        private static readonly Dictionary<string, Type> _parameterTypes = new()
        {
            ["window.open_in_browser"] = typeof(OpenInBrowser_Args)
        };

        /// <summary>
        /// Method to parameter type mapping for deserialization.
        /// </summary>
        public System.Collections.Generic.IReadOnlyDictionary<string, Type> ParameterTypes => _parameterTypes;

        /// <summary>
        /// Invoke a method on the implementation.
        /// </summary>
        public async Task<object> InvokeAsync(object implementation, string method, object args)
        {
            // Throws InvalidCastException if the router passes anything other than an IWindowRpc.
            var impl = (IWindowRpc)implementation;

            switch (method)
            {
                // This label must match the key in _parameterTypes so the arguments are
                // deserialized as OpenInBrowser_Args.
                case "window.open_in_browser":
                {
                    var typedArgs = args as OpenInBrowser_Args;
                    // A null or mistyped argument object is turned into BadRequest before the
                    // implementation is called.
                    if (typedArgs == null) throw RpcException.BadRequest("Method 'window.open_in_browser' requires arguments of type 'OpenInBrowser_Args'");
                    // A null Url is passed through unchanged; this dispatcher does no URL
                    // checking.
                    var result = await impl.OpenInBrowser(typedArgs.Url);
                    return result;
                }
                default:
                    // Unknown names throw InvalidOperationException, not BadRequest.
                    throw new InvalidOperationException("Unknown method: " + method);
            }
        }

                /// <summary>
        /// Check if method is a subscription.
        /// </summary>
        public bool IsSubscription(string method)
        {
            // Opening a browser is a one-shot call, so there is no subscription and no channel.
            return false;
        }

        /// <summary>
        /// Get channel name for subscription methods.
        /// </summary>
        public string GetChannel(string method)
        {
            return null;
        }
        /// <summary>
        /// Check if a method requires authentication.
        /// </summary>
        public bool RequiresAuth(string method)
        {
            // Authentication is required even for opening a link.
            return true;
        }
    }
}
