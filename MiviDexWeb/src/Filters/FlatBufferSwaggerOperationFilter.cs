/*
 * Rewrites the OpenAPI entry of any action whose method or controller carries
 * FlatBufferResponseAttribute, inherited attributes included. Every documented response then lists
 * only an application/x-flatbuffers binary body instead of the generated schemas, and the
 * operation is tagged with an x-flatbuffers-response extension.
 */
using MiviDex.Common.Api;
using Microsoft.OpenApi;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Text.Json.Nodes;

namespace MiviDex.Web.Filters;

public class FlatBufferSwaggerOperationFilter : IOperationFilter
{
    public void Apply(OpenApiOperation operation, OperationFilterContext context)
    {
        var isFlatBuffer = context.MethodInfo.GetCustomAttributes(typeof(FlatBufferResponseAttribute), true).Length > 0
                          || context.MethodInfo.DeclaringType?.GetCustomAttributes(typeof(FlatBufferResponseAttribute), true).Length != 0;

        if (!isFlatBuffer)
        {
            return;
        }

        // The responses are copied to a list first, and a null Responses collection gives an empty
        // loop.
        var responses = operation.Responses?.Values.ToList();
        foreach (var response in responses ?? Enumerable.Empty<IOpenApiResponse>())
        {
            // Clearing first drops the JSON media types, leaving the binary type as the only
            // content listed.
            response.Content?.Clear();
            response.Content?.Add("application/x-flatbuffers", new OpenApiMediaType
            {
                Schema = new OpenApiSchema
                {
                    Type = JsonSchemaType.String,
                    Format = "binary",
                    Description = "FlatBuffers binary response"
                }
            });
        }

        operation.Extensions?.Add("x-flatbuffers-response", new JsonNodeExtension(JsonValue.Create(true)));
    }
}
