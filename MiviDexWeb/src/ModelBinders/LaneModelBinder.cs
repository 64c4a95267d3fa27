/*
 * Turns one request value into a Lane by trying LaneExtensions.TryFromString, then a declared
 * integer, then a case-insensitive enum name, and stops at the first match. If none matches, it
 * records a model-state error and leaves the binding result unset.
 */
using MiviDex.Common;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace MiviDex.Web.ModelBinders;

/// <summary>
/// Custom model binder for the <see cref="Lane"/> enum that supports:
/// - String values (case-insensitive): "top", "jungle", "mid", "adc", "support"
/// - Numeric values: 0, 1, 2, 3, 4
/// </summary>
public class LaneModelBinder : IModelBinder
{
    public Task BindModelAsync(ModelBindingContext bindingContext)
    {
        ArgumentNullException.ThrowIfNull(bindingContext);

        var modelName = bindingContext.ModelName;
        var valueProviderResult = bindingContext.ValueProvider.GetValue(modelName);

        if (valueProviderResult == ValueProviderResult.None)
        {
            return Task.CompletedTask;
        }

        // This runs before any parsing so the raw input stays in model state even when conversion
        // fails.
        bindingContext.ModelState.SetModelValue(modelName, valueProviderResult);
        // When the key is repeated, only the first value is parsed.
        var value = valueProviderResult.FirstValue;

        if (string.IsNullOrEmpty(value))
        {
            return Task.CompletedTask;
        }

        // Try string conversion first (case-insensitive)
        if (LaneExtensions.TryFromString(value, out var laneFromString))
        {
            bindingContext.Result = ModelBindingResult.Success(laneFromString);
            return Task.CompletedTask;
        }

        // Try numeric conversion
        if (int.TryParse(value, out var intValue) &&
            Enum.IsDefined(typeof(Lane), intValue))
        {
            // IsDefined rejects integers that have no declared member, so such a number falls
            // through to the next attempt instead of binding.
            bindingContext.Result = ModelBindingResult.Success((Lane)intValue);
            return Task.CompletedTask;
        }

        // Try enum parse (standard enum names)
        if (Enum.TryParse<Lane>(value, ignoreCase: true, out var laneFromEnum) && Enum.IsDefined(laneFromEnum))
        {
            // Enum.TryParse also accepts comma-separated names and returns their combined value,
            // so IsDefined rejects any result that is not itself a member.
            bindingContext.Result = ModelBindingResult.Success(laneFromEnum);
            return Task.CompletedTask;
        }

        bindingContext.ModelState.TryAddModelError(
            modelName,
            $"Invalid lane value '{value}'. Expected 'top', 'jungle', 'mid', 'adc', 'support', or numeric values 0-4.");

        return Task.CompletedTask;
    }
}
