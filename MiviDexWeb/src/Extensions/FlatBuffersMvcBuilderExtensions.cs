using MiviDex.Web.Formatters;
using Microsoft.Extensions.DependencyInjection;

namespace MiviDex.Web.Extensions;

public static class FlatBuffersMvcBuilderExtensions
{
    /// <summary>
    /// Lets actions answer FlatBuffers (application/x-flatbuffers): a returned value that carries its own
    /// serializer is written as binary, ahead of the JSON formatter; every other value stays JSON.
    /// </summary>
    public static IMvcBuilder AddFlatBuffers(this IMvcBuilder builder)
    {
        builder.AddMvcOptions(options => options.OutputFormatters.Insert(0, new FlatBufferOutputFormatter()));
        return builder;
    }
}
