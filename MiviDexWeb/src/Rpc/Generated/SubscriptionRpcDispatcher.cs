/*
 * Routes subscription-service calls by method name to an ISubscriptionRpc implementation passed in
 * with each call, after the caller has deserialized arguments using the type ParameterTypes lists
 * for that method. get_pricing and create_checkout take argument objects whose fields are
 * forwarded as separate parameters; the other two take none. Every method returns its awaited
 * result and requires authentication, and GetDispatch marks all four as Server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated
{
    /// <summary>
    /// RPC dispatcher for Subscription service.
    /// </summary>
    [SuppressMessage("ReSharper", "PartialTypeWithSinglePart")]
    public sealed partial class SubscriptionRpcDispatcher : IRpcDispatcher
    {
        /// <summary>
        /// Singleton instance for the dispatcher.
        /// </summary>
        public static SubscriptionRpcDispatcher Instance { get; } = new SubscriptionRpcDispatcher();

        /// <summary>
        /// Parameter types for all methods in this dispatcher.
        /// </summary>
        private static readonly Dictionary<string, Type> _parameterTypes = new()
        {
            ["subscription.get_status"] = null,
            ["subscription.get_pricing"] = typeof(GetPricing_Args),
            ["subscription.create_checkout"] = typeof(CreateCheckout_Args),
            ["subscription.get_portal_url"] = null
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
            // A wrong implementation type fails here with InvalidCastException before any method
            // name is checked.
            var impl = (ISubscriptionRpc)implementation;

            switch (method)
            {
                case "subscription.get_status":
                {
                    var result = await impl.GetStatus();
                    return result;
                }
                case "subscription.get_pricing":
                {
                    var typedArgs = args as GetPricing_Args;
                    if (typedArgs == null) throw RpcException.BadRequest("Method 'subscription.get_pricing' requires arguments of type 'GetPricing_Args'");
                    // Currency is declared nullable and is passed on unchanged.
                    var result = await impl.GetPricing(typedArgs.Currency);
                    return result;
                }
                case "subscription.create_checkout":
                {
                    var typedArgs = args as CreateCheckout_Args;
                    // Null or mistyped arguments become RpcException.BadRequest before the
                    // implementation is touched.
                    if (typedArgs == null) throw RpcException.BadRequest("Method 'subscription.create_checkout' requires arguments of type 'CreateCheckout_Args'");
                    // ReferralCode is optional: CreateCheckout_Args writes it only when it is
                    // non-null, and whatever is read back is forwarded as is, alongside Plan and
                    // Interval.
                    var result = await impl.CreateCheckout(typedArgs.Plan, typedArgs.Interval, typedArgs.ReferralCode);
                    return result;
                }
                case "subscription.get_portal_url":
                {
                    var result = await impl.GetPortalUrl();
                    return result;
                }
                default:
                    // An unrecognised name throws InvalidOperationException, not a BadRequest.
                    throw new InvalidOperationException("Unknown method: " + method);
            }
        }

                /// <summary>
        /// Check if method is a subscription.
        /// </summary>
        public bool IsSubscription(string method)
        {
            return false;
        }

        /// <summary>
        /// Get channel name for subscription methods.
        /// </summary>
        public string GetChannel(string method)
        {
            // No method has a channel, since IsSubscription is false for every name.
            return null;
        }
        /// <summary>
        /// Check if a method requires authentication.
        /// </summary>
        public bool RequiresAuth(string method)
        {
            // True for all names, whether known or not.
            return true;
        }

        /// <summary>
        /// Get the dispatch strategy for a method.
        /// </summary>
        public RpcDispatch GetDispatch(string method)
        {
            // Every listed method maps to Server. Any other name, such as "subscription.unknown",
            // falls to Local even though InvokeAsync would reject it.
            switch (method)
            {
                case "subscription.get_status": return RpcDispatch.Server;
                case "subscription.get_pricing": return RpcDispatch.Server;
                case "subscription.create_checkout": return RpcDispatch.Server;
                case "subscription.get_portal_url": return RpcDispatch.Server;
                default: return RpcDispatch.Local;
            }
        }
    }
}
