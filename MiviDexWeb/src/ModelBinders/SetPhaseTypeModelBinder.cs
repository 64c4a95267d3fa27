using MiviDex.Common.Style.Set;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace MiviDex.Web.ModelBinders;

/// <summary>
/// Custom model binder for the <see cref="SetPhaseType"/> enum that supports:
/// - String values (case-insensitive): short ("pre", "in", "post"), full ("pregame", "ingame", "postgame"), or enum names ("Pre", "In", "Post")
/// - Numeric values: 0, 1, 2
/// </summary>
public class SetPhaseTypeModelBinder : IModelBinder
{
    /// <summary>
    /// No value or an empty value binds nothing and adds no error, so the parameter keeps its
    /// default.
    /// </summary>
    public Task BindModelAsync(ModelBindingContext bindingContext)
    {
        ArgumentNullException.ThrowIfNull(bindingContext);

        var modelName = bindingContext.ModelName;
        var valueProviderResult = bindingContext.ValueProvider.GetValue(modelName);

        if (valueProviderResult == ValueProviderResult.None)
        {
            return Task.CompletedTask;
        }

        // The raw value is stored first so a later model error can show it.
        bindingContext.ModelState.SetModelValue(modelName, valueProviderResult);
        // Repeated keys use only the first value.
        var value = valueProviderResult.FirstValue;

        if (string.IsNullOrEmpty(value))
        {
            return Task.CompletedTask;
        }

        // Try friendly string conversion first (case-insensitive)
        if (SetPhaseTypeExtensions.TryFromFriendlyString(value, out var phaseFromString))
        {
            bindingContext.Result = ModelBindingResult.Success(phaseFromString);
            return Task.CompletedTask;
        }

        // Try numeric conversion
        if (int.TryParse(value, out var intValue) &&
            Enum.IsDefined(typeof(SetPhaseType), intValue))
        {
            bindingContext.Result = ModelBindingResult.Success((SetPhaseType)intValue);
            return Task.CompletedTask;
        }

        // Try standard enum names (Pre, In, Post)
        if (Enum.TryParse<SetPhaseType>(value, ignoreCase: true, out var phaseFromEnum) && Enum.IsDefined(phaseFromEnum))
        {
            bindingContext.Result = ModelBindingResult.Success(phaseFromEnum);
            return Task.CompletedTask;
        }

        // The error is recorded on ModelState; the binder still completes normally, without a
        // result.
        bindingContext.ModelState.TryAddModelError(
            modelName,
            $"Invalid phase value '{value}'. Expected 'pregame', 'ingame', 'postgame', 'Pre', 'In', 'Post', or numeric values 0-2.");

        return Task.CompletedTask;
    }
}
