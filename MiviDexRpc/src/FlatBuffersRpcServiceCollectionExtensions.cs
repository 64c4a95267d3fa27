/*
 * Registers the RPC options, the pairing token store, the router and the WebSocket server as
 * singletons after running the caller's configure callback, and throws unless a serializer
 * provider is already registered.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;

namespace MiviDex.Rpc
{
    public static class FlatBuffersRpcServiceCollectionExtensions
    {
        public static IServiceCollection AddFlatBuffersRpc(
            this IServiceCollection services,
            Action<FlatBuffersRpcOptions>? configure = null)
        {
            var options = new FlatBuffersRpcOptions();
            configure?.Invoke(options);

            // Verify IRpcSerializerProvider has been registered.
            if (!services.Any(d => d.ServiceType == typeof(IRpcSerializerProvider)))
            {
                // Only registrations already in the collection are seen, so the serializer
                // provider must be added before this method is called.
                throw new InvalidOperationException(
                    "RpcSerializerProvider must be registered. " +
                    "Use services.AddSingleton<RpcSerializerProvider>(new FlatSharpRpcSerializerProvider(...)) or equivalent.");
            }

            services.AddSingleton(options);
            // The token store is built here with the configured path, so changing the options
            // object later does not change its path.
            services.AddSingleton(new RpcPairingTokenStore(options.PairingTokenStorePath));
            services.AddSingleton<RpcRouter>();
            services.AddSingleton<RpcWebSocketServer>();
            return services;
        }
    }
}
