using MiviDex.Common.Style.Set;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace MiviDex.Web.ModelBinders;

/// <summary>
/// Model binder provider that provides <see cref="SetPhaseTypeModelBinder"/> for <see cref="SetPhaseType"/> types.
/// </summary>
public class SetPhaseTypeModelBinderProvider : IModelBinderProvider
{
    /// <summary>
    /// Returns null for any other type so that later providers can bind it.
    /// </summary>
    public IModelBinder? GetBinder(ModelBinderProviderContext context)
    {
        // Same guard as ArgumentNullException.ThrowIfNull in the lane provider.
        if (context == null)
            throw new ArgumentNullException(nameof(context));

        // Only the exact SetPhaseType matches; a nullable SetPhaseType does not get this binder.
        if (context.Metadata.ModelType == typeof(SetPhaseType))
        {
            return new SetPhaseTypeModelBinder();
        }

        return null;
    }
}
