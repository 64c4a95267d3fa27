/*
 * Marks each Swagger operation guarded by RequiresFeatureAttribute with whether the injected
 * provider's current features include the one required; the method's attribute wins over the
 * controller's. Without access, all documented responses are replaced by one 403 entry, the
 * description names the feature and the summary gets a locked icon. With access, only an unlocked
 * icon is added. Either way the feature name is published as x-required-feature.
 */
using System.Reflection;
using MiviDex.Common.Auth.Filters;
using Farsight.Auth;
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Text.Json.Nodes;

namespace MiviDex.Web.Filters;

public class SwaggerTierOperationFilter : IOperationFilter
{
    private readonly IFeatureProvider _featureProvider;

    public SwaggerTierOperationFilter(IFeatureProvider featureProvider)
    {
        _featureProvider = featureProvider;
    }

    public void Apply(OpenApiOperation operation, OperationFilterContext context)
    {
        var methodAttr = context.MethodInfo.GetCustomAttribute<RequiresFeatureAttribute>();
        var controllerAttr = context.MethodInfo.DeclaringType?.GetCustomAttribute<RequiresFeatureAttribute>();
            
        var attr = methodAttr ?? controllerAttr;

        // Only the first attribute argument is read, and only when it is a Feature value;
        // otherwise the operation is left unchanged.
        if (attr?.Arguments is { Length: > 0 } && attr.Arguments[0] is NordeTecIPC.LeagueBroadcast.Commands.Feature requiredFeature)
        {
            // The check runs while the document is generated, so it reflects the features reported
            // at that moment.
            bool hasAccess = _featureProvider.GetCurrentFeatures().Has(requiredFeature);
            if (!hasAccess)
            {
                operation.Responses?.Clear();
                operation.Responses?.Add("403", new OpenApiResponse { Description = "Forbidden - Your current features do not grant access to this endpoint." });
                operation.Description = $"**(Requires Feature: {requiredFeature})** {operation.Description}".Trim();
                operation.Summary = $"🔒 {operation.Summary}".Trim();
            }
            else
            {
                operation.Summary = $"🔓 {operation.Summary}".Trim();
            }

            operation.Extensions?.Add("x-required-feature", new JsonNodeExtension(JsonValue.Create(requiredFeature.ToString())));
        }
    }
}
