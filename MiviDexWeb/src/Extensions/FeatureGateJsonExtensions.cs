/*
 * Installs one feature-aware JSON type resolver into both the MVC JsonOptions and the minimal-API
 * JsonOptions. Controller output and endpoint output then pass each type's metadata through
 * ModifyTypeInfo on a TierBasedJsonTypeInfoModifier built from the injected IFeatureProvider.
 */
using System.Text.Json.Serialization.Metadata;
using MiviDex.Common.JsonConverters;
using Farsight.Auth;
using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Web.Extensions;

public static class FeatureGateJsonExtensions
{
    public static IServiceCollection AddFeatureGatedJson(this IServiceCollection services)
    {
        // Configure<IFeatureProvider> resolves the provider from the container when these options
        // are built, and the resolver keeps that instance.
        services.AddOptions<JsonOptions>().Configure<IFeatureProvider>((options, featureProvider) =>
        {
            options.JsonSerializerOptions.TypeInfoResolver = CreateResolver(featureProvider);
        });

        services.AddOptions<Microsoft.AspNetCore.Http.Json.JsonOptions>().Configure<IFeatureProvider>((options, featureProvider) =>
        {
            options.SerializerOptions.TypeInfoResolver = CreateResolver(featureProvider);
        });

        return services;
    }

    /// <summary>
    /// Each call builds its own modifier, so the two options objects hold separate resolvers over
    /// the same provider.
    /// </summary>
    private static DefaultJsonTypeInfoResolver CreateResolver(IFeatureProvider featureProvider)
    {
        var modifier = new TierBasedJsonTypeInfoModifier(featureProvider);
        return new DefaultJsonTypeInfoResolver
        {
            Modifiers = { modifier.ModifyTypeInfo }
        };
    }
}
