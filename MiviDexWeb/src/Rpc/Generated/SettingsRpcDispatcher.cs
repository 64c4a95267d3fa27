/*
 * Routes settings-service calls by method name to an ISettingsRpc implementation supplied with
 * each call. ParameterTypes tells the caller which argument class to deserialize for each method,
 * with null for methods that take none. InvokeAsync then unpacks that object and calls the
 * matching interface method. No method is a subscription, none has a channel, and every method
 * requires authentication.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated
{
    /// <summary>
    /// RPC dispatcher for Settings service.
    /// </summary>
    [SuppressMessage("ReSharper", "PartialTypeWithSinglePart")]
    public sealed partial class SettingsRpcDispatcher : IRpcDispatcher
    {
        /// <summary>
        /// Singleton instance for the dispatcher.
        /// </summary>
        public static SettingsRpcDispatcher Instance { get; } = new SettingsRpcDispatcher();

        /// <summary>
        /// Parameter types for all methods in this dispatcher.
        /// </summary>
        private static readonly Dictionary<string, Type> _parameterTypes = new()
        {
            ["settings.get_update_settings"] = null,
            ["settings.set_release_channel"] = typeof(SetReleaseChannel_Args),
            ["settings.check_for_updates"] = null,
            ["settings.get_release_history"] = null,
            ["settings.set_analytics_enabled"] = typeof(SetAnalyticsEnabled_Args)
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
            // Throws InvalidCastException if the object passed in does not implement ISettingsRpc.
            var impl = (ISettingsRpc)implementation;

            // Matching is exact and case-sensitive, so "Settings.Check_For_Updates" reaches the
            // default branch.
            switch (method)
            {
                case "settings.get_update_settings":
                {
                    var result = await impl.GetUpdateSettings();
                    // The awaited result goes back to the caller boxed as object.
                    return result;
                }
                case "settings.set_release_channel":
                {
                    // 'as' yields null both when no arguments arrived and when they are another
                    // type, and either case becomes a BadRequest instead of a cast failure.
                    var typedArgs = args as SetReleaseChannel_Args;
                    if (typedArgs == null) throw RpcException.BadRequest("Method 'settings.set_release_channel' requires arguments of type 'SetReleaseChannel_Args'");
                    await impl.SetReleaseChannel(typedArgs.Channel);
                    // Methods without a return value answer null.
                    return null;
                }
                case "settings.check_for_updates":
                {
                    await impl.CheckForUpdates();
                    return null;
                }
                case "settings.get_release_history":
                {
                    var result = await impl.GetReleaseHistory();
                    return result;
                }
                case "settings.set_analytics_enabled":
                {
                    var typedArgs = args as SetAnalyticsEnabled_Args;
                    if (typedArgs == null) throw RpcException.BadRequest("Method 'settings.set_analytics_enabled' requires arguments of type 'SetAnalyticsEnabled_Args'");
                    await impl.SetAnalyticsEnabled(typedArgs.Enabled);
                    return null;
                }
                default:
                    // Unlike the argument check, an unknown name throws a plain
                    // InvalidOperationException rather than an RpcException.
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
            // A channel matters only for subscription methods, and IsSubscription reports none
            // here.
            return null;
        }
        /// <summary>
        /// Check if a method requires authentication.
        /// </summary>
        public bool RequiresAuth(string method)
        {
            // Returns true for every name, including names not in ParameterTypes.
            return true;
        }
    }
}
