using MiviDex.Common;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace MiviDex.Web.ModelBinders;

/// <summary>
/// Model binder provider that provides <see cref="LaneModelBinder"/> for <see cref="Lane"/> types.
/// </summary>
public class LaneModelBinderProvider : IModelBinderProvider
{
    /// <summary>
    /// Other model types return null, so the next provider in the chain is asked.
    /// </summary>
    public IModelBinder? GetBinder(ModelBinderProviderContext context)
    {
        ArgumentNullException.ThrowIfNull(context);

        // Only the exact Lane type matches; Lane? has a different ModelType and does not get this
        // binder.
        if (context.Metadata.ModelType == typeof(Lane))
        {
            return new LaneModelBinder();
        }

        return null;
    }
}
